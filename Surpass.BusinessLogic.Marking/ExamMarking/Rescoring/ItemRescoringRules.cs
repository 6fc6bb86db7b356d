/*
 * Describes one item for rescoring: its ID, version, whether it is scored, and the candidate's
 * result on it.
 */
namespace Surpass.BusinessLogic.Marking.ExamMarking.Rescoring
{
    using Surpass.BusinessLogic.Marking.ExamMarking.Rescoring.Interfaces;

    public class ItemRescoringRules : IItemRescoringRules
    {
        public string ID { get; set; }

        public int Version { get; set; }

        public bool IsScoredItem { get; set; }

        public IItemCandidateResult ItemCandidateResult { get; set; }
    }
}
