/*
 * The base for one response item, read from its element's attributes. WriteXml throws, so the type
 * can only be deserialised.
 */
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Surpass.Common.Utility.Xml.Shared;

namespace Surpass.Common.Model.ItemResponses.Page.Components.Item
{
    public class ResponseItemModel : IXmlSerializable
    {
        [XmlAttribute("id")]
        public int Id { get; set; }

        #region IXmlSerializable Members

        public XmlSchema GetSchema()
        {
            return null;
        }

        public virtual void ReadXml(XmlReader reader)
        {
            // Passes 0 as the fallback for the id attribute. Subclasses call this first, then read
            // their own attributes.
            Id = reader.GetAttributeValue("id", 0);
        }

        public void WriteXml(XmlWriter writer)
        {
            throw new System.NotImplementedException();
        }

        #endregion
    }
}
