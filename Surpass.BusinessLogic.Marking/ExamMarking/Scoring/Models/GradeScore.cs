namespace Surpass.BusinessLogic.Marking.ExamMarking.Scoring.Models
{
    /// <summary>
    /// Score data specifically related to a grade, containing optional scaling
    /// </summary>
    public class GradeScore : ScaledScore
    {
        /// <summary>
        /// Gets or sets the name of the grade
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the indicator denoting if the grade is the lowest grade
        /// </summary>
        public bool IsLowest { get; set; }
    }
}
