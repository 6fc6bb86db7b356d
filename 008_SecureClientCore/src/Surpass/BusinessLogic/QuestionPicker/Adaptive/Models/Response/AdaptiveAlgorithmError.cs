using System.Runtime.Serialization;

namespace Surpass.BusinessLogic.QuestionPicker.Adaptive.Models.Response
{
    /// <summary>
    /// Error from the external adaptive api
    /// </summary>
    internal class AdaptiveAlgorithmError
    {
        /// <summary>
        /// The external error code
        /// </summary>
        [DataMember(Name = "errorCode")]
        public int ErrorCode { get; set; }

        /// <summary>
        /// The error message from the external adaptive api
        /// </summary>
        [DataMember(Name = "message")]
        public string Message { get; set; }
    }
}
