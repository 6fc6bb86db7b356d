/*
 * Three-parameter logistic model: c + (1 − c) / (1 + e^(a(b − θ))), inverted for an incorrect
 * answer.
 */
using System;

namespace Surpass.BusinessLogic.Marking.ExamMarking.Grading.Irt.Probability
{
    internal class IrtPobabilityItemProvider : IIrtPobabilityItemProvider
    {
        public double GetProbability(ItemIrtParameters itemParameters, bool correct, double theta)
        {
            // Example: a = 1, b = 0, c = 0.2, θ = 0 gives e^0 = 1, so 0.2 + 0.8 / 2 = 0.6;
            // incorrect gives 0.4.
            var negativeExp = Math.Pow(Math.E, itemParameters.IrtA * (itemParameters.IrtB - theta));
            var result = itemParameters.IrtC + (1 - itemParameters.IrtC) / (1 + negativeExp);

            if (!correct)
                return 1 - result;
            else
                return result;
        }
    }
}
