/*
 * Wraps the suffix so it serialises as a value attribute on its element.
 */
using System.Xml.Serialization;

namespace SecureClientCore.Sync.InfoObjects
{
    public class CurrentSuffix
    {
        [XmlAttribute(AttributeName = "value")]
        public string Value { get; set; }
    }
}
