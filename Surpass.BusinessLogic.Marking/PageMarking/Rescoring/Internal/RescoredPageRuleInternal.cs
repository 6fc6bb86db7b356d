/*
 * Translated page rescoring rule: item id, item version and the scene rules to apply.
 */
using System.Collections.Generic;

namespace Surpass.BusinessLogic.Marking.PageMarking.Rescoring.Internal
{
    internal class RescoredPageRuleInternal
    {
        public string ItemId { get; set; }

        public int ItemVersion { get; set; }

        public IEnumerable<RescoredSceneRule> ScenesRule;
    }
}
