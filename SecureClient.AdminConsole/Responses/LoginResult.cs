/*
 * Login reply carrying a success flag and two tokens read from JSON. AuthenticationType is marked
 * JsonIgnore, so it is set in code and never read from or written to JSON.
 */
using Newtonsoft.Json;

namespace SecureClient.AdminConsole.Responses
{
    public class LoginResult : SecureClientResponse
    {
        [JsonProperty("success")]
        public bool Success { get; set; }

        [JsonProperty("token")]
        public string InvigilateToken { get; set; }

        [JsonProperty("scToken")]
        public string SecureClientToken { get; set; }
        
        [JsonIgnore]
        public AuthenticationType AuthenticationType { get; set; }
    }
}
