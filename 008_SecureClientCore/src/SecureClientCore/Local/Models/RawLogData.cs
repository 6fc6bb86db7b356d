/*
 * Holds an element's content as raw text so embedded markup survives a round trip: reading takes
 * the inner XML unparsed, and writing emits it back unescaped.
 */
using System;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace SecureClientCore.Local.Models
{
    public class RawLogData : IXmlSerializable
    {
        public string Value { get; set; }
        public override string ToString()
        {
            return Value;
        }
        XmlSchema IXmlSerializable.GetSchema()
        {
            return null;
        }
        void IXmlSerializable.ReadXml(XmlReader reader)
        {
            if (reader == null)
            {
                throw new ArgumentNullException(mz.btt(137627));
            }
            // ReadInnerXml also moves the reader past the end tag, so the serializer can go on to
            // the next sibling.
            Value = reader.ReadInnerXml();
        }
        void IXmlSerializable.WriteXml(XmlWriter writer)
        {
            if (writer == null)
            {
                throw new ArgumentNullException(mz.btt(137632));
            }
            // Nothing is escaped here, so Value must already be well-formed XML content.
            writer.WriteRaw(Value);
        }
    }
}
