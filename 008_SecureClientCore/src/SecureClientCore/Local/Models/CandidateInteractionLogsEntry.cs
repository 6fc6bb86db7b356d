/*
 * Maps candidate interaction logs to XML: a logsData root holds repeated log elements, each one
 * entry. An entry's data element is read through RawLogData, which keeps its inner XML as unparsed
 * text, and the Data property gives plain string access to it.
 */
using System.Xml.Serialization;

namespace SecureClientCore.Local.Models
{
    [XmlRoot("logsData", IsNullable = false)]
    public class CandidateInteractionLogsStorage
    {
        [XmlElement("log")]
        public System.Collections.Generic.List<CandidateInteractionLogsEntry> LogEntries { get; set; }
    }

    public class CandidateInteractionLogsEntry
    {
        [XmlAttribute(AttributeName = "id")]
        public int Id { get; set; }
        [XmlElement("examSessionID")]
        public int ExamSessionId { get; set; }
        [XmlElement("itemID")]
        public string ItemId { get; set; }
        [XmlElement("eventType")]
        public int ExamLogEventType { get; set; }
        [XmlElement("data")]
        public RawLogData RawLogData { get; set; }
        [XmlElement("timeStamp")]
        public string TimeStamp { get; set; }
        /// <summary>
        /// Excluded from serialization so the data element is written only once, through
        /// RawLogData. Reading gives an empty string when no data element was present, and the
        /// first assignment creates the RawLogData holder.
        /// </summary>
        [XmlIgnore]
        public string Data
        {
            get
            {
                if (RawLogData != null)
                {
                    return RawLogData.Value;
                }
                else
                {
                    return string.Empty;
                }
            }
            set
            {
                if (RawLogData == null)
                {
                    RawLogData = new RawLogData();
                }
                RawLogData.Value = value;
            }
        }
    }
}
