namespace Surpass.BusinessLogic.Marking.ExamMarking.Scoring.Models
{
    /// <summary>
    /// Score data
    /// </summary>
    public class Score
    {
        /// <summary>
        /// Gets or sets the score
        /// </summary>
        public decimal Value { get; set; }

        /// <summary>
        /// Gets or sets the score as a percentage
        /// </summary>
        public decimal? Percentage { get; set; }
    }
}
