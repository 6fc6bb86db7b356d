/*
 * Turns a derived object into an XML string using its runtime type, so the derived class's element
 * and attribute names apply.
 */
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace SecureClientCore.Sync.InfoObjects
{
    public abstract class CSerialisedObject : ISerialisedObject
    {
        public virtual string Serialise()
        {
            var serializer = new XmlSerializer(GetType());

            var sb = new StringBuilder();
            // Drops the XML declaration; the empty prefix mapping below keeps the default xsi and
            // xsd namespace attributes off the root.
            var xmlWriterSettings = new XmlWriterSettings { OmitXmlDeclaration = true };
            var xmlSerializerNamespaces = new XmlSerializerNamespaces();
            xmlSerializerNamespaces.Add("", "");
            using (var writer = XmlWriter.Create(sb, xmlWriterSettings))
            {
                serializer.Serialize(writer, this, xmlSerializerNamespaces);
                return sb.ToString();
            }
        }
    }
}
