/*
 * Maps a candidate's result onto a set of grade boundaries and writes those boundaries out as XML.
 * GetGrade chooses which value to compare from the boundaries' marking type. It starts from the
 * fail boundary and walks the sorted boundaries upward until one is not reached. CreateXMLOutput
 * puts the fail boundary first and turns each boundary into XML through the injected
 * single-boundary controller. It then combines the pieces under a gradeBoundaries element.
 */
using Surpass.BusinessLogic.Marking.ExamMarking.Grading.Controllers.Interfaces;
using Surpass.Common.Model.Exams.Grading;
using Surpass.Common.Model.Exams.Grading.Interfaces;
using System.Linq;
using System.Xml.Linq;

namespace Surpass.BusinessLogic.Marking.ExamMarking.Grading
{
    internal class GradeBoundariesController : IGradeBoundariesController
    {
        private IGradeBoundaryController m_gradeBoundaryController;

        internal GradeBoundariesController(IGradeBoundaryController gradeBoundaryController)
        {
            m_gradeBoundaryController = gradeBoundaryController;
        }

        public string GetGrade(decimal userExamMark, decimal userExamPercentage, IGradeBoundaries gradeBoundaries)
        {
            return GetGrade(userExamMark, userExamPercentage, null, gradeBoundaries);
        }

        public string GetGrade(decimal userExamMark, decimal userExamPercentage, decimal? userExamPassTheta, IGradeBoundaries gradeBoundaries)
        {
            // Select the value where the user should fall in the grade boundaries House Rules
            decimal? userMarkPercentage;
            // Exam-mark types compare the raw mark, item-response-theory types compare the theta,
            // and every other type compares the percentage.
            switch (gradeBoundaries.ExamMarkingType)
            {
                case Common.Model.Exams.Enums.EExamPassType.ExamMark:
                    userMarkPercentage = userExamMark;
                    break;

                case Common.Model.Exams.Enums.EExamPassType.ItemResponseTheory:
                    userMarkPercentage = userExamPassTheta;
                    break;

                default:
                    userMarkPercentage = userExamPercentage;
                    break;
            }

            // Starts from a copy of the fail boundary, which is the answer when no boundary is
            // reached or the list is empty.
            GradeBoundary gradeBoundary = new GradeBoundary(gradeBoundaries.FailGradeBoundary.GradeName, gradeBoundaries.FailGradeBoundary.Modifier, gradeBoundaries.FailGradeBoundary.Boundary, gradeBoundaries.FailGradeBoundary.IsUserCreated);
            // The early return relies on ascending order. With fail F and boundaries 40 C, 60 B
            // and 80 A, a value of 65 takes C, then B, stops at 80 and yields B. A null compare
            // value returns the fail grade on the first pass.
            foreach (var gradeBoundaryItem in gradeBoundaries.SortedGradeBoundaries)
            {
                // Check if the user fall in the current boundary limit.
                if (userMarkPercentage.HasValue && userMarkPercentage >= gradeBoundaryItem.Boundary)
                {
                    gradeBoundary = gradeBoundaryItem;
                }
                else
                {
                    return gradeBoundary.GradeName;
                }
            }

            return gradeBoundary.GradeName;
        }

        public XElement CreateXMLOutput(IGradeBoundaries gradeBoundaries)
        {
            var gradeBoundariesPrefix = "<gradeBoundaries passLevelType=\"" + gradeBoundaries.PassLevelTypeAttribute + "\" adjustedGradeBoundaries=\"" + gradeBoundaries.AdjustedGradeBoundariesAttribute + "\"" + gradeBoundaries.EditedUserName + gradeBoundaries.EditedDateTime + gradeBoundaries.AwardedGrade + " ></gradeBoundaries>";

            var gradeBoundariesList = new System.Collections.Generic.List<GradeBoundary>();

            gradeBoundariesList.AddRange(gradeBoundaries.SortedGradeBoundaries.ToList());
            // The fail boundary is emitted first, ahead of the sorted boundaries.
            gradeBoundariesList.Insert(0, gradeBoundaries.FailGradeBoundary);

            return Utility.XDocumentHelpers.XDocumentHelper.combineXElementList(gradeBoundariesList.Select(x => m_gradeBoundaryController.CreateXMLOutput(x)).ToList(), gradeBoundariesPrefix);
        }
    }
}
