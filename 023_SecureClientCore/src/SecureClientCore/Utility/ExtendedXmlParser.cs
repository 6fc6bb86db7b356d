using System.Linq;
using System.Xml.Linq;
using Surpass.BusinessLogic.QuestionPicker.Branching;
using Surpass.BusinessLogic.QuestionPicker.Framework.Interfaces;
using Surpass.BusinessLogic.QuestionPicker.Framework.Models;

namespace SecureClientCore.Utility
{
    internal partial class ExtendedXmlParser
    {
        /// <summary>The element holding the branching cut scores.</summary>
        private const string RootNodeName = "DynamicCutScores";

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
                    var firstBranchingChild = extendedXmlElement.Descendants(RootNodeName).FirstOrDefault();

                    if (firstBranchingChild != null)
                    {
                        return firstBranchingChild.ToString();
                    }
                }
            }

            return string.Empty;
        }
    }
}
