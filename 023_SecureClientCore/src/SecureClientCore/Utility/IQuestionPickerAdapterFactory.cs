/*
 * Two factory methods, each turning an IExamSection into an IGetNextQuestion adapter.
 */
using Surpass.BusinessLogic.QuestionPicker.Framework.Interfaces;

namespace SecureClientCore.Utility
{
    public interface IQuestionPickerAdapterFactory
    {
        IGetNextQuestion CreateAdapter(IExamSection examSection);
        IGetNextQuestion QuestionPickerAdapter(IExamSection examSection);
    }
}
