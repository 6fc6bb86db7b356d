/*
 * Builds an IExamSection for one section id from an exam-section XML response. It takes the first
 * AssessmentDetails element and finds the first Section below it whose Id attribute equals the
 * requested id. From that section it reads the branching flag, which defaults to false, and it
 * reads the extended data from the AssessmentDetails element. A missing details element or section
 * raises CCoreException with PriorToItemDelivery.
 */
using System.Linq;
using System.Xml.Linq;
using Surpass.BusinessLogic.QuestionPicker.Framework.Interfaces;
using Surpass.Common.Utility.Xml.Shared;
using ExamSection = Surpass.BusinessLogic.QuestionPicker.Framework.Models.ExamSection;

namespace SecureClientCore.Utility
{
  internal class ExamSectionParser : IExamSectionParser
  {
    public IExamSection Parse(int sectionId, XDocument examSectionXml)
    {
      var assessmentData = examSectionXml.Descendants(ExamStructureXmlNames.Elements.AssessmentDetails).FirstOrDefault();

      if (null == assessmentData)
      {
        throw new CCoreException(Surpass.ExternalAdaptive.ApiSdk.Properties.Resources.AssessmentDetailsMissingInExamSectionResponse, EErrorCodes.PriorToItemDelivery);
      }

      // Descendants searches at any depth, and a missing Id attribute reads as 0, so a request for
      // section 0 matches a Section element that has no Id.
      var section = assessmentData.Descendants(ExamStructureXmlNames.Elements.Section).FirstOrDefault(s => s.GetAttributeValue<int>(ExamStructureXmlNames.Attributes.Id, 0) == sectionId);

      if (section == null)
      {
        throw new CCoreException(string.Format(System.Globalization.CultureInfo.CurrentUICulture,Surpass.ExternalAdaptive.ApiSdk.Properties.Resources.MustFetchSectionBeforeRequestingElements, sectionId), EErrorCodes.PriorToItemDelivery);
      }

      return new ExamSection
      {
        SectionId = sectionId,
        IsBranching = section.GetAttributeValue(ExamStructureXmlNames.Attributes.IsBranchingSection, false),
        ExtendedData = ExtendedXmlParser.Parse(assessmentData.Element(ExamStructureXmlNames.Elements.ExtendedXml))
      };
    }
  }
}
