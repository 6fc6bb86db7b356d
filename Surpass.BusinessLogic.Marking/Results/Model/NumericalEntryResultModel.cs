/*
 * Result models for a numerical entry question. Each option keeps the candidate's answer text and
 * a comma-separated flag, and is either a range option with Min and Max or a specific option with
 * a single Value. The question's list is typed to the base class, so readers must test each
 * entry's subtype to reach Min, Max or Value.
 */
using System.Collections.Generic;

namespace Surpass.BusinessLogic.Marking.Results.Model
{
    public class NumericalEntryOptionBaseResultModel
    {
        public string UserAnswer { get; set; }

        public bool IsCommaSeparated { get; set; }
    }

    public class NumericalEntryOptionRangeResultModel : NumericalEntryOptionBaseResultModel
    {
        public decimal Min { get; set; }

        public decimal Max { get; set; }
    }

    public class NumericalEntryOptionSpecificResultModel : NumericalEntryOptionBaseResultModel
    {
        public decimal Value { get; set; }
    }

    public class NumericalEntryQuestionResultModel : BaseResultModel
    {
        public List<NumericalEntryOptionBaseResultModel> OptionList { get; set; }

        public bool PartialMarks { get; set; }
    }
}
