/*
 * One item rule read from XML: condition text, an item attribute and nested presentation elements
 * as an item group. The controller uses the group only when the item attribute is empty.
 */
using System.Diagnostics.CodeAnalysis;
using System.Xml.Serialization;
using Surpass.BusinessLogic.QuestionPicker.Branching.Interfaces;

namespace Surpass.BusinessLogic.QuestionPicker.Branching.Models
{
    [ExcludeFromCodeCoverage]
    [XmlType(AnonymousType = true, Namespace = "")]
    public class BranchingItemRule : BranchingSectionTemplate, IBranchingItemRule
    {
        [XmlElement("condition")]
        public string Condition { get; set; }

        [XmlElement("presentation")]
        public BranchingItemGroup[] ItemGroup { get; set; }

        [XmlAttribute("item")]
        public string ItemId { get; set; }
    }
}
