/*
 * Declares exam and section marking. MarkExam turns marked structure, result and metadata
 * documents plus a MarkingSpecification into an IExamResult. The section methods read a structure
 * XDocument and an ILocalExam, taking the section id as an int for MarkSection but as a string for
 * percentage and outcome.
 */
using System.Xml.Linq;
using Surpass.BusinessLogic.Marking.ExamMarking;
using Surpass.BusinessLogic.Marking.SectionMarking.Interfaces;
using Surpass.Common.Model.Exams.Results.Interfaces;

namespace SecureClientCore
{
    public interface IExamMarkerController
    {
        IExamResult MarkExam(XElement markedStructureElement, XDocument resultDataDoc,
                XDocument markedMetadataDoc, MarkingSpecification markingSpecification);

        XElement MarkSection(XDocument structureXml, int sectionId, Local.ILocalExam localExam);

        SectionMarkResult GetSectionPercentage(XDocument structureXml, string sectionId, Local.ILocalExam localExam);

        SectionMarkResult GetSectionOutcome(XDocument structureXml, string sectionId, Local.ILocalExam localExam);
    }
}
