/*
 * JSON-bound colour and theme values for the delivery UI, each read under its JsonProperty name
 * and exposed through IStyles. Values are stored exactly as sent, with no parsing or validation
 * here, and stay null when the field is absent from the JSON.
 */
using Newtonsoft.Json;

namespace SecureClientCore.StyleProfile
{
    public class StyleSettings : IStyles
    {
        [JsonProperty("headerFooterColourBackground")]
        public string HeaderFooterColourBackground { get; set; }

        [JsonProperty("headerFooterColourText")]
        public string HeaderFooterColourText { get; set; }

        [JsonProperty("finishButtonColourBackground")]
        public string FinishButtonColourBackground { get; set; }

        [JsonProperty("finishButtonColourText")]
        public string FinishButtonColourText { get; set; }

        [JsonProperty("primaryButtonColourBackground")]
        public string PrimaryButtonColourBackground { get; set; }

        [JsonProperty("primaryButtonColourText")]
        public string PrimaryButtonColourText { get; set; }

        [JsonProperty("secondaryButtonColourBackground")]
        public string SecondaryButtonColourBackground { get; set; }

        [JsonProperty("secondaryButtonColourText")]
        public string SecondaryButtonColourText { get; set; }

        /// <summary>
        /// A separate property from PrimaryButtonColourBackground, so both values can be carried
        /// side by side.
        /// </summary>
        [JsonProperty("originalPrimaryButtonColourBackground")]
        public string OriginalPrimaryButtonColourBackground { get; set; }

        [JsonProperty("themeCss")]
        public string ThemeCss { get; set; }
    }
}
