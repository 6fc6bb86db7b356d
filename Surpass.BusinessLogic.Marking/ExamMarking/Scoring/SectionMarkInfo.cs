/*
 * Holds one section's id, total mark and section selector id; only the total mark can change
 * afterwards, and UpdateTotalMark overwrites it without checks.
 */
namespace Surpass.BusinessLogic.Marking.ExamMarking.Scoring
{
    internal class SectionMarkInfo
    {
        public int Id { get; }
        public decimal TotalMark { get; private set; }
        public string SectionSelectorId { get; }

        public SectionMarkInfo(int id, decimal totalMark, string sectionSelectorId)
        {
            Id = id;
            TotalMark = totalMark;
            SectionSelectorId = sectionSelectorId;
        }

        public void UpdateTotalMark(decimal totalMark)
        {
            TotalMark = totalMark;
        }
    }
}
