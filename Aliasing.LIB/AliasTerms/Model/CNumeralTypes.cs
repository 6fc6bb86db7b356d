using System;

namespace Aliasing.LIB.AliasTerms.Model
{
    /// <summary>
    /// Various numeral types.
    /// </summary>
    internal static class CNumeralTypes
    {
        /// <summary>
        /// Replacement digits for 0 to 9, indexed by value.
        /// </summary>
        private static string[] s_arabicNumbers = new[]
        {
            "٠","١","٢","٣","٤","٥","٦","٧","٨","٩"
        };

        /// <summary>
        /// The default (standard) numeral type.
        /// </summary>
        public const string NORMAL = "";

        /// <summary>
        /// The Arabic numeral type.
        /// </summary>
        public const string ARABIC = "ar";

        /// <summary>
        /// Converts numbers within the string.
        /// </summary>
        /// <param name="str">The text to convert.</param>
        /// <param name="numerals">The numeral list to use for the conversion.</param>
        /// <returns>The converted string.</returns>
        private static string convertNumbers(string str, string[] numerals)
        {
            for (int i = 0; i < 10; i++)
            {
                // Splits on each ASCII digit and joins with its replacement, handling one digit
                // value per pass.
                str = string.Join(numerals[i], str.Split((char)('0' + i)));
            }

            return str;
        }

        /// <summary>
        /// Converts numbers into a different numeral type.
        /// </summary>
        /// <param name="str">The string to convert.</param>
        /// <param name="numeralType">The type of numeral to convert the string to.</param>
        /// <returns>The converted string.</returns>
        public static string ConvertNumbers(string str, string numeralType)
        {
            // Only the exact "ar" converts; any other value, null included, returns str unchanged.
            if (numeralType == ARABIC)
            {
                return convertNumbers(str, s_arabicNumbers);
            }
            else
            {
                return str;
            }
        }
    }
}
