using System.Collections.Generic;

namespace Surpass.BusinessLogic.Marking.PageMarking.Rescoring.MultipleChoice
{
    /// <summary>
    /// In the combination path, the option Ids are overwritten with page item ids. A rule with only
    /// one combination ignores Mark entirely, because it becomes a set of plain correct answers.
    /// </summary>
    public class RescoredCombination
    {
        /// <summary>
        /// Name of the combination
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// If it's a weighted mark then the mark rewarded upon matching the correct answer otherwise mark
        /// associated with the combination
        /// </summary>
        /// <value>
        /// The mark.
        /// </value>
        public int Mark { get; set; }

        /// <summary>
        /// set of answer options i.e. A, B
        /// </summary>
        /// <value>
        /// The answer options.
        /// </value>
        public List<RescoredAnswerOption> AnswerOptions { get; set; }
    }
}
