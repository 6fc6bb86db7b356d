using System.Xml.Linq;

namespace Surpass.BusinessLogic.Marking.PageMarking.Model
{
    /// <summary>
    /// A set of items of a combination.
    /// </summary>
    internal class CombinationItem
    {
        public CombinationItem(XElement componentXml)
        {
            if (componentXml.Attribute("id") != null)
            {
                Id = componentXml.Attribute("id").Value;
            }

            if (componentXml.Attribute("ans") != null)
            {
                Answer = componentXml.Attribute("ans").Value;
            }
        }

        /// <summary>
        /// Gets or sets the unique id.
        /// </summary>
        /// <value>
        /// The id.
        /// </value>
        public string Id { get; set; }

        /// <summary>
        /// Answer
        /// </summary>
        public string Answer { get; set; }

        /// <summary>
        /// Combination item as a GI component item.
        /// </summary>
        /// <value>
        /// As component item.
        /// </value>
        public XElement AsComponentItem
        {
            get
            {
                var combinationItem = new XElement("ITM");
                // Attributes are written as ans then id. A null Answer or Id throws, because
                // XAttribute rejects null.
                combinationItem.Add(new XAttribute("ans", Answer));
                combinationItem.Add(new XAttribute("id", Id));
                return combinationItem;
            }
        }
    }
}
