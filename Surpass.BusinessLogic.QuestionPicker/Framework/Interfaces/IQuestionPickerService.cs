/*
 * Declares the synchronous contract for choosing the next item from previous responses plus
 * caller-supplied data of any type.
 */
namespace Surpass.BusinessLogic.QuestionPicker.Framework.Interfaces
{
    using Surpass.Common.Model.UserResponses.Interfaces;

    internal interface IQuestionPickerService
    {
        IQuestionPickerResponse GetNextItem<TAdditionalData>(IItemResponse previousResponses, TAdditionalData additionalData);
    }
}
