using Surpass.Common.Model.Exams.Enums;

namespace Surpass.BusinessLogic.Marking.ExamMarking.Scoring.Models
{
    /// <summary>
    /// Represents scoring data for a section
    /// </summary>
    public class SectionScoring
    {
        /// <summary>
        /// Gets or sets the id of the section
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Gets or sets the pass type
        /// </summary>
        public EExamPassType PassType { get; set; }

        /// <summary>
        /// Gets or sets the max score data
        /// </summary>
        public Score Max { get; set; }

        /// <summary>
        /// Gets or sets the cut score data
        /// </summary>
        public Score Cut { get; set; }
    }
}
