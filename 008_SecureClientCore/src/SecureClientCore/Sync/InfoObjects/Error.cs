/*
 * Records a key code and a message as XML attributes; the Message attribute name keeps its capital
 * letter.
 */
using System.Xml.Serialization;

namespace SecureClientCore.Sync.InfoObjects
{
    public class Error
    {
        [XmlAttribute(AttributeName = "keyCode")]
        public string KeyCode { get; set; }

        [XmlAttribute(AttributeName = "Message")]
        public string Message { get; set; }
    }
}
