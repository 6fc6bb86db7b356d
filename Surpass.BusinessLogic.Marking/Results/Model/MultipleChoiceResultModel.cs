/*
 * Result model of a multiple choice question, holding its options.
 */
using System.Collections.Generic;

namespace Surpass.BusinessLogic.Marking.Results.Model
{
    public class MultipleChoiceResultModel : BaseResultModel 
    {
        public List<OptionsResultModel> OptionList { get; set; }
    }
}
