/*
 * Turns any derived object into an XML string using its runtime type, so the root element and
 * attributes come from that subclass.
 */
using SecureClient.Common;
using SecureClientCore.Logging;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace SecureClientCore.Sync.InfoObjects
{
    public abstract class CSerialisedObject : ISerialisedObject
    {
        protected CSerialisedObject()
        {
        }

        public virtual string Serialise()
        {
            var xmlSerializer = new XmlSerializer(GetType());
            // Leaving out the XML declaration and mapping the empty prefix to no namespace keeps
            // the output a bare fragment without xmlns attributes.
            var xmlWriterSettings = new XmlWriterSettings() { OmitXmlDeclaration = true };
            var xmlSerializerNameSpaces = new XmlSerializerNamespaces();
            xmlSerializerNameSpaces.Add("", "");
            var stringBuilder = new StringBuilder();

            using (XmlWriter xmlWriter = XmlWriter.Create(stringBuilder, xmlWriterSettings))
            {
                xmlSerializer.Serialize(xmlWriter, this, xmlSerializerNameSpaces);

                return stringBuilder.ToString();
            }
        }
    }
}
