using System;
using System.Threading.Tasks;
using Surpass.BusinessLogic.QuestionPicker.Framework.Factory;
using Surpass.BusinessLogic.QuestionPicker.Framework.Interfaces;
using Surpass.Common.Model.UserResponses.Interfaces;

namespace Surpass.BusinessLogic.QuestionPicker.Framework
{
    /// <summary>
    /// An implementation of IQuestionPicker that returns the next item in the assessment, based upon
    /// a previous item response and some additional data.
    /// </summary>
    public class QuestionPicker : IQuestionPicker
    {
        /// <summary>
        /// Set only in a constructor. Each call asks it for a fresh concrete picker, so this class
        /// keeps no picker state between calls.
        /// </summary>
        private readonly IQuestionPickerFactory m_questionPickerFactory;

        /// <summary>
        /// Initialises a new instance of the <see cref="QuestionPicker"/> class.
        /// </summary>
        public QuestionPicker()
        {
            // The public constructor always uses the default factory. The internal overload
            // accepts any factory.
            m_questionPickerFactory = new QuestionPickerFactory();
        }

        /// <summary>
        /// Initialises a new instance of the <see cref="QuestionPicker"/> class.
        /// </summary>
        /// <param name="questionPickerFactory">A QuestionPickerFactory instance that creates concrete question 
        /// pickers.</param>
        internal QuestionPicker(IQuestionPickerFactory questionPickerFactory)
        {
            m_questionPickerFactory = questionPickerFactory;
        }

        /// <summary>
        /// Returns the next item to be used in the assessment for the given configuration.
        /// </summary>
        /// <param name="examSection">Section from the configuration indicating-
        /// 1. Whether an assessment is adaptive or non-adaptive
        /// 2. Whether an assessment follows a branching structure
        /// 3. Whether an assessment can repeat the items in a repeater section.</param>
        /// <param name="itemResponses">A DTO containing the responses from all the items accessed to date. This is
        /// irrespective whether an item had been repeated multiple times under the context of item repetitions.</param>
        /// <param name="additionalData">Data required to evaluate the next item. Depending upon whether the selection algorithm
        /// is adaptive in nature, different APIs would be used to fetch this data. If the configuration calls for a branching 
        /// trafic, XML containing the branching rules should be passed as part of this argument.</param>
        /// <returns>A QuestionPickerResponse instance containing the evaluation result of the next question. Depending 
        /// upon the configuration, this may return the next item to be attempted.
        /// </returns>
        /// <exception cref="ArgumentNullException">Thrown if the <paramref name="examSection"/> parameter is null.</exception>
        public IQuestionPickerResponse GetNextItem<TAdditionalData>(IExamSection examSection, IItemResponse itemResponses, 
            TAdditionalData additionalData)
        {
            // Checked before the factory is called, so callers get the documented
            // ArgumentNullException whatever the factory would do with null.
            if (examSection == null)
            {
                throw new ArgumentNullException(nameof(examSection));
            }
            // A concrete picker is built per call from the section's adaptive and branching
            // settings, so configuration changes take effect on the next call.
            var questionPicker = m_questionPickerFactory.CreateQuestionPicker(examSection);

            return questionPicker.GetNextItem(itemResponses, additionalData);
        }

        /// <summary>
        /// Returns the next item to be used in the assessment for the given configuration.
        /// </summary>
        /// <param name="examSection">Section from the configuration indicating-
        /// 1. Whether an assessment is adaptive or non-adaptive
        /// 2. Whether an assessment follows a branching structure
        /// 3. Whether an assessment can repeat the items in a repeater section.</param>
        /// <param name="itemResponses">A DTO containing the responses from all the items accessed to date. This is
        /// irrespective whether an item had been repeated multiple times under the context of item repetitions.</param>
        /// <param name="additionalData">Data required to evaluate the next item. Depending upon whether the selection algorithm
        /// is adaptive in nature, different APIs would be used to fetch this data. If the configuration calls for a branching 
        /// trafic, XML containing the branching rules should be passed as part of this argument.
        /// </param>
        /// <returns>A QuestionPickerResponse instance containing the evaluation result of the next question. Depending 
        /// upon the configuration, this may return the next item to be attempted.
        /// </returns>
        /// <exception cref="ArgumentNullException">Thrown if the <paramref name="examSection"/> parameter is null.</exception>
        public Task<IQuestionPickerResponse> GetNextItemAsync<TAdditionalData>(IExamSection examSection, 
            IItemResponse itemResponses, TAdditionalData additionalData)
        {
            // This method is not async, so this exception is thrown directly to the caller instead
            // of being stored in the returned task.
            if (examSection == null)
            {
                throw new ArgumentNullException(nameof(examSection));
            }
            var questionPicker = m_questionPickerFactory.CreateQuestionPicker(examSection);
            // Pickers that implement the async interface return their own task. Any other picker
            // runs synchronously on the calling thread, and its result is wrapped in a completed
            // task.
            if (questionPicker is IAsyncQuestionPickerService asyncQuestionPickerService)
            {
                return asyncQuestionPickerService.GetNextItemAsync(itemResponses, additionalData);
            }

            // Exceptions from a synchronous picker are thrown here directly rather than placed in
            // the task.
            return Task.FromResult<IQuestionPickerResponse>(questionPicker.GetNextItem(itemResponses,
                additionalData));
        }
    }
}
