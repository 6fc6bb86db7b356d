/*
 * Adds the optional user mark and total mark to a section's outcome and percentage.
 */
namespace Surpass.BusinessLogic.Marking.SectionMarking.Interfaces
{
    public class SectionMarkDetailResult : SectionMarkResult
    {
        public decimal? UserMark { get; set; }

        public decimal? TotalMark { get; set; }
    }
}
