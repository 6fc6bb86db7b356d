/*
 * Reads one combination group element into the mark stored in its mk attribute and a list of
 * options, one per OPT element found anywhere beneath the group, each keeping only the option's id
 * attribute.
 */
namespace Surpass.BusinessLogic.Marking.PageMarking.Model.Components.MultipleChoice
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Linq;
    using Surpass.BusinessLogic.Marking.Utility;

    internal class CombinationMarkingGroup
    {
        public CombinationMarkingGroup(XElement combinationGroup)
        {
            this.Mark = combinationGroup.GetAttributeValue("mk", 0);
            // Descendants searches at any depth, so OPT elements nested inside wrappers are
            // included in document order, not just direct children.
            this.Options = combinationGroup.Descendants("OPT").Select(optionXml => new CombinationMarkingOption(optionXml)).ToList();
        }

        public List<CombinationMarkingOption> Options { get; internal set; }

        public int Mark { get; internal set; }
    }

    internal class CombinationMarkingOption
    {
        public CombinationMarkingOption(XElement optionXml)
        {
            this.Id = optionXml.GetAttributeValue("id", string.Empty);
        }

        public string Id { get; internal set; }
    }
}
