namespace SecureClientCore.StyleProfile
{
    using Newtonsoft.Json;
    using System.Collections.Generic;

    /// <summary>
    /// Contains all the display settings for the content manifest.
    /// </summary>
    public class ContentManifestDto
    {
        /// <summary>
        /// Gets or sets all the shortcuts supported by the client
        /// </summary>
        [JsonProperty("shortcuts")]
        public IEnumerable<ShortcutDto> Shortcuts { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether source material should open in a popup rather than replace contents.
        /// </summary>
        [JsonProperty("alwaysOpenSourceMaterialInPopup")]
        public bool AlwaysOpenSourceMaterialInPopup { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether drivers can reconfigure the client with the secure administrator.
        /// </summary>
        [JsonProperty("isDriverConfigurationEnabled")]
        public bool IsDriverConfigurationEnabled { get; set; }

        /// <summary>
        /// Gets or sets a value for the text size
        /// </summary>
        [JsonProperty("textFontSize")]
        public int TextFontSize { get; set; }

        /// <summary>
        /// Gets or sets a value for the digit size (item, price, media)
        /// </summary>
        [JsonProperty("digitFontSize")]
        public int DigitFontSize { get; set; }

        /// <summary>
        /// Gets or sets a value for auto navigation
        /// </summary>
        [JsonProperty("enableAutoNavigation")]
        public bool EnableAutoNavigation { get; set; }

        /// <summary>
        /// Gets or sets a value for next button visibility
        /// </summary>
        [JsonProperty("hideNextButton")]
        public bool HideNextButton { get; set; }

        /// <summary>
        /// Gets or sets a vallue for contex menu
        /// </summary>
        [JsonProperty("enableContextMenu")]
        public bool EnableContextMenu { get; set; }

        /// <summary>
        /// Gets or sets a value for volume slider persistence
        /// </summary>
        [JsonProperty("persistVolumeSlider")]
        public bool PersistVolumeSlider { get; set; }
    }
}
