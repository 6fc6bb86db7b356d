using System.Collections.Generic;
using System.Text;
using System.Xml;

namespace SecureClientCore.Local
{
    public sealed partial class CLocalAdmin
    {
        /// <summary>
        /// The candidate states the admin records on an exam (local exam states: 41 is a finished exam, as
        /// CLocalExam.SubmitExam stores it; 485 one whose result is known).
        /// </summary>
        public enum CandidateState
        {
            WRITTEN = ExamState.INVIGILATION_ARCHIVED,
            RESULTED = 485
        }

        /// <summary>
        /// Codes of the copy-to-memory-stick errors reported to the admin console.
        /// </summary>
        private enum EServiceErrorMap
        {
            USBMemoryStickFullError = (int)EErrorCodes.USBMemoryStickFullError,
            FileNotFound = (int)EErrorCodes.FileNotFound
        }

        /// <summary>
        /// Totals over the marked reports: the number of reports and, for each item, how many of them had it
        /// marked (BuildReportXml sets marked="true" on the items it marked).
        /// </summary>
        private string GetAggregationXml(XmlDocument reportDocument)
        {
            XmlNodeList reports = reportDocument.SelectNodes("reports/report");
            var markedCounts = new SortedDictionary<string, int>();
            foreach (XmlNode item in reportDocument.SelectNodes("reports/report//item[@marked='true']"))
            {
                string key = item.Attributes["id"].Value + "|" + item.Attributes["version"].Value;
                markedCounts.TryGetValue(key, out int count);
                markedCounts[key] = count + 1;
            }

            var aggregation = new StringBuilder("<aggregation>");
            aggregation.Append("<reports>" + reports.Count + "</reports><items>");
            foreach (KeyValuePair<string, int> itemCount in markedCounts)
            {
                string[] idVersion = itemCount.Key.Split('|');
                aggregation.Append("<item id=\"" + System.Security.SecurityElement.Escape(idVersion[0]) + "\" version=\"" +
                    System.Security.SecurityElement.Escape(idVersion[1]) + "\" marked=\"" + itemCount.Value + "\"/>");
            }

            aggregation.Append("</items></aggregation>");
            return aggregation.ToString();
        }
    }
}
