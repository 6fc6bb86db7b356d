namespace SecureClientCore.Utility
{
    using System.Linq;
    using System.Xml.Linq;
    using Surpass.BusinessLogic.QuestionPicker.Framework.Interfaces;
    using Surpass.BusinessLogic.QuestionPicker.Framework.Models;

    /// <summary>
    /// Extended Xml Parser for ExamPackager
    /// </summary>
    internal class ExtendedXmlParser
    {
        /// <summary>
        /// Takes the Xml Element and turns it into an Extended Exam Session Data
        /// </summary>
        /// <param name="branchingXmlElement">The branching XML Element</param>
        /// <returns>The Extended Session Data</returns>
        public static IExtendedExamSessionData ParseExtendedXml(XElement branchingXmlElement)
        {
            // bare minimum BranchingXmlData
            return new ExtendedExamSessionData { BranchingXMLData = GetBranchingXml(branchingXmlElement) };
        }

        /// <summary>
        /// Gets the branching xml from the ExtendedXml element in the marked exam
        /// </summary>
        /// <param name="branchingXmlElement">The branching exam element</param>
        /// <returns>The Branching Xml Element</returns>
        private static string GetBranchingXml(XElement branchingXmlElement)
        {
            // A null element yields an empty string, never null.
            if (branchingXmlElement != null)
            {
                // Find the Branching element, which holds branching cut scores
                var cutScoresElement = branchingXmlElement.Element(ExamStructureXmlNames.Elements.Branching);
                // Branching acts only as a gate here, and its own content is not returned.
                if (cutScoresElement != null)
                {
                    // The search covers every descendant of branchingXmlElement, not just the
                    // Branching child, and takes the first match in document order.
                    var dynamicCutScoresElement = branchingXmlElement.Descendants("DynamicCutScores").FirstOrDefault();
                    if (dynamicCutScoresElement != null)
                    {
                        // The string includes the DynamicCutScores element itself and its
                        // children.
                        return dynamicCutScoresElement.ToString();
                    }
                }
            }

            return string.Empty;
        }
    }
}
