/*
 * Holds the rescoring rules of an exam as a settable list, one entry per item.
 */
namespace Surpass.BusinessLogic.Marking.ExamMarking.Rescoring
{
    using System.Collections.Generic;
    using Surpass.BusinessLogic.Marking.ExamMarking.Rescoring.Interfaces;

    public class ExamRescoringRule : IExamRescoringRules
    {
        public List<ItemRescoringRules> ItemRescoringrules { get; set; }
    }
}
