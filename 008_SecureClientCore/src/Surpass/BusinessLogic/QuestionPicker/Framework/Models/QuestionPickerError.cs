/*
 * Pairs a numeric error code with its message, as listed in QuestionPickerResponse.Errors.
 */
namespace Surpass.BusinessLogic.QuestionPicker.Framework.Models
{
    public class QuestionPickerError
    {
        public int ErrorCode { get; set; }
        
        public string Message { get; set; }
    }
}
