/*
 * Builds a set of colour style strings from either XML style elements or a settings object. Both
 * constructors pass each colour through GetStyleValue, which keeps a value only if it is a hex
 * colour and otherwise substitutes the matching default from Styling. The XML constructor reads
 * attributes by name through ReadStyleValue. OriginalPrimaryButtonColourBackground and ThemeCss
 * are copied without validation or defaults.
 */
using SecureClientCore.Utility;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace SecureClientCore.StyleProfile
{
    public class Styles : IStyles
    {
        /// <summary>
        /// Assigned only by the XML constructor after its emptiness check, so ReadStyleProperties
        /// relies on it having been set first.
        /// </summary>
        private readonly IEnumerable<XElement> _stylesNode;

        public Styles(IEnumerable<XElement> stylesNode)
        {
            // An empty sequence returns before any property is assigned, so every property stays
            // null instead of taking its default.
            if (!stylesNode.Any())
            {
                return;
            }
            _stylesNode = stylesNode;
            ReadStyleProperties();
        }

        public Styles(StyleSettings settings)
        {
            // A null settings object likewise leaves every property null rather than defaulted.
            if (settings == null)
            {
                return;
            }
            HeaderFooterColourBackground = GetStyleValue(settings.HeaderFooterColourBackground, Styling.HeaderFooterColourBackgroundZalnoliaDefault);
            HeaderFooterColourText = GetStyleValue(settings.HeaderFooterColourText, Styling.HeaderFooterColourTextZalnoliaDefault);
            FinishButtonColourBackground = GetStyleValue(settings.FinishButtonColourBackground, Styling.FinishButtonColourBackgroundZalnoliaDefault);
            FinishButtonColourText = GetStyleValue(settings.FinishButtonColourText, Styling.FinishButtonColourTextZalnoliaDefault);
            PrimaryButtonColourBackground = GetStyleValue(settings.PrimaryButtonColourBackground, Styling.PrimaryButtonColourBackgroundZalnoliaDefault);
            PrimaryButtonColourText = GetStyleValue(settings.PrimaryButtonColourText, Styling.PrimaryButtonColourTextZalnoliaDefault);
            // Taken as given, with no validation or default, matching how the XML path reads this
            // value.
            OriginalPrimaryButtonColourBackground = settings.OriginalPrimaryButtonColourBackground;
            SecondaryButtonColourBackground = GetStyleValue(settings.SecondaryButtonColourBackground, Styling.SecondaryButtonColourBackgroundZalnoliaDefault);
            SecondaryButtonColourText = GetStyleValue(settings.SecondaryButtonColourText, Styling.SecondaryButtonColourTextZalnoliaDefault);
            ThemeCss = settings.ThemeCss;
        }

        public string HeaderFooterColourBackground { get; private set; }
        public string HeaderFooterColourText { get; private set; }
        public string FinishButtonColourBackground { get; private set; }
        public string FinishButtonColourText { get; private set; }
        public string PrimaryButtonColourBackground { get; private set; }
        public string PrimaryButtonColourText { get; private set; }
        public string SecondaryButtonColourBackground { get; private set; }
        public string SecondaryButtonColourText { get; private set; }
        public string OriginalPrimaryButtonColourBackground { get; private set; }
        /// <summary>
        /// The only property with a public setter, so callers can replace the theme after
        /// construction.
        /// </summary>
        public string ThemeCss { get; set; }

        private void ReadStyleProperties()
        {
            HeaderFooterColourBackground = ReadStyleValue(Styling.HeaderFooterColourBackgroundName, Styling.HeaderFooterColourBackgroundZalnoliaDefault);
            HeaderFooterColourText = ReadStyleValue(Styling.HeaderFooterColourTextName, Styling.HeaderFooterColourTextZalnoliaDefault);
            FinishButtonColourBackground = ReadStyleValue(Styling.FinishButtonColourBackgroundName, Styling.FinishButtonColourBackgroundZalnoliaDefault);
            FinishButtonColourText = ReadStyleValue(Styling.FinishButtonColourTextName, Styling.FinishButtonColourTextZalnoliaDefault);
            PrimaryButtonColourBackground = ReadStyleValue(Styling.PrimaryButtonColourBackgroundName, Styling.PrimaryButtonColourBackgroundZalnoliaDefault);
            PrimaryButtonColourText = ReadStyleValue(Styling.PrimaryButtonColourTextName, Styling.PrimaryButtonColourTextZalnoliaDefault);
            // Read directly rather than through ReadStyleValue, so a missing or malformed
            // attribute is not replaced by a default.
            OriginalPrimaryButtonColourBackground = _stylesNode.GetAttributeValue<string>(Styling.OriginalPrimaryButtonColourBackgroundName);
            SecondaryButtonColourBackground = ReadStyleValue(Styling.SecondaryButtonColourBackgroundName, Styling.SecondaryButtonColourBackgroundZalnoliaDefault);
            SecondaryButtonColourText = ReadStyleValue(Styling.SecondaryButtonColourTextName, Styling.SecondaryButtonColourTextZalnoliaDefault);
        }

        /// <summary>
        /// Looks up one attribute by name and validates it exactly as a settings value would be.
        /// </summary>
        private string ReadStyleValue(string backgroundName, string defaultValue)
        {
            var backgroundValue = _stylesNode.GetAttributeValue<string>(backgroundName);
            return GetStyleValue(backgroundValue, defaultValue);
        }

        private string GetStyleValue(string value, string defaultValue)
        {
            // A value shorter than CssValueLength cannot hold a full colour even without a
            // delimiter, so it is rejected before any substring is taken.
            if (string.IsNullOrWhiteSpace(value) || value.Length < Styling.CssValueLength)
            {
                return defaultValue;
            }

            // A leading CssDelimiter is stripped, so both the delimited and bare forms reduce to
            // the same hex digits for checking.
            var hexValue = value[0] == Styling.CssDelimiter
                ? value.Substring(Styling.CssDelimiterLength)
                : value;

            if (!string.IsNullOrWhiteSpace(hexValue) && hexValue.Length == Styling.CssValueLength)
            {
                // Parsing only proves every character is a hex digit; the parsed number is
                // discarded.
                if (int.TryParse(hexValue, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var _))
                {
                    // The original value is returned, not hexValue, so a delimiter the caller
                    // supplied is kept in the result.
                    return value;
                }
            }
            return defaultValue;
        }
    }
}
