/*
 * Component-level rescoring rule carrying the combinations of answer options to apply to one
 * component.
 */
using Surpass.BusinessLogic.Marking.PageMarking.Rescoring.MultipleChoice;
using System.Collections.Generic;

namespace Surpass.BusinessLogic.Marking.PageMarking.Rescoring.Internal
{
    internal class RescoredCombinationInternalRule : RescoringComponentRule
    {
        public List<RescoredCombination> Combinations { get; set; }
    }
}
