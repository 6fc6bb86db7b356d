/*
 * One branching rule that names either a single item through its item attribute or a group through
 * presentation elements.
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
    /// <summary>
    /// Checked against earlier responses; an empty or whitespace condition counts as satisfied.
    /// </summary>
    [XmlElement("condition")]
    public string Condition { get; set; }

    [XmlAttribute("item")]
    public string ItemId { get; set; }

    [XmlElement("presentation")]
    public BranchingItemGroup[] ItemGroup { get; set; }
  }
}
