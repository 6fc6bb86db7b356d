/*
 * Builds an ExamSection for one section id from exam structure XML, throwing CCoreException with a
 * specific error code when the assessment details or the section are absent.
 */
namespace SecureClientCore.Utility
{
    using System.Linq;
    using System.Xml.Linq;

    using Surpass.BusinessLogic.QuestionPicker.Framework.Interfaces;
    using Surpass.BusinessLogic.QuestionPicker.Framework.Models;
    using Surpass.Common.Utility.Xml.Shared;

    internal class ExamSectionParser : IExamSectionParser
    {
        public IExamSection Parse(int sectionId, XDocument examStructureXml)
        {
            var assessmentDetails = examStructureXml.Descendants(ExamStructureXmlNames.Elements.AssessmentDetails).FirstOrDefault();

            if (assessmentDetails == null) throw new CCoreException("assessment details were expected in exam structure xml", EErrorCodes.FailedToParseExamStructureXml);

            // Takes the first Section below AssessmentDetails whose Id attribute equals sectionId,
            // with 0 passed as the fallback value for the attribute.
            var element = assessmentDetails.Descendants(ExamStructureXmlNames.Elements.Section)
                .FirstOrDefault(e => e.GetAttributeValue(ExamStructureXmlNames.Attributes.Id, default(int)) == sectionId);

            if (element == null) throw new CCoreException($"exam structure xml does not contain a section with id {sectionId}", EErrorCodes.UnableToFindSectionInExamStructureXml);

            // ExtendedData comes from the ExtendedXml child of AssessmentDetails, not of the
            // section, so every section parsed from one document gets it.
            return new ExamSection
            {
                SectionId = sectionId,
                IsBranching = element.GetAttributeValue(ExamStructureXmlNames.Attributes.IsBranchingSection, default(bool)),
                ExtendedData = ExtendedXmlParser.ParseExtendedXml(assessmentDetails.Element(ExamStructureXmlNames.Elements.ExtendedXml))
            };
        }
    }
}
