/*
 * Contract for getting the next item or items of an exam section from the responses so far plus
 * picker-specific additional data, in blocking and awaitable forms.
 */
namespace Surpass.BusinessLogic.QuestionPicker.Framework
{
    using System.Threading.Tasks;
    using Common.Model.UserResponses.Interfaces;
    using Interfaces;
   
    public interface IQuestionPicker
    {
        IQuestionPickerResponse GetNextItem<TAdditionalData>(IExamSection examSection, IItemResponse itemResponses, TAdditionalData additionalData);

        Task<IQuestionPickerResponse> GetNextItemAsync<TAdditionalData>(IExamSection examSection, IItemResponse itemResponses, TAdditionalData additionalData);
    }
}
