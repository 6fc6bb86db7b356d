/*
 * Reads one boundary XML element into a grade boundary, mapping the description attribute to the
 * grade name.
 */
using System.Xml.Linq;
using Surpass.BusinessLogic.Marking.Utility;
using Surpass.Common.Model.Exams.Grading;
using Surpass.Common.Model.Exams.Grading.Interfaces;
using Surpass.Common.Model.Interfaces;

namespace Surpass.BusinessLogic.Marking.ExamMarking.Grading.Parsers
{
    public class GradeBoundaryParser : IXElementParsable<IGradeBoundary>
    {
        public IGradeBoundary ParseXElement(XElement aBoundaryNode)
        {
            string description = aBoundaryNode.GetAttributeValue("description", string.Empty);
            string modifier = aBoundaryNode.GetAttributeValue("modifier", string.Empty);
            // A missing value reads as 0, a missing modifier or description as an empty string,
            // and a missing userCreated as false.
            decimal value = aBoundaryNode.GetAttributeValue("value", 0m);
            bool userCreated = aBoundaryNode.GetAttributeValue("userCreated", false);

            return new GradeBoundary(description, modifier, value, userCreated);
        }
    }
}
