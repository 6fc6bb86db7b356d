/*
 * Holds an error code and an optional message for a login result, serialized to JSON as errorCode
 * and errorMessage.
 */
namespace SecureClient.AdminConsole.Errors
{
    using Newtonsoft.Json;

    using SecureClientCore;

    public class SecureClientError
    {
        public SecureClientError() { }

        public SecureClientError(EErrorCodes errorCode)
        {
            this.ErrorCode = errorCode;
        }

        [JsonProperty(PropertyName = "errorCode")]
        public EErrorCodes ErrorCode { get; set; }

        [JsonProperty(PropertyName = "errorMessage")]
        public string ErrorMessage { get; set; }
    }
}
