/*
 * Holds one item's rescoring rule: id, version, whether it is scored, and the candidate's result.
 */
using System;

namespace Surpass.BusinessLogic.Marking.ExamMarking.Rescoring.Interfaces
{
    public interface IItemRescoringRules
    {
        string ID { get; set; }

        bool IsScoredItem { get; set; }

        int Version { get; set; }

        IItemCandidateResult ItemCandidateResult { get; set; }
    }
}
