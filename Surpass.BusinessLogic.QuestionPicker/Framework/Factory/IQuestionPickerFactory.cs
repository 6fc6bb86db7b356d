/*
 * Declares an internal factory contract that builds a question picker service from an exam
 * section.
 */
namespace Surpass.BusinessLogic.QuestionPicker.Framework.Factory
{
    using Surpass.BusinessLogic.QuestionPicker.Framework.Interfaces;

    internal interface IQuestionPickerFactory
    {
        IQuestionPickerService CreateQuestionPicker(IExamSection inputSource);
    }
}
