/*
 * One multiple choice option in a response, read from an "i" element's attributes on top of the
 * base id.
 */
using System.Xml;
using System.Xml.Serialization;
using Surpass.Common.Utility.Xml.Shared;

namespace Surpass.Common.Model.ItemResponses.Page.Components.Item
{
    [XmlRoot("i")]
    public class ResponseMcqItemModel : ResponseItemModel
    {
        public bool Selected { get; set; }
        public string AssociatedCharacter { get; set; }
        public bool CorrectAnswer { get; set; }
        public bool StruckOut { get; set; }

        /// <summary>
        /// Reads the base id first, then sl, ac, ca and struckOut. It reads no child nodes, so the
        /// component loop that called it carries on reading.
        /// </summary>
        public override void ReadXml(XmlReader reader)
        {
            base.ReadXml(reader);
            Selected = reader.GetAttributeValue<bool>("sl");
            AssociatedCharacter = reader.GetAttributeValue<string>("ac");
            CorrectAnswer = reader.GetAttributeValue<bool>("ca");
            StruckOut = reader.GetAttributeValue<bool>("struckOut");
        }
    }
}
