/*
 * Reads a multiple choice component: its weight, attempted flag and mark from attributes, then
 * each "i" child as a ResponseMcqItemModel. The scene reader calls this on the component's start
 * element and carries on from wherever the reader stops.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using Surpass.Common.Model.ItemResponses.Page.Components.Item;
using Surpass.Common.Utility.Xml.Shared;

namespace Surpass.Common.Model.ItemResponses.Page.Components
{
    [XmlRoot("c")]
    public class ResponseMcqComponentModel : ResponseComponentModel
    {
        public double Weight { get; set; }

        public bool UserAttempted { get; set; }

        public double UserMark { get; set; }
        public override void ReadXml(XmlReader reader)
        {
            if (reader == null)
                throw new ArgumentNullException("reader");
            base.ReadXml(reader);
            Weight = reader.GetAttributeValue("wei", 0D);
            UserAttempted = reader.GetAttributeValue<bool>("ua");
            UserMark = reader.GetAttributeValue<double>("um");

            // A self-closing component has no end tag to stop the loop on.
            if (reader.IsEmptyElement)
            {
                return;
            }

            // Each Read steps into children, so an "i" at any depth inside the component is picked
            // up and other elements are passed over. The loop ends on the first non-start node
            // named "c", normally </c>. For example, two "i" children give two Items.
            while (reader.Read())
            {
                if (reader.IsStartElement())
                {
                    if (reader.Name == "i")
                    {
                        var item = new ResponseMcqItemModel();
                        item.ReadXml(reader);
                        Items.Add(item);
                    }
                }
                else if (reader.Name == "c")
                {
                    break;
                }
            }
        }
    }
}
