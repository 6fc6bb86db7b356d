/*
 * Builds a MarkingSpecification from a marked structure XDocument in one call.
 */
using System.Xml.Linq;
using Surpass.BusinessLogic.Marking.ExamMarking;

namespace SecureClientCore.Utility
{
    public interface IExamMarkingReader
    {
        MarkingSpecification GetMarkingSpecification(XDocument myMarkedStructureXml);
    }
}
