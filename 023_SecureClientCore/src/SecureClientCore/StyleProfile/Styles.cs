/*
 * Builds a set of UI colour values either from XML style-profile elements or from a StyleSettings
 * object, and falls back to a fixed hex default for each colour that is missing or malformed. Both
 * constructors pass each colour through Validate, which accepts only six hex digits with an
 * optional leading '#'. OriginalPrimaryButtonColourBackground and ThemeCss are copied without
 * validation. An empty node sequence or null settings returns early and leaves every property
 * null.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using SecureClientCore.Utility;
using Stylesheet = System.String;

namespace SecureClientCore.StyleProfile
{
    public class Styles : IStyles
    {
        /// <summary>
        /// Held so SetPropertiesFromConfig and ValidateAgainstPreviousStyleProfile can read
        /// attributes; stays null when the constructor returns early.
        /// </summary>
        private readonly IEnumerable<XElement> _stylesNode;

        public string HeaderFooterColourBackground { get; private set; }
        public string HeaderFooterColourText { get; private set; }
        public string FinishButtonColourBackground { get; private set; }
        public string FinishButtonColourText { get; private set; }
        public Stylesheet PrimaryButtonColourBackground { get; private set; }
        public Stylesheet PrimaryButtonColourText { get; private set; }
        public Stylesheet SecondaryButtonColourBackground { get; private set; }
        public Stylesheet SecondaryButtonColourText { get; private set; }
        public Stylesheet OriginalPrimaryButtonColourBackground { get; private set; }
        public Stylesheet ThemeCss { get; set; }

        public Styles(IEnumerable<XElement> stylesNode)
        {
            if (!stylesNode.Any())
                return;

            // Must be assigned before SetPropertiesFromConfig, which reads every colour from it.
            _stylesNode = stylesNode;
            SetPropertiesFromConfig();
        }

        public Styles(StyleSettings settings)
        {
            if (settings == null)
                return;

            HeaderFooterColourBackground = Validate(settings.HeaderFooterColourBackground, "#9E1C22");
            FinishButtonColourBackground = Validate(settings.FinishButtonColourBackground, "#9E1C22");
            FinishButtonColourText = Validate(settings.FinishButtonColourText, "#9E1C22");
            OriginalPrimaryButtonColourBackground = settings.OriginalPrimaryButtonColourBackground;
            ThemeCss = settings.ThemeCss;
            PrimaryButtonColourText = Validate(settings.PrimaryButtonColourText, "#FFFFFF");
            HeaderFooterColourText = Validate(settings.HeaderFooterColourText, "#FFFFFF");
            SecondaryButtonColourBackground = Validate(settings.SecondaryButtonColourBackground, "#9E1C22");
            PrimaryButtonColourBackground = Validate(settings.PrimaryButtonColourBackground, "#9B1822");
            SecondaryButtonColourText = Validate(settings.SecondaryButtonColourText, "#FFFFFF");
        }

        private void SetPropertiesFromConfig()
        {
            HeaderFooterColourBackground = ValidateAgainstPreviousStyleProfile("headerfootercolourbackground", "#9E1C22");
            PrimaryButtonColourBackground = ValidateAgainstPreviousStyleProfile("primarybuttoncolourbackground", "#C41230");
            PrimaryButtonColourText = ValidateAgainstPreviousStyleProfile("primarybuttoncolourtext", "#FFFFFF");
            FinishButtonColourText = ValidateAgainstPreviousStyleProfile("finishbuttoncolourtext", "#9E1C22");
            HeaderFooterColourText = ValidateAgainstPreviousStyleProfile("headerfootercolourtext", "#FFFFFF");
            FinishButtonColourBackground = ValidateAgainstPreviousStyleProfile("finishbuttoncolourbackground", "#9E1C22");
            SecondaryButtonColourBackground = ValidateAgainstPreviousStyleProfile("secondarybuttoncolourbackground", "#9E1C22");
            // No Validate pass, so whatever value is read, including null, is kept as is.
            OriginalPrimaryButtonColourBackground = _stylesNode.GetAttributeValue<string>("theme-PrimaryButton-BackgroundColour", null);
            SecondaryButtonColourText = ValidateAgainstPreviousStyleProfile("secondarybuttoncolourtext", "#FFFFFF");
        }

        /// <summary>
        /// Reads the named attribute with null as the fallback, then lets Validate substitute
        /// defaultColour for anything unusable.
        /// </summary>
        private string ValidateAgainstPreviousStyleProfile(string element, string defaultColour)
        {
            var colourFromConfig = _stylesNode.GetAttributeValue<string>(element, null);
            return Validate(colourFromConfig, defaultColour);
        }

        /// <summary>
        /// Returns the input unchanged when valid, so a '#' prefix is kept if given and not added
        /// if absent: "#A1B2C3" and "A1B2C3" both pass as written.
        /// </summary>
        private string Validate(string colour, string defaultColour)
        {
            if (string.IsNullOrWhiteSpace(colour))
                return defaultColour;

            // Early reject: "#ABC" has length 4 and falls back to the default before any parsing.
            if (colour.Length < 6)
                return defaultColour;

            var hashCode = colour.StartsWith("#") ? colour.Substring(1) : colour;
            // After one '#' is stripped, exactly six characters must remain, so "#1234567" (seven
            // digits) is rejected here.
            if (string.IsNullOrWhiteSpace(hashCode) || hashCode.Length != 6)
                return defaultColour;

            // The parsed number is discarded; the parse only checks that all six characters are
            // hex digits, so "#GGGGGG" falls back to the default.
            if (int.TryParse(hashCode, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var parsed))
                return colour;

            return defaultColour;
        }
    }
}
