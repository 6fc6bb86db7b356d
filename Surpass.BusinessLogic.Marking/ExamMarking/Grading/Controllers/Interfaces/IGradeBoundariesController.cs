/*
 * Declares how an exam mark, percentage and optional theta are turned into a grade string, and how
 * grade boundaries are written out as XML.
 */
using System.Xml.Linq;
using Surpass.Common.Model.Exams.Grading.Interfaces;

namespace Surpass.BusinessLogic.Marking.ExamMarking.Grading.Controllers.Interfaces
{
    internal interface IGradeBoundariesController
    {
        string GetGrade(decimal userExamMark, decimal userExamPercentage, IGradeBoundaries gradeBoundaries);

        /// <summary>
        /// Takes a nullable theta, so callers without an IRT estimate can pass null.
        /// </summary>
        string GetGrade(decimal userExamMark, decimal userExamPercentage, decimal? userExamPassTheta, IGradeBoundaries gradeBoundaries);

        XElement CreateXMLOutput(IGradeBoundaries gradeBoundaries);
    }
}
