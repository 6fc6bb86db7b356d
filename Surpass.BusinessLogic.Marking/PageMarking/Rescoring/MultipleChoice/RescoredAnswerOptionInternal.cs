namespace Surpass.BusinessLogic.Marking.PageMarking.Rescoring.MultipleChoice
{
    /// <summary>
    /// Weight starts as the public Mark. In standard mode it is cleared to null and CorrectAnswer
    /// is set from whether the mark was positive.
    /// </summary>
    internal class RescoredAnswerOptionInternal
    {
        /// <summary>
        /// Id of the option
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Label of the option.
        /// </summary>
        public string AssociatedCharacter { get; set; }

        /// <summary>
        /// mark for the option.
        /// </summary>
        public int? Weight { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is correct answer.
        /// </summary>
        public bool CorrectAnswer { get; set; }
    }
}
