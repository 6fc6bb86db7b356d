/*
 * Extends the multiple choice result with named option combinations, each carrying a whole-number
 * mark and a selected flag. It also records a partial-marks flag and optional minimum and maximum
 * selection counts.
 */
using System.Collections.Generic;

namespace Surpass.BusinessLogic.Marking.Results.Model
{
    public class MultipleResponseCombinationsResultModel
    {
        public int Mark { get; set; }

        public string Name { get; set; }

        public List<OptionDetailModel> Options { get; set; }

        public bool Selected { get; set; }
    }

    public class MultipleResponseResultModel : MultipleChoiceResultModel
    {
        public List<MultipleResponseCombinationsResultModel> Combinations { get; set; }

        public bool PartialMarks { get; set; }
        public int? MaxNumberOfSelections { get; set; }
        public int? MinNumberOfSelections { get; set; }
    }
}
