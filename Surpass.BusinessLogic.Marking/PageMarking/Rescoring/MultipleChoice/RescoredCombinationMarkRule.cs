using System.Collections.Generic;

namespace Surpass.BusinessLogic.Marking.PageMarking.Rescoring.MultipleChoice
{
    /// <summary>
    /// With a single combination, true gives Absolute marking and false gives Cumulative marking.
    /// With two or more combinations this flag is not read by the translator.
    /// </summary>
    public class RescoredCombinationMarkRule : RescoredPageRule
    {
        /// <summary>
        /// Only award 
        /// </summary>
        /// <value>
        /// if all correct.
        /// </value>
        public bool OnlyAwardIfAllCorrect { get; set; }


        /// <summary>
        /// The combinations.
        /// </summary>
        /// <value>
        /// set of combination i.e. A,B,C
        /// </value>
        public List<RescoredCombination> Combinations { get; set; }
    }
}
