/*
 * An error entry for login results: an error code plus an optional message, serialized to JSON as
 * errorCode and errorMessage.
 */
using Newtonsoft.Json;
using SecureClientCore;

namespace SecureClient.AdminConsole.Errors
{
    public class SecureClientError
    {
        public SecureClientError()
        {
        }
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
