/*
 * Holds the theta bounds and rounding places for IRT estimation; Default gives −4 to 4 with 4
 * places.
 */
namespace Surpass.BusinessLogic.Marking.ExamMarking.Grading.Irt
{
    public class IrtSettings
    {
        private const int defaultDecimalPlaces = 4;

        private static readonly decimal defaultMin = -4.0M;
        private static readonly decimal defaultMax = 4.0M;

        /// <summary>
        /// Returns a new instance on each read, so a caller that changes its copy does not affect
        /// later defaults.
        /// </summary>
        public static IrtSettings Default
        {
            get
            {
                return new IrtSettings
                {
                    Min = defaultMin,
                    Max = defaultMax,
                    DecimalPlaces = defaultDecimalPlaces
                };
            }
        }

        /// <summary>
        /// Returned by IrtCalculator.GetTheta when every item is failed; Max when every item is
        /// passed.
        /// </summary>
        public decimal Min { get; set; }

        public decimal Max { get; set; }

        public int DecimalPlaces { get; set; }
    }
}
