/*
 * Options for PDF report generation. Only Keycodes is XML-serialized, as an examKeycodes element
 * of keycode items; the three Show flags are sent separately as "1" or "0".
 */
using System.Xml.Serialization;

namespace SecureClient.AdminConsole.Models
{
    public class ReportSettings
    {
        [XmlIgnore]
        public bool ShowSummary { get; set; }

        [XmlIgnore]
        public bool ShowBreakdown { get; set; }

        [XmlIgnore]
        public bool ShowResultsSlips { get; set; }

        [XmlArray("examKeycodes"), XmlArrayItem("keycode")]
        public string[] Keycodes { get; set; }
    }
}
