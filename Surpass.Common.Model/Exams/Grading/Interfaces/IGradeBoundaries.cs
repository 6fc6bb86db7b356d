/*
 * Defines the contract for a set of grade boundaries with its marking type and edit details, as
 * implemented by GradeBoundaries. Several string members return XML attribute fragments, and the
 * *Value members return the raw text behind them.
 */
using System.Collections.Generic;
using Surpass.Common.Model.Exams.Enums;

namespace Surpass.Common.Model.Exams.Grading.Interfaces
{
    public interface IGradeBoundaries
    {
        bool IsAdjustedGradeBoundary { get; set; }
        GradeBoundary FailGradeBoundary { get; set; }
        string PreviousGrade { get; set; }
        List<GradeBoundary> SortedGradeBoundaries { get; set; }
        EExamPassType ExamMarkingType { get; set; }
        string PassLevelTypeAttribute { get; set; }
        string AdjustedGradeBoundariesAttribute { get; }
        string EditedUserName { get; set; }
        string EditedUserNameValue { get; }
        string EditedDateTime { get; set; }
        string EditedDateTimeValue { get; }
        string AwardedGrade { get; set; }
        string AwardedGradeValue { get; }
    }
}
