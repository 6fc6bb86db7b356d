/*
 * Declares receiving the candidate's response XML into a component before marking.
 */
using System.Xml.Linq;

namespace Surpass.BusinessLogic.Marking.PageMarking.Model.Interfaces
{
    internal interface IInjectableCandidateResponseComponent
    {
        void InjectCandidateResponse(XElement candidateXmlDoc);
    }
}
