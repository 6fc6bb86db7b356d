/*
 * Branching rules for one section, read from a group element; the order of its presentation
 * elements is the order the next-rule lookup walks.
 */
using System.Diagnostics.CodeAnalysis;
using System.Xml.Serialization;
using Surpass.BusinessLogic.QuestionPicker.Branching.Interfaces;

namespace Surpass.BusinessLogic.QuestionPicker.Branching.Models
{
  [ExcludeFromCodeCoverage]
  [XmlType(AnonymousType = true, Namespace = "")]
  public class BranchingSectionRules : BranchingSectionTemplate, IBranchingSectionRules
  {
    [XmlAttribute("name")]
    public string Name { get; set; }

    [XmlAttribute("sectionID")]
    public int SectionId { get; set; }

    [XmlElement("presentation")]
    public BranchingItemRule[] ItemRules { get; set; }
  }
}
