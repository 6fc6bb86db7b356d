/*
 * Describes an awarding organisation read from JSON. The C# and JSON names differ in two places:
 * Name binds to "displayName" and Instance binds to "url".
 */
using Newtonsoft.Json;

namespace SecureClient.AdminConsole.Models
{
    public class AwardingOrganisationDto
    {
        [JsonProperty(PropertyName = "suffix")]
        public string Suffix { get; set; }

        [JsonProperty(PropertyName = "displayName")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "logo")]
        public string Logo { get; set; }

        [JsonProperty(PropertyName = "url")]
        public string Instance { get; set; }
    }
}
