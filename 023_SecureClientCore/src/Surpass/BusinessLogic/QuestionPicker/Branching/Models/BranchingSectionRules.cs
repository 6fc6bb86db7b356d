/*
 * Rules of one section in the branching XML: its presentation elements in document order, its name
 * and its numeric sectionID. The controller starts a section at the first presentation rule.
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
        [XmlElement("presentation")]
        public BranchingItemRule[] ItemRules
        {
            get; set;
        }

        [XmlAttribute("name")]
        public string Name
        {
            get; set;
        }

        [XmlAttribute("sectionID")]
        public int SectionId
        {
            get; set;
        }
    }
}
