/*
 * Makes a keycode safe by swapping each character other than an ASCII letter, digit, space or
 * hyphen for a hyphen.
 */
using System.Text.RegularExpressions;

namespace SecureClientCore.Utility
{
	public static class KeycodeSanitizeHelper
	{
		private const string _sanitizePattern = "[^a-zA-Z0-9 -]";
		private const string _illegalCharacterReplacement = "-";
		private static readonly Regex regexMatcher = new Regex("[^a-zA-Z0-9 -]");

		public static string SanitizeKeycode(string keycode)
		{
			// For example, "ab_c!" becomes "ab-c-", and the length never changes.
			return regexMatcher.Replace(keycode, "-");
		}
	}
}
