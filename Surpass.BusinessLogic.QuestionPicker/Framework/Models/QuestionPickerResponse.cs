namespace Surpass.BusinessLogic.QuestionPicker.Framework.Models
{
    using System.Collections.Generic;
    using Interfaces;

    internal class QuestionPickerResponse : IQuestionPickerResponse
    {
        public QuestionPickerResponse()
        {
            // Starts empty so callers can enumerate NextItems even when the engine sent no
            // response body.
            NextItems = new List<NextItem>();
        }

        /// <summary>
        /// Gets or sets QuestionPicker item
        /// This is a list to allow multiple items in an
        /// Item Group.
        /// </summary>
        public IEnumerable<NextItem> NextItems { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the<see cref="NextItems"/> is an Item Group.
        /// Item groups are items that contain a consistent stem but are presented separately in questions.
        /// </summary>
        public bool IsItemGroup { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this is the last item in the section.
        /// </summary>
        public bool IsEndOfSection { get; set; }

        /// <summary>
        /// Gets or sets an adaptive item's data, i.e. the Ability Estimate and Standard Error of the delivered item(s).
        /// </summary>
        public IAlgorithmResponse AlgorithmResponse { get; set; }

        /// <summary>
        /// Gets or sets any errors returned by the external adaptive engine.
        /// </summary>
        public IEnumerable<QuestionPickerError> Errors { get; set; }
    }
}
