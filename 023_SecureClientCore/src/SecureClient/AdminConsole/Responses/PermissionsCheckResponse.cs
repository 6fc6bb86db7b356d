/*
 * Lists the keycodes that failed a permission check, alongside any errors.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace SecureClient.AdminConsole.Responses
{
    public class PermissionsCheckResponse : SecureClientResponse
    {
        public PermissionsCheckResponse()
        {
            // Initialized empty so the collection is never null by default.
            FailedKeyCodes = new List<string>();
        }

        [JsonProperty(PropertyName = "keyCodes")]
        public ICollection<string> FailedKeyCodes { get; set; }
    }
}
