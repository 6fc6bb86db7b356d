/*
 * Root of the branching XML document. Its version attribute parses as a decimal, and each group
 * element becomes one set of section rules.
 */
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
        [XmlElement("group")]
        public BranchingSectionRules[] BranchingSectionRules { get; set; }

        [XmlAttribute("version")]
        public decimal Version { get; set; }
    }
}
