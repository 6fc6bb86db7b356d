/*
 * Declares how one grade boundary is written out as an XML element.
 */
using System.Xml.Linq;
using Surpass.Common.Model.Exams.Grading;

namespace Surpass.BusinessLogic.Marking.ExamMarking.Grading.Controllers.Interfaces
{
    internal interface IGradeBoundaryController
    {
        XElement CreateXMLOutput(GradeBoundary gradeBoundary);
    }
}
