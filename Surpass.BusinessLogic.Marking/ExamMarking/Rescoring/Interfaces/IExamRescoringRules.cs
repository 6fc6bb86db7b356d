/*
 * Holds the rescoring rules for the items of one exam.
 */
using System.Collections.Generic;

namespace Surpass.BusinessLogic.Marking.ExamMarking.Rescoring.Interfaces
{
    public interface IExamRescoringRules
    {
        List<ItemRescoringRules> ItemRescoringrules { get; set; }
    }
}
