/*
 * Defines the contract for one section's result: its id, mark, percentages, optional theta and
 * pass flag.
 */
namespace Surpass.Common.Model.Sections.Interfaces
{
    public interface ISectionResult
    {
        int Id { get; set; }
        decimal UserMark { get; set; }
        decimal UserPercentage { get; set; }
        decimal UserPercentageTotal { get; set; }
        decimal? UserTheta { get; set; }
        bool PassValue { get; set; }
    }
}
