/*
 * Scene rescoring rule pairing a scene id with that scene's component rules.
 */
using System.Collections.Generic;

namespace Surpass.BusinessLogic.Marking.PageMarking.Rescoring.Internal
{
    internal class RescoredSceneRule 
    {
        public string Id { get; set; }

        public IEnumerable<RescoringComponentRule> RescoringComponentRule;
    }
}
