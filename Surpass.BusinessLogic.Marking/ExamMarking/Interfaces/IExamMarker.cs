/*
 * Declares exam marking from one full result element, or from separate structure, result data and
 * metadata documents.
 */
using System.Xml.Linq;
using Surpass.Common.Model.Exams.Results.Interfaces;

namespace Surpass.BusinessLogic.Marking.ExamMarking.Interfaces
{
    public interface IExamMarker
    {
        IExamResult MarkExam(XElement resultDataFull, MarkingSpecification markingSpecification);        
        IExamResult MarkExam(XElement markedStructureDoc, XDocument resultDataDoc, XDocument markedMetadataDoc, MarkingSpecification markingSpecification);        
    }
}
