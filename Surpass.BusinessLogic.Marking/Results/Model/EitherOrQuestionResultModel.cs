/*
 * Result model of an either-or question, holding its options in a list.
 */
using System.Collections.Generic;

namespace Surpass.BusinessLogic.Marking.Results.Model
{
    public class EitherOrQuestionResultModel : BaseResultModel
    {
        public List<EitherOrOptionsResultModel> OptionList { get; set; }
    }
}
