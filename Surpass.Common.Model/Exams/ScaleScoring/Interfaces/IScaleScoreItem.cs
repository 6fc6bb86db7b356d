/*
 * Defines the contract for one scale table row: a raw score, a scale score and an optional tag
 * score.
 */
namespace Surpass.Common.Model.Exams.ScaleScoring.Interfaces
{
    public interface IScaleScoreItem
    {
        decimal RawScore { get; set; }
        decimal ScaleScore { get; set; }
        decimal? TagScore { get; set; }
    }
}
