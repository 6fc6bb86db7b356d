/*
 * Holds one item's discrimination, difficulty and guessing parameters with whether the candidate
 * passed it.
 */
namespace Surpass.BusinessLogic.Marking.ExamMarking.Grading.Irt
{
    public class ItemIrtParameters
    {
        public double IrtA { get; set; }

        public double IrtB { get; set; }

        public double IrtC { get; set; }

        public bool Passed { get; set; }
    }
}
