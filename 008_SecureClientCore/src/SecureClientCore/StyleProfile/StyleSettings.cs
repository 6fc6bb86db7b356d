namespace SecureClientCore.StyleProfile
{
    using Newtonsoft.Json;

    /// <summary>
    /// Represents a style settings, it implements the IStyles interface, supports colours for header, footer,finish button, and primary and secondary buttons
    /// </summary>
    public class StyleSettings : IStyles
    {
        /// <summary>
        /// Gets or sets the colour of the header and footer background colour, set by default to the application colour, if there's no value
        /// </summary>
        [JsonProperty("headerFooterColourBackground")]
        public string HeaderFooterColourBackground { get; set; }

        /// <summary>
        /// Gets or sets the colour of the header and footer text colour, set by default to the application colour, if there's no value
        /// </summary>
        [JsonProperty("headerFooterColourText")]
        public string HeaderFooterColourText { get; set; }

        /// <summary>
        /// Gets or sets the colour of the finish button background, set by default to the application colour, if there's no value
        /// </summary>
        [JsonProperty("finishButtonColourBackground")]
        public string FinishButtonColourBackground { get; set; }

        /// <summary>
        /// Gets or sets the colour of the finish button text, set by default to the application colour, if there's no value
        /// </summary>
        [JsonProperty("finishButtonColourText")]
        public string FinishButtonColourText { get; set; }

        /// <summary>
        /// Gets or sets the colour of the primary button background
        /// </summary>
        [JsonProperty("primaryButtonColourBackground")]
        public string PrimaryButtonColourBackground { get; set; }

        /// <summary>
        /// Gets or sets the colour of the primary button text, set by default to the application colour, if there's no value
        /// </summary>
        [JsonProperty("primaryButtonColourText")]
        public string PrimaryButtonColourText { get; set; }

        /// <summary>
        /// Gets or sets the colour of the secondary button background, set by default to the application colour, if there's no value
        /// </summary>
        [JsonProperty("secondaryButtonColourBackground")]
        public string SecondaryButtonColourBackground { get; set; }

        /// <summary>
        /// Gets or sets the colour of the secondary button text, set by default to the application colour, if there's no value
        /// </summary>
        [JsonProperty("secondaryButtonColourText")]
        public string SecondaryButtonColourText { get; set; }

        /// <summary>
        /// Gets or sets the colour of the primary original button background, set by default to the application colour, if there's no value
        /// </summary>
        [JsonProperty("originalPrimaryButtonColourBackground")]
        public string OriginalPrimaryButtonColourBackground { get; set; }

        /// <summary>
        /// Gets or sets the serialized custom theme css string
        /// </summary>
        [JsonProperty("themeCss")]
        public string ThemeCss { get; set; }
    }
}
