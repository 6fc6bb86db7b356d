/*
 * Root logsData element. Each repeated log child becomes one entry in LogEntries.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace SecureClientCore.Local.Models
{
    [XmlRoot("logsData", IsNullable = false)]
    public class CandidateInteractionLogsStorage
    {
        [XmlElement("log")]
        public List<CandidateInteractionLogsEntry> LogEntries { get; set; }

        public CandidateInteractionLogsStorage()
        {
        }
    }
}
