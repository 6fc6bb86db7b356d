/*
 * Estimates an IRT ability value (theta) by maximising the log-likelihood of the candidate's
 * pass/fail pattern under the per-item probability model. GetTheta short-cuts all-pass and
 * all-fail patterns to the configured bounds, otherwise builds a likelihood function from
 * IrtPobabilityAggregator and hands it to a Newton-style search in GetMaxLikelihood. The search
 * result is converted to decimal, and null is returned when that conversion overflows.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Surpass.BusinessLogic.Marking.ExamMarking.Grading.Irt.Probability;
using Surpass.Common.Model.Utilities.Mathematics;

namespace Surpass.BusinessLogic.Marking.ExamMarking.Grading.Irt
{
    internal static class IrtCalculator
    {
        public static decimal? GetTheta(IrtSettings settings, IEnumerable<ItemIrtParameters> irtParameters)
        {
            if (settings == null) throw new ArgumentNullException("settings");
            if (irtParameters == null) throw new ArgumentNullException("irtParameters");

            // An empty sequence satisfies All, so it returns Max without reaching the search.
            if (irtParameters.All(m => m.Passed))
                return settings.Max;

            if (irtParameters.All(m => !m.Passed))
                return settings.Min;

            var irtPobabilityProvider = new IrtPobabilityItemProvider();

            var irtPobabilityResolve = new Func<double, double>
            (
                theta => IrtPobabilityAggregator.GetProbability(irtParameters, theta, irtPobabilityProvider)
            );

            // Starting point scales the pass fraction into roughly −2 to 2: for example 3 of 4
            // passed gives (0.75 − 0.5) × 4 = 1.0.
            var initialGuess = ((irtParameters.Where(i => i.Passed).Count() / (double)irtParameters.Count()) - 0.5) * 4;
            // The largest absolute difficulty bounds every search step, keeping theta within the
            // spread of item difficulties per iteration.
            var maxAbsDelta = irtParameters.Max(i => Math.Abs(i.IrtB));

            try
            {
                return Convert.ToDecimal(GetMaxLikelihood(irtPobabilityResolve, initialGuess, settings.DecimalPlaces, maxAbsDelta));
            }
            catch (OverflowException)
            {
                return null;
            }
        }

        /// <summary>
        /// Newton's method on numeric derivatives: runs at most 20 iterations, stepping theta by
        /// first derivative over second derivative until the step is tiny and theta is a local
        /// maximum. With 4 decimal places the threshold is 10^−5. If it never converges, the last
        /// theta is still returned.
        /// </summary>
        private static double GetMaxLikelihood(Func<double, double> func, double initialGuess, int numDecimalPlaces, double maxAbsDelta)
        {
            var theta = initialGuess;
            var deltaStartValue = 0.00001;
            var deltaThreshold = Math.Pow(10, (numDecimalPlaces + 1) * -1);
            var numIterations = 20;

            for (var iterationIndex = 0; iterationIndex < numIterations; iterationIndex++)
            {
                double target;
                double direction0;
                double direction1;

                // The probe distance grows tenfold (1e−5, 1e−4, …) while forward and backward
                // slopes match, so a flat region still yields a usable curvature.
                var numDirectionChecksIndex = 0;

                do
                {
                    var delta = deltaStartValue * Math.Pow(10, numDirectionChecksIndex);
                    target = func(theta);
                    var funcPlusDelta = func(theta + delta);
                    var funcNegativeDeltaMinus = func(theta - delta);

                    direction0 = (funcPlusDelta - target) / delta;
                    direction1 = (target - funcNegativeDeltaMinus) / delta;

                    numDirectionChecksIndex++;
                }
                while (direction0 == direction1);

                // Take an average of these gradients to find the best estimate
                var gradient = (direction0 + direction1) / 2;
                // Difference of the two one-sided slopes approximates the second derivative used
                // for the Newton step.
                var g2 = (direction0 - direction1) / deltaStartValue;

                var delta2 = gradient / g2;

                // Bound the change within a resonable range;
                delta2 = Math.Max(-maxAbsDelta, Math.Min(maxAbsDelta, delta2));

                // Stopping also requires that neither neighbour at ± threshold scores higher, so a
                // small step at a minimum or saddle does not end the search.
                if (Math.Abs(delta2) < deltaThreshold / 2 && !(func(theta + deltaThreshold) > target) && !(func(theta - deltaThreshold) > target))
                {
                    // Small change -> close enough
                    break;
                }

                // Subtracting gradient/curvature moves uphill toward the maximum, since curvature
                // is negative near a maximum.
                theta -= delta2;
            }

            // Passes the estimate to SurpassMath.Round with the configured places and
            // MidpointRounding.AwayFromZero.
            return SurpassMath.Round(theta, numDecimalPlaces, MidpointRounding.AwayFromZero);
        }
    }
}
