/*
 * Holds one error code and message, bound to the data member names errorCode and message.
 */
namespace Surpass.BusinessLogic.QuestionPicker.Adaptive.Models.Response
{
    using System.Runtime.Serialization;

    internal class AdaptiveAlgorithmError
    {
        [DataMember(Name = "errorCode")]
        public int ErrorCode { get; set; }

        [DataMember(Name = "message")]
        public string Message { get; set; }
    }    
}
