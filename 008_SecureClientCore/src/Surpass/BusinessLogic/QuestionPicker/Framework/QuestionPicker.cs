using System;
using Surpass.BusinessLogic.QuestionPicker.Framework.Enums;

namespace Surpass.BusinessLogic.QuestionPicker.Framework
{
    using Factory;
    using Interfaces;
    using Common.Model.UserResponses.Interfaces;
    using System.Threading.Tasks;

    /// <summary>
    ///     Represents a question picker.
    /// </summary>
    public class QuestionPicker : IQuestionPicker
    {
        /// <summary>
        /// Fixed for the lifetime of this instance. A picker is still created fresh on every call.
        /// </summary>
        private readonly IQuestionPickerFactory m_questionPickerFactory;

        /// <summary>
        ///     Initializes a new instance of the QuestionPicker class.
        /// </summary>
        public QuestionPicker()
        {
            // The public constructor always uses the concrete factory, and the internal one lets a
            // substitute be supplied.
            m_questionPickerFactory = new QuestionPickerFactory();
        }

        /// <summary>
        ///     Initializes a new instance of the QuestionPicker class with a specified factory.
        /// </summary>
        /// <param name="questionPickerFactory">Factory for creating instances of a question picker.</param>
        internal QuestionPicker(IQuestionPickerFactory questionPickerFactory)
        {
            m_questionPickerFactory = questionPickerFactory;
        }

        /// <summary>
        ///     Gets the id of the next item to fetch.
        /// </summary>
        /// <param name="examSection">Exam section.</param>
        /// <param name="itemResponses">The current item responses.</param>
        /// <param name="additionalData">Additional data.</param>
        /// <returns>Next item id.</returns>
        public IQuestionPickerResponse GetNextItem<TAdditionalData>(IExamSection examSection, IItemResponse itemResponses, TAdditionalData additionalData)
        {
            // Only the section is checked. The responses and the additional data are passed
            // through to the picker unchecked.
            if (examSection == null)
            {
                throw new ArgumentNullException("examSection");
            }

            var picker = m_questionPickerFactory.CreateQuestionPicker(examSection);

            return picker.GetNextItem(itemResponses, additionalData);
        }

        /// <summary>
        ///     Gets the id of the next item to fetch.
        /// </summary>
        /// <param name="examSection">Exam section.</param>
        /// <param name="itemResponses">The current item responses.</param>
        /// <param name="additionalData">Additional data.</param>
        /// <returns>Next item id.</returns>
        public Task<IQuestionPickerResponse> GetNextItemAsync<TAdditionalData>(IExamSection examSection, IItemResponse itemResponses, TAdditionalData additionalData)
        {
            if (examSection == null)
            {
                throw new ArgumentNullException("examSection");
            }

            var picker = m_questionPickerFactory.CreateQuestionPicker(examSection);
            // Pickers with an async implementation are awaited through it. The others run
            // synchronously on the calling thread, and their exceptions are thrown directly rather
            // than carried by the returned task.
            if (picker is IAsyncQuestionPickerService service)
            {
                return service.GetNextItemAsync(itemResponses, additionalData);
            }

            return Task.FromResult(picker.GetNextItem(itemResponses, additionalData));
        }
    }
}
