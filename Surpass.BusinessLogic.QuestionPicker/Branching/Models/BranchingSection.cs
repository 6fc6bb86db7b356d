/*
 * Root of the branching XML, an xxl element with a version attribute and one group element per
 * section, each read into a set of section rules.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Xml.Serialization;
using Surpass.BusinessLogic.QuestionPicker.Branching.Interfaces;

namespace Surpass.BusinessLogic.QuestionPicker.Branching.Models
{
  [ExcludeFromCodeCoverage]
  [XmlType(AnonymousType = true, Namespace = "")]
  [XmlRoot("xxl", Namespace = "", IsNullable = false)]
  public class BranchingSection : IBranchingSection
  {
    [XmlAttribute("version")]
    public decimal Version { get; set; }

    [XmlElement("group")]
    public BranchingSectionRules[] BranchingSectionRules { get; set; }
  }
}
