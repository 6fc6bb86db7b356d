/*
 * Public rescoring input giving one mark per answer option, matched to the component by label.
 */
using System.Collections.Generic;

namespace Surpass.BusinessLogic.Marking.PageMarking.Rescoring.MultipleChoice
{
    public class RescoredMultipleChoiceRule : RescoredPageRule
    {
        public List<RescoredAnswerOption> AnswerOptions { get; set; }
    }
}
