namespace SecureClientCore.StyleProfile
{
    using Newtonsoft.Json;

    /// <summary>
    /// Represents a StyleProfile, it contains StyleSettings and other properties
    /// </summary>
    public class StyleProfileSettings
    {
        /// <summary>
        /// Gets or sets the StyleSettings
        /// </summary>
        [JsonProperty("styleSettings")]
        public StyleSettings StyleSettings { get; set; }

        /// <summary>
        /// Gets or sets the Horizontal Alignement
        /// </summary>
        [JsonProperty("horizontalAlignment")]
        public EDeliveryHorizontalAlignment? HorizontalAlignment { get; set; }

        /// <summary>
        /// Gets or sets the Content Manifest Dto which contains all the style related fields
        /// </summary>
        [JsonProperty("contentmanifest")]
        public ContentManifestDto ContentManifest { get; set; }

        /// <summary>
        /// Gets or sets a value indicating if the source material close button is enabled (Header close)
        /// </summary>
        [JsonProperty("isSourceMaterialCloseEnabled")]
        public bool IsSourceMaterialCloseEnabled { get; set; }
    }
}
