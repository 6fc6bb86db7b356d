/*
 * JSON root of a style profile: UI colours and theme, horizontal alignment, a source material
 * close flag, and the content manifest that is passed to ContentManifest's DTO constructor.
 */
using Newtonsoft.Json;
using SecureClientCore.Data;

namespace SecureClientCore.StyleProfile
{
    public class StyleProfileSettings
    {
        [JsonProperty("styleSettings")]
        public StyleSettings StyleSettings { get; set; }

        /// <summary>
        /// Nullable, so an absent field stays null instead of taking the enum's default value.
        /// </summary>
        [JsonProperty("horizontalAlignment")]
        public EDeliveryHorizontalAlignment? HorizontalAlignment { get; set; }

        [JsonProperty("contentmanifest")]
        public ContentManifestDto ContentManifest { get; set; }

        [JsonProperty("isSourceMaterialCloseEnabled")]
        public bool IsSourceMaterialCloseEnabled { get; set; }
    }
}
