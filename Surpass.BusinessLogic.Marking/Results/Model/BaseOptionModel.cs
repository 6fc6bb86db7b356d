namespace Surpass.BusinessLogic.Marking.Results.Model
{
    /// <summary>
    /// Shared shape of a single answer option, used by both choice and either-or results.
    /// </summary>
    public abstract class BaseOptionModel
    {
        /// <summary>
        /// The Option Id/value
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Null if the option is not included in the interaction algorithm
        /// </summary>
        public bool? Correct { get; set; }

        /// <summary>
        /// Records what the candidate chose, separate from Correct, which describes the answer key.
        /// </summary>
        public bool Selected { get; set; }

        /// <summary>
        /// The HTML text of the Option - only rich editable text
        /// </summary>
        public string HtmlText { get; set; }

        /// <summary>
        /// Standard Label e.g. "A", "B", "1", "2"
        /// </summary>
        public string Label { get; set; }

        /// <summary>
        /// Label specified by user - (Custom Label="True") e.g. "A", "B", "Cow", "Dog"
        /// </summary>
        public string CustomLabel { get; set; }

    }
}
