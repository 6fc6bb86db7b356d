/*
 * Declares whether score boundaries are shown and how a learning outcome's mark and total become a
 * score string.
 */
using Surpass.Common.Model.Exams.LOBoundaries;

namespace Surpass.BusinessLogic.Marking.ExamMarking.Grading.LearningOutcomeScoreBoundaries.Interfaces
{
    public interface IScoreBoundaryCalculator
    {
        bool ShowScoreBoundaries { get; }
        string GetScoreForLearningOutcome(decimal learningOutcomeUsermark, decimal learningOutcomeTotalMark);
    }
}
