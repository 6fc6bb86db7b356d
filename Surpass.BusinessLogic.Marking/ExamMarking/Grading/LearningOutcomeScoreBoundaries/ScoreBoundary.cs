using System.Xml.Linq;
using Surpass.BusinessLogic.Marking.ExamMarking.Grading.Parsers;
using Surpass.BusinessLogic.Marking.Utility;
using Surpass.Common.Model.Exams.Grading;

namespace Surpass.BusinessLogic.Marking.ExamMarking.Grading.LearningOutcomeScoreBoundaries
{
    /// <summary>
    /// Available Percentage Grade Boundaries model
    /// </summary>
    internal class ScoreBoundary : GradeBoundary
    {
        /// <summary>
        /// Gets flag indicating whether Summative score boundary set to apply to Learning Outcome.
        /// </summary>
        public bool HigherBoundarySet { get;}

        /// <summary>
        /// Full Constructor
        /// </summary>
        public ScoreBoundary(XElement aBoundaryNode)
        {
            // Reuses the grade parser so that score elements read the same attributes as grade
            // elements.
            var helper = new GradeBoundaryParser();
            GradeBoundary boundary = (GradeBoundary)helper.ParseXElement(aBoundaryNode);

            Boundary = boundary.Boundary;
            GradeName = boundary.GradeName;
            IsUserCreated = boundary.IsUserCreated;
            Modifier = boundary.Modifier;
            IsUserCreated = boundary.IsUserCreated;

            // This repeats the attribute that the calculator filters on with XPath.
            HigherBoundarySet = aBoundaryNode.GetAttributeValue("higherBoundarySet", false);
        }
    }
}
