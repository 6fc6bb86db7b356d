/*
 * Component-level rescoring rule carrying per-option correctness or weight, keyed by option id,
 * for one component.
 */
using Surpass.BusinessLogic.Marking.PageMarking.Rescoring.MultipleChoice;
using System.Collections.Generic;

namespace Surpass.BusinessLogic.Marking.PageMarking.Rescoring.Internal
{
    internal class RescoredMultipleChoiceInternalRule : RescoringComponentRule
    {
        public List<RescoredAnswerOptionInternal> AnswerOptions { get; set; }
    }
}
