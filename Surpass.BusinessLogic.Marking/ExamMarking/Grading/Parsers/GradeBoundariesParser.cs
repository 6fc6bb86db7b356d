/*
 * Builds a grade-boundaries model from a gradeBoundaries XML element. It reads the element's
 * header attributes with defaults and parses each grade element with the injected single-boundary
 * parser.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Surpass.BusinessLogic.Marking.Utility;
using Surpass.Common.Model.Exams.Grading;
using Surpass.Common.Model.Exams.Grading.Interfaces;
using Surpass.Common.Model.Interfaces;

namespace Surpass.BusinessLogic.Marking.ExamMarking.Grading.Parsers
{
    public class GradeBoundariesParser : IXElementParsable<IGradeBoundaries>
    {
        private IXElementParsable<IGradeBoundary> m_gradeBoundaryParser;

        public GradeBoundariesParser(IXElementParsable<IGradeBoundary> gradeBoundaryParser)
        {
            m_gradeBoundaryParser = gradeBoundaryParser;
        }

        public IGradeBoundaries ParseXElement(XElement gradeBoundaries)
        {
            // Descendants finds grade elements at any depth, in document order.
            IEnumerable<XElement> list = gradeBoundaries.Descendants("grade");

            // Missing attributes fall back to false or an empty string.
            bool adjustedGradeBoundaries = gradeBoundaries.GetAttributeValue("adjustedGradeBoundaries", false);
            string passLevelType = gradeBoundaries.GetAttributeValue("passLevelType", string.Empty);
            string editedUserName = gradeBoundaries.GetAttributeValue("EditedUserName", string.Empty);
            string editedDateTime = gradeBoundaries.GetAttributeValue("EditedDateTime", string.Empty);
            string awardedGrade   = gradeBoundaries.GetAttributeValue("awardedGrade", string.Empty);
            string previousGrade  = gradeBoundaries.GetAttributeValue("previousGrade", string.Empty);

            GradeBoundary failBoundary = null;
            List<GradeBoundary> boundariesList = new List<GradeBoundary>();
            foreach (var boundary in list)
            {
                GradeBoundary helper = (GradeBoundary)m_gradeBoundaryParser.ParseXElement(boundary);
                // A boundary with modifier lt is the fail boundary. If several exist the last one
                // wins, and if none exists the fail boundary passed on is null.
                if (helper.Modifier == "lt")
                {
                    failBoundary = helper;
                }
                else
                {
                    // All other boundaries are kept in document order; no sorting is done here.
                    boundariesList.Add(helper);
                }
            }

            // The previous grade is passed before the awarded grade in this argument list.
            GradeBoundaries gradeBoundariesList = new GradeBoundaries(adjustedGradeBoundaries, failBoundary, boundariesList, passLevelType, editedUserName, editedDateTime, previousGrade, awardedGrade);
            return gradeBoundariesList;
        }
    }
}
