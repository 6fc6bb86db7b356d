/*
 * Extends the question picker service with an awaitable form of next-item selection that takes the
 * same arguments as the synchronous one.
 */
namespace Surpass.BusinessLogic.QuestionPicker.Framework.Interfaces {
    using System.Threading.Tasks;

    using Surpass.Common.Model.UserResponses.Interfaces;

    internal interface IAsyncQuestionPickerService : IQuestionPickerService
    {
        /// <summary>
        /// TAdditionalData has no constraint, so callers may pass any type, value types included.
        /// </summary>
        Task<IQuestionPickerResponse> GetNextItemAsync<TAdditionalData>(IItemResponse previousResponses, TAdditionalData additionalData);
    }
}
