using Surpass.BusinessLogic.Marking.ExamMarking.Grading.Controllers.Interfaces;
using Surpass.Common.Model.Exams.Grading;
using System.Xml.Linq;

namespace Surpass.BusinessLogic.Marking.ExamMarking.Grading
{
    internal class GradeBoundaryController : IGradeBoundaryController
    {
        public XElement CreateXMLOutput(GradeBoundary gradeBoundary)
        {
            // Values are inserted without escaping, so a quote or angle bracket in a value makes
            // Parse throw.
            return XElement.Parse(string.Format("<grade modifier=\"{0}\" value=\"{1}\" description=\"{2}\"{3} />",
                gradeBoundary.Modifier,
                gradeBoundary.Boundary,
                gradeBoundary.GradeName,
                gradeBoundary.UserCreatedAttribute));
        }
    }
}
