namespace Surpass.BusinessLogic.QuestionPicker.Framework.Models
{
    using Enums;
    using Interfaces;

    /// <summary>
    /// Model use by QuestionPicker.Framework.Factory to determine which QuestionPicker should be created.
    /// </summary>
    /// <typeparam name="T">QuestionPickerInitialData Model</typeparam>
    internal class QuestionPickerInfo<T> : IQuestionPickerInfo<T> where T : class
    {
        /// <summary>
        /// Unknown is never returned by the mapper; it returns null instead.
        /// </summary>
        public EQuestionPickerType QuestionPickerType { get; set; }

        /// <summary>
        /// Set only for branching, where it holds the section's rules; null for adaptive.
        /// </summary>
        public T QuestionPickerInitialData { get; set; }
    }
}
