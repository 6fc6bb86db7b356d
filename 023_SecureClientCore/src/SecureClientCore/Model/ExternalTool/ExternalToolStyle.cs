/*
 * Holds the four colours used for an external tool's header, footer and primary button, and
 * adjusts each one when the object is built so that it starts with '#'.
 */
namespace SecureClientCore.Model.ExternalTool
{
    public class ExternalToolStyle
    {
        public ExternalToolStyle(string headerFooterColourBackground, string headerFooterColourText, string primaryButtonColourBackground, string primaryButtonColourText)
        {
            HeaderFooterColourBackground = ValidateColour(headerFooterColourBackground);
            HeaderFooterColourText = ValidateColour(headerFooterColourText);
            PrimaryButtonColourBackground = ValidateColour(primaryButtonColourBackground);
            PrimaryButtonColourText = ValidateColour(primaryButtonColourText);
        }

        public string HeaderFooterColourBackground { get; private set; }

        public string HeaderFooterColourText { get; private set; }

        public string PrimaryButtonColourBackground { get; private set; }

        public string PrimaryButtonColourText { get; private set; }

        /// <summary>
        /// Only adds a leading '#' and does not check the rest. "1A2B3C" becomes "#1A2B3C",
        /// "#1A2B3C" is returned as it is, and null becomes "#" because joining a string to null
        /// gives the empty string.
        /// </summary>
        private string ValidateColour(string colour)
        {
            if (colour == null || !colour.StartsWith("#"))
            {
                return "#" + colour;
            }

            return colour;
        }
    }
}
