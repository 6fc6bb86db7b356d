/*
 * Holds one item id of an item group, read from the item attribute of a presentation element
 * nested inside an item rule.
 */
using System.Diagnostics.CodeAnalysis;
using System.Xml.Serialization;
using Surpass.BusinessLogic.QuestionPicker.Branching.Interfaces;

namespace Surpass.BusinessLogic.QuestionPicker.Branching.Models
{
    [ExcludeFromCodeCoverage]
    [XmlType(AnonymousType = true, Namespace = "")]
    public class BranchingItemGroup : IBranchingItemGroup
    {
        [XmlAttribute("item")]
        public string ItemId { get; set; }
    }
}
