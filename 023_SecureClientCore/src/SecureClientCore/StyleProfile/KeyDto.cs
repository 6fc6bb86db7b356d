/*
 * JSON binding of a single key name, read from the _name field.
 */
using Newtonsoft.Json;

namespace SecureClientCore.StyleProfile
{
    [JsonObject]
    public class KeyDto
    {
        [JsonProperty("_name")]
        public string Name { get; set; }
    }
}
