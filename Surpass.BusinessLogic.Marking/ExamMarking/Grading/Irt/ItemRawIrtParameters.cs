/*
 * Holds an item's IRT parameters as nullable decimals, so absent values stay distinguishable.
 */
namespace Surpass.BusinessLogic.Marking.ExamMarking.Grading.Irt
{
    public class ItemRawIrtParameters
    {
        public decimal? IrtA { get; set; }

        public decimal? IrtB { get; set; }

        public decimal? IrtC { get; set; }
    }
}
