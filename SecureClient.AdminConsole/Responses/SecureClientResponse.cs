/*
 * Base class for the admin console responses. It keeps an error list serialized as "errors", which
 * starts empty, so HasErrors is false until AddError is called.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using SecureClient.AdminConsole.Errors;

namespace SecureClient.AdminConsole.Responses
{
    public class SecureClientResponse
    {
        public SecureClientResponse()
        {
            Errors = new List<SecureClientError>();
        }

        [JsonProperty(PropertyName = "errors")]
        public ICollection<SecureClientError> Errors { get; set; }

        public bool HasErrors => Errors.Count > 0;
        
        public void AddError(SecureClientError error)
        {
            Errors.Add(error);
        }
    }
}
