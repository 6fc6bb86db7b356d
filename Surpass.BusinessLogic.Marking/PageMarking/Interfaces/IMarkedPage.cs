/*
 * Exposes one marked page's mark, awarded mark (nullable), attempted and correct flags, and
 * response XML.
 */
using System.Xml.Linq;

namespace Surpass.BusinessLogic.Marking.PageMarking.Interfaces
{
    public interface IMarkedPage
    {
        decimal Mark { get; }
        bool Attempted { get; }
        bool AnsweredCorrectly { get; }
        XElement CandidateResponseXML { get; }
        decimal? AwardedMark { get; }
    }
}
