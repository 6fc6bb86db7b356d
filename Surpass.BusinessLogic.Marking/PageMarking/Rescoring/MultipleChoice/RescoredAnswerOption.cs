namespace Surpass.BusinessLogic.Marking.PageMarking.Rescoring.MultipleChoice
{
    /// <summary>
    /// Label is matched against the page item's AssociateCharacter. Id is filled in by the
    /// translator rather than read from the caller.
    /// </summary>
    public class RescoredAnswerOption
    {
        /// <summary>
        /// Id of the option
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Label of the option.
        /// </summary>
        public string Label { get; set; }

        /// <summary>
        /// mark for the option.
        /// </summary>
        public int Mark { get; set; }
    }
}
