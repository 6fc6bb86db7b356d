/*
 * JSON shape of the content manifest sent with style profile settings; each property binds to its
 * JsonProperty name. ContentManifest copies these values one to one, and a field missing from the
 * JSON leaves its property null, false or zero.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace SecureClientCore.StyleProfile
{
    public class ContentManifestDto
    {
        /// <summary>
        /// Each ShortcutDto's key names are resolved to key codes by ProfileShortcuts.
        /// </summary>
        [JsonProperty("shortcuts")]
        public IEnumerable<ShortcutDto> Shortcuts { get; set; }

        [JsonProperty("alwaysOpenSourceMaterialInPopup")]
        public bool AlwaysOpenSourceMaterialInPopup { get; set; }

        [JsonProperty("isDriverConfigurationEnabled")]
        public bool IsDriverConfigurationEnabled { get; set; }

        [JsonProperty("textFontSize")]
        public int TextFontSize { get; set; }

        [JsonProperty("digitFontSize")]
        public int DigitFontSize { get; set; }

        [JsonProperty("enableAutoNavigation")]
        public bool EnableAutoNavigation { get; set; }

        [JsonProperty("hideNextButton")]
        public bool HideNextButton { get; set; }

        [JsonProperty("enableContextMenu")]
        public bool EnableContextMenu { get; set; }

        [JsonProperty("persistVolumeSlider")]
        public bool PersistVolumeSlider { get; set; }
    }
}
