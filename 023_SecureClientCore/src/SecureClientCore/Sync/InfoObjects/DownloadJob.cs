/*
 * Identifies a download job by key code, serialised as a keyCode attribute.
 */
using System.Xml.Serialization;

namespace SecureClientCore.Sync.InfoObjects
{
    public class DownloadJob
    {
        [XmlAttribute(AttributeName = "keyCode")]
        public string KeyCode { get; set; }
    }
}
