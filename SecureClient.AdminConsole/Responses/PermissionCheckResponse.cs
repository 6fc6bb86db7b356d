/*
 * Lists the keycodes that failed a download permission check, alongside the shared errors.
 * FailedKeyCodes starts as an empty list. Two internal classes model a nested Value.HasAccess
 * shape.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace SecureClient.AdminConsole.Responses
{
    public class PermissionsCheckResponse : SecureClientResponse
    {
        public PermissionsCheckResponse() : base()
        {
            FailedKeyCodes = new List<String>();
        }

        [JsonProperty(PropertyName = "keyCodes")]
        public ICollection<string> FailedKeyCodes { get; set; }
    }

    internal class PermissionCheckResultInner
    {
        public PermissionCheckResultDataInner Value { get; set; }
    }

    internal class PermissionCheckResultDataInner
    {
        public bool HasAccess { get; set; }
    }
}
