/*
 * Declares page marking from page XML and a candidate response, optionally serialising the
 * response and applying a rescoring rule.
 */
using System.Xml.Linq;
using Surpass.BusinessLogic.Marking.PageMarking.Rescoring;

namespace Surpass.BusinessLogic.Marking.PageMarking.Interfaces
{
    public interface IPageMarker
    {
        [System.Obsolete("please use overloaded MarkPage with the totalMark param as it calculates awarded mark based on user mark and total mark and rounds it.")]
        IMarkedPage MarkPage(XElement pageXML, XElement candidateResponseXML, bool returnSerialisedCandidateResponseXML = false, RescoredPageRule rescoredPageRule = null);

        /// <summary>
        /// A call with a decimal third argument binds here; a call with two arguments, or a bool
        /// third argument, binds to the overload above.
        /// </summary>
        IMarkedPage MarkPage(XElement pageXML, XElement candidateResponseXML, decimal totalMark, bool returnSerialisedCandidateResponseXML = false, RescoredPageRule rescoredPageRule = null);
    }
}
