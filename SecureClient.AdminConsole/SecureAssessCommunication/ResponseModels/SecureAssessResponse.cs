/*
 * Generic DataContract envelope for Secure Assess replies. It holds the payload under "return" and
 * an "errorCode" that the gateway treats as a failure when it is not zero.
 */
using System.Runtime.Serialization;

namespace SecureClient.AdminConsole.SecureAssessCommunication.ResponseModels
{
    [DataContract]
    public class SecureAssessResponse<T> : ISecureAssessResponse<T>, IErrorResult
    {
        [DataMember(Name = "return")]
        public T Return { get; set; }

        [DataMember(Name = "errorCode")]
        public int ErrorCode { get; set; }
    }
}
