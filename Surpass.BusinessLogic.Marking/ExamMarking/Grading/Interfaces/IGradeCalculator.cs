/*
 * Declares grade calculation from boundary data, the user's mark and percentage, the exam pass
 * value and, in one overload, an optional theta.
 */
using Surpass.Common.Model.Exams.Grading.Interfaces;

namespace Surpass.BusinessLogic.Marking.ExamMarking.Grading.Interfaces
{
    internal interface IGradeCalculator
    {
        string CalculateGrade(IGradeBoundaries gradeBoundaryData, decimal userMark, decimal userExamPercentage, decimal examPassValue);

        string CalculateGrade(IGradeBoundaries gradeBoundaryData, decimal userMark, decimal userExamPercentage, decimal? userExamPassTheta, decimal examPassValue);
    }
}
