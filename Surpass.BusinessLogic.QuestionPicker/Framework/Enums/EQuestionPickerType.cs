/*
 * Question picker kinds. Unknown is the mapper's starting value, and the factory rejects it.
 */
namespace Surpass.BusinessLogic.QuestionPicker.Framework.Enums
{
    public enum EQuestionPickerType
    {
        Unknown,
        Branching,
        Adaptive
    }
}
