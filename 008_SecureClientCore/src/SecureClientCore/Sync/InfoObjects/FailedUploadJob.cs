/*
 * Names one failed upload job by key code, as a keyCode attribute.
 */
using System.Xml.Serialization;

namespace SecureClientCore.Sync.InfoObjects
{
    public class FailedUploadJob
    {
        [XmlAttribute(AttributeName = "keyCode")]
        public string KeyCode { get; set; }
    }
}
