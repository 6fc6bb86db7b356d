/*
 * Replaces each character that is not an ASCII letter, digit, space or hyphen with a hyphen, so
 * the keycode keeps its length.
 */
using System.Text.RegularExpressions;

namespace SecureClientCore.Utility
{
    /// <summary>
    /// Helper class for sanitizing a keycode.
    /// </summary>
    public static class KeycodeSanitizeHelper
    {
        private const string _sanitizePattern = "[^a-zA-Z0-9 -]";
        private const string _illegalCharacterReplacement = "-";
        private static readonly Regex regexMatcher = new Regex(_sanitizePattern);

        public static string SanitizeKeycode(string keycode)
        {
            // For example, "ab_c!" becomes "ab-c-"; a null keycode throws ArgumentNullException.
            return regexMatcher.Replace(keycode, _illegalCharacterReplacement);
        }
    }
}
