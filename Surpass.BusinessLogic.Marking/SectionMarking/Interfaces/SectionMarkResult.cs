/*
 * Holds a section's pass or fail outcome and the candidate's percentage, which may be null.
 */
using Surpass.Common.Model.Sections.Enums;

namespace Surpass.BusinessLogic.Marking.SectionMarking.Interfaces
{
    public class SectionMarkResult
    {
        public ESectionOutcome Outcome { get; set; }

        public decimal? UserPercentage { get; set; }
    }
}
