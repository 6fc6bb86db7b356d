/*
 * Base for section and item rules, carrying the template attribute read from the XML.
 */
using System.Diagnostics.CodeAnalysis;
using System.Xml.Serialization;

namespace Surpass.BusinessLogic.QuestionPicker.Branching.Models
{
    [ExcludeFromCodeCoverage]
    public class BranchingSectionTemplate
    {
        [XmlAttribute("template")]
        public string Template
        {
            get; set;
        }
    }
}
