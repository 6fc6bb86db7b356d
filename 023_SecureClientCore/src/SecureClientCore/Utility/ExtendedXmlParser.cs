/*
 * Turns an exam's extended XML element into session data whose branching field holds the branching
 * tree as serialized text. Parse delegates to GetBranchingXmlData, which returns an empty string
 * rather than null whenever the element, its branching child or an xxl element is missing.
 */
using System.Linq;
using System.Xml.Linq;
using Surpass.BusinessLogic.QuestionPicker.Branching;
using Surpass.BusinessLogic.QuestionPicker.Framework.Interfaces;
using Surpass.BusinessLogic.QuestionPicker.Framework.Models;

namespace SecureClientCore.Utility
{
    internal partial class ExtendedXmlParser
    {
        /// <summary>The root of the branching XML that 013's BranchingSection reads.</summary>
        private const string RootNodeName = "xxl";

        public static IExtendedExamSessionData Parse(XElement extendedXmlElement)
        {
            var branchingXmlData = GetBranchingXmlData(extendedXmlElement);
            return new ExtendedExamSessionData
            {
                BranchingXMLData = branchingXmlData
            };
        }

        private static string GetBranchingXmlData(XElement extendedXmlElement)
        {
            if (extendedXmlElement != null)
            {
                var branchingElement = extendedXmlElement.Element(ExamStructureXmlNames.Elements.Branching);

                if (branchingElement != null)
                {
                    // The branching child only gates the search: the xxl element is then looked up
                    // among all descendants of the extended element, and the first one in document
                    // order wins.
                    var firstBranchingChild = extendedXmlElement.Descendants(RootNodeName).FirstOrDefault();

                    if (firstBranchingChild != null)
                    {
                        // ToString serializes the element together with its children, so the whole
                        // tree is passed on as markup text.
                        return firstBranchingChild.ToString();
                    }
                }
            }

            return string.Empty;
        }
    }
}
