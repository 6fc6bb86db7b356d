/*
 * Maps an exam section to picker info; the covariant T lets a mapper for a derived data type stand
 * in for a base one.
 */
namespace Surpass.BusinessLogic.QuestionPicker.Framework.Interfaces
{
    internal interface IQuestionPickerInfoMapper<out T> where T:class  
    {
        IQuestionPickerInfo<T> MapFrom(IExamSection inputSource);
    }
}
