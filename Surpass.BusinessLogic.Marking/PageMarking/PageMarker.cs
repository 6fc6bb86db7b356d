using System;
using System.Xml.Linq;
using Surpass.BusinessLogic.Marking.PageMarking.Interfaces;
using Surpass.BusinessLogic.Marking.PageMarking.Model;
using Surpass.BusinessLogic.Marking.PageMarking.Rescoring;

namespace Surpass.BusinessLogic.Marking.PageMarking
{
    /// <summary>
    /// Provide methods for marking pages
    /// </summary>
    public class PageMarker : IPageMarker
    {

        /// <summary>
        /// Marks the page.
        /// </summary>
        /// <param name="pageXML">The page XML.</param>
        /// <param name="candidateResponseXML">The candidate response XML.</param>
        /// <param name="returnSerialisedCandidateResponseXML"></param>
        /// <param name="rescoredPageRule"></param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException">pageXML</exception>
        [System.Obsolete("please use overloaded MarkPage with the totalMark param as it calculates awarded mark based on user mark and total mark and rounds it.")]
        public IMarkedPage MarkPage(XElement pageXML, XElement candidateResponseXML,
            bool returnSerialisedCandidateResponseXML = false, RescoredPageRule rescoredPageRule = null)
        {
            // Both overloads share CreatePageAndMark, so the null check and the marking order stay
            // the same; this one only leaves out the total mark when building the result.
            decimal userMark;
            var page = CreatePageAndMark(pageXML, candidateResponseXML, out userMark, rescoredPageRule);

            // Serialise runs only after Mark has been called, so the XML it returns holds the
            // marked state; when the flag is false the result carries null instead of XML.
            return new MarkedPage(userMark, page.Attempted, page.AnsweredCorrectly, returnSerialisedCandidateResponseXML
                    ? page.Serialise()
                    : null);
        }
        /// <summary>
        /// Marks the page.
        /// </summary>
        /// <param name="pageXML">The page XML.</param>
        /// <param name="candidateResponseXML">The candidate response XML.</param>
        /// <param name="totalMark">The totalMark</param>
        /// <param name="returnSerialisedCandidateResponseXML"></param>
        /// <param name="rescoredPageRule"></param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException">pageXML</exception>
        public IMarkedPage MarkPage(XElement pageXML, XElement candidateResponseXML, decimal totalMark,
            bool returnSerialisedCandidateResponseXML = false, RescoredPageRule rescoredPageRule = null)
        {
            decimal userMark;
            var page = CreatePageAndMark(pageXML, candidateResponseXML, out userMark, rescoredPageRule);

            // Same as the obsolete overload except that totalMark is passed to MarkedPage, which
            // works out the awarded mark from it and the user mark.
            return new MarkedPage(userMark, page.Attempted, page.AnsweredCorrectly, returnSerialisedCandidateResponseXML
                    ? page.Serialise()
                    : null, totalMark);
        }

        private Page CreatePageAndMark(XElement pageXML, XElement candidateResponseXML, out decimal userMark,
            RescoredPageRule rescoredPageRule = null)
        {
            // Only pageXML is checked here; candidateResponseXML may be null and is handed on to
            // Page unchanged.
            if (pageXML == null)
            {
                throw new ArgumentNullException("pageXML");
            }

            // create a page from provided xml
            var page = new Page(pageXML, candidateResponseXML, rescoredPageRule);

            // mark the page
            userMark = page.Mark();

            // The page is returned along with the mark so that callers can read Attempted and
            // AnsweredCorrectly and serialise from the same marked instance.
            return page;
        }
    }
}
