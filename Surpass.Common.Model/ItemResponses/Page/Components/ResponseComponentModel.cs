/*
 * The base model for one component of a response scene. It reads its id and type attributes and
 * holds the component's items, which subclasses fill. WriteXml throws, so the model can only be
 * read from XML.
 */
using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Surpass.Common.Model.ItemResponses.Page.Components.Item;
using Surpass.Common.Utility.Xml.Shared;

namespace Surpass.Common.Model.ItemResponses.Page.Components
{
    public class ResponseComponentModel : IXmlSerializable
    {
        public ResponseComponentModel()
        {
            // Starts empty so that subclasses can add items without a null check.
            Items = new List<ResponseItemModel>();
        }
        public int Id { get; set; }
        public int Type { get; set; }
        public List<ResponseItemModel> Items { get; set; }

        #region IXmlSerializable Members

        public XmlSchema GetSchema()
        {
            return null;
        }

        public virtual void ReadXml(XmlReader reader)
        {
            Id = reader.GetAttributeValue<int>("id");
            // Passes 0 as the fallback for typ.
            Type = reader.GetAttributeValue("typ", 0);
        }

        public void WriteXml(XmlWriter writer)
        {
            throw new System.NotImplementedException();
        }

        #endregion
    }
}
