/*
 * Base for the section and rule models, adding their optional template attribute.
 */
using System.Diagnostics.CodeAnalysis;
using System.Xml.Serialization;

namespace Surpass.BusinessLogic.QuestionPicker.Branching.Models
{
  [ExcludeFromCodeCoverage]
  public class BranchingSectionTemplate
  {
    [XmlAttribute("template")]
    public string Template { get; set; }
  }
}
