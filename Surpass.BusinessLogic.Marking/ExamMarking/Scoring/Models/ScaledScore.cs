namespace Surpass.BusinessLogic.Marking.ExamMarking.Scoring.Models
{
    /// <summary>
    /// Score data with optional scaling
    /// </summary>
    public class ScaledScore : Score
    {
        /// <summary>
        /// Gets or sets the scaled value
        /// </summary>
        public decimal? ScaledValue { get; set; }
    }
}
