/*
 * Carries a candidate's mark for one item together with the raw response XML.
 */
namespace Surpass.BusinessLogic.Marking.ExamMarking.Rescoring
{
    using System.Xml.Linq;
    using Interfaces;

    public class ItemCandidateResult : IItemCandidateResult
    {
        public decimal UserMark { get; set; }

        public XElement RawResponse { get; set; }
    }
}
