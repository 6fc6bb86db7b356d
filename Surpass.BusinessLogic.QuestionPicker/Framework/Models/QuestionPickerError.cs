/*
 * An error code and its message, from the service or from a flagged critical error.
 */
namespace Surpass.BusinessLogic.QuestionPicker.Framework.Models
{
    public class QuestionPickerError
    {
        public int ErrorCode { get; set; }

        public string Message { get; set; }
    }
}
