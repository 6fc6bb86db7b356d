/*
 * Builds one grade XML element from a grade boundary by formatting its modifier, boundary and name
 * into attribute text and parsing that text back into an element.
 */
using Surpass.BusinessLogic.Marking.ExamMarking.Grading.Controllers.Interfaces;
using Surpass.Common.Model.Exams.Grading;
using System.Security;
using System.Xml.Linq;

namespace Surpass.BusinessLogic.Marking.ExamMarking.Grading
{
    /// <summary>
    /// Keeps no fields, so each call depends only on the boundary passed in.
    /// </summary>
    internal class GradeBoundaryController : IGradeBoundaryController
    {
        /// <summary>
        /// XElement.Parse throws when the formatted text is not well-formed XML, so a malformed
        /// user-created fragment fails here.
        /// </summary>
        public XElement CreateXMLOutput(GradeBoundary gradeBoundary)
        {
            // Attribute values are escaped before insertion; the user created attribute fragment
            // is inserted as markup.
            return XElement.Parse(string.Format("<grade modifier=\"{0}\" value=\"{1}\" description=\"{2}\"{3} />",
                SecurityElement.Escape(System.Convert.ToString(gradeBoundary.Modifier)),
                SecurityElement.Escape(System.Convert.ToString(gradeBoundary.Boundary)),
                SecurityElement.Escape(System.Convert.ToString(gradeBoundary.GradeName)),
                gradeBoundary.UserCreatedAttribute));
        }
    }
}
