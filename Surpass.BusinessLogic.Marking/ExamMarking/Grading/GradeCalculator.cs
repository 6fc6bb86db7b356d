/*
 * Computes a grade name from grade boundaries, wrapping any failure in a marking grade-boundary
 * exception that keeps the original as its inner exception.
 */
using Surpass.BusinessLogic.Marking.Exceptions;
using Surpass.BusinessLogic.Marking.ExamMarking.Grading.Controllers.Interfaces;
using Surpass.BusinessLogic.Marking.ExamMarking.Grading.Interfaces;
using Surpass.Common.Model.Exams.Grading.Interfaces;

namespace Surpass.BusinessLogic.Marking.ExamMarking.Grading
{
    internal class GradeCalculator : IGradeCalculator
    {
        public string CalculateGrade(IGradeBoundaries gradeBoundaryData, decimal userMark, decimal userExamPercentage, decimal examPassValue)
        {
            // Forwards with a null theta, so the item-response-theory marking type ends in the
            // fail grade.
            return CalculateGrade(gradeBoundaryData, userMark, userExamPercentage, null, examPassValue);
        }

        public string CalculateGrade(IGradeBoundaries gradeBoundaries, decimal userMark, decimal userExamPercentage, decimal? userExamPassTheta, decimal examPassValue)
        {
            string grade;
            try
            {
                // A new controller is built on every call, so no state carries from one call to
                // the next.
                var controller = new GradeBoundariesController(new GradeBoundaryController());

                // A pass value of zero yields the fail grade directly, without consulting the
                // boundaries or the candidate's mark.
                if (examPassValue == 0)
                {
                    grade = gradeBoundaries.FailGradeBoundary.GradeName;
                }
                else
                {
                    grade = controller.GetGrade(userMark, userExamPercentage, userExamPassTheta, gradeBoundaries);
                }
            }
            catch (System.Exception exception)
            {
                throw new MarkingGradeBoundaryException("Error calculating grade boundary", exception);
            }

            return grade;
        }
    }
}
