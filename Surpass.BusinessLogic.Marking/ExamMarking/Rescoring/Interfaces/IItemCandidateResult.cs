/*
 * Holds an item's user mark and raw response XML used when rescoring.
 */
using System.Xml.Linq;

namespace Surpass.BusinessLogic.Marking.ExamMarking.Rescoring.Interfaces
{
    public interface IItemCandidateResult
    {
        decimal UserMark { get; set; }

        XElement RawResponse { get; set; }
    }
}
