/*
 * String helpers for keyword expansion: finding bracketed words, capitalising first letters and
 * case-insensitive membership tests.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Aliasing.LIB.Utilities
{
	internal static class StringUtils
	{
		private static string capitaliseFirstChars(string str, string separator)
		{
			// Regex.Split treats the separator as a pattern; the space, newline and carriage
			// return used here match literally.
			var strArr = Regex.Split(str, separator);
			for (int i = 0, ii = strArr.Length; i < ii; i++)
			{
				strArr[i] = CapitaliseFirstChar(strArr[i]);
			}

			return string.Join(separator, strArr);
		}

		public static IList<string> FindWordsInSquareBrackets(string str)
		{
			var startPos = 0;
			var endPos = 0;
			var found = string.Empty;
			IList<string> keywords = new List<string>();

			foreach (char c in str)
			{
				if (c == '[')
				{
					startPos = str.IndexOf("[", StringComparison.InvariantCulture);
				}

				if (c == ']')
				{
					endPos = str.IndexOf("]", StringComparison.InvariantCulture);
					found = str.Substring(startPos + 1, endPos - startPos - 1);
					keywords.Add(found);
					// Removing each found span makes the next IndexOf land on the following pair,
					// while the loop still walks the original characters. For example, "[cat] and
					// [dog]" yields cat, then dog.
					str = str.Remove(startPos, endPos - startPos + 1);
				}
			}

			return keywords;
		}

		public static string CapitaliseAllFirstCharacters(string str)
		{
			// Capitalises after spaces, then newlines, then carriage returns, so "a big cat"
			// becomes "A Big Cat".
			return capitaliseFirstChars(capitaliseFirstChars(capitaliseFirstChars(str, " "), "\n"), "\r");
		}

		public static string CapitaliseFirstChar(string str)
		{
			if (string.IsNullOrEmpty(str))
			{
				return str;
			}

			return string.Format(
				CultureInfo.InvariantCulture,
				"{0}{1}",
				str.Substring(0, 1).ToUpper(CultureInfo.InvariantCulture),
				str.Substring(1));
		}

		public static bool DoesStringExist(string[] anArray, string aString)
		{
			for (var i = 0; i < anArray.Length; i++)
			{
				// Whole-string, case-insensitive match, so "a" finds "A" but not "an".
				if (string.Compare(anArray[i], aString, true, CultureInfo.InvariantCulture) == 0)
				{
					return true;
				}
			}

			return false;
		}
	}
}
