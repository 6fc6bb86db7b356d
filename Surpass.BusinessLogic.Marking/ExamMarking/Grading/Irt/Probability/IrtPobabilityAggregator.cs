/*
 * Builds the log-likelihood of a whole response pattern at one theta by summing each item's log10
 * probability.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Surpass.BusinessLogic.Marking.ExamMarking.Grading.Irt.Probability
{
    internal static class IrtPobabilityAggregator
    {
        /// <summary>
        /// Aggregate without a seed throws on an empty sequence; a zero item probability makes the
        /// sum negative infinity.
        /// </summary>
        public static double GetProbability(IEnumerable<ItemIrtParameters> itemParameters, double theta, IIrtPobabilityItemProvider irtPobabilityItemProvider)
        {
            // Aggregate of the logs is the log of the multiplications
            return itemParameters.Select(item => Math.Log10(irtPobabilityItemProvider.GetProbability(item, item.Passed, theta)))
                                 .Aggregate((a, b) => a + b);
        }
    }
}
