/*
 * One member of an item group, read from an element whose item attribute gives the id of one item
 * delivered alongside the others.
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
