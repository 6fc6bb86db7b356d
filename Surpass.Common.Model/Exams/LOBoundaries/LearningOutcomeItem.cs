/*
 * Holds one learning outcome's result: the mark, total and percentage scored on it, whether it met
 * its threshold, and a pass flag.
 */
namespace Surpass.Common.Model.Exams.LOBoundaries
{
    public class LearningOutcomeItem
    {
        public int LOBoundaryID { get; set; }
        public string LOName { get; set; }
        public decimal Mark { get; set; }
        public decimal Percentage { get; set; }
        public decimal TotalMarks { get; set; }
        public bool IsLOMetThreshold { get; set; }

        public bool IsPass { get; set; }
    }
}
