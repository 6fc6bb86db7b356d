/*
 * Pairs a picker type with its initial data; T is covariant, so info for a derived class can be
 * used as info for its base class.
 */
namespace Surpass.BusinessLogic.QuestionPicker.Framework.Interfaces
{
    using Surpass.BusinessLogic.QuestionPicker.Framework.Enums;

    internal interface IQuestionPickerInfo<out T> where T : class
    {
        EQuestionPickerType QuestionPickerType { get; }

        T QuestionPickerInitialData { get; }
    }
}
