/*
 * Result model of a short answer question: each response pairs the candidate's answer with a list
 * of answers, and case sensitivity is recorded once for the question.
 */
using System.Collections.Generic;

namespace Surpass.BusinessLogic.Marking.Results.Model
{
    public class ShortAnswerCandidateResponseResultModel
    {
        public string UserAnswer { get; set; }

        public List<string> AnswerList { get; set; }
    }

    public class ShortAnswerQuestionResultModel : BaseResultModel
    {
        public List<ShortAnswerCandidateResponseResultModel> OptionList { get; set; }

        public bool IsCaseSensitive { get; set; }
    }
}
