/*
 * Regex helpers for text enclosed between two delimiter characters. Each delimiter is escaped with
 * a backslash and matched lazily, so a span ends at the first closing delimiter.
 */
using System;
using System.Text.RegularExpressions;

namespace LanteZo.classes
{
    class CUtility
    {
        /// <summary>
        /// Removes every delimited span in the text, delimiters included.
        /// </summary>
        public static string RemoveStringBetweenDelimiters(string text, char start, char end)
        {
            Regex regex = new Regex(string.Format("\\{0}.*?\\{1}", start, end));
            return regex.Replace(text, string.Empty);
        }

        public static string GetStringBetweenDelimiters(string text, char start, char end, bool removeDelimiters)
        {
            Regex regex = new Regex(string.Format("\\{0}.*?\\{1}", start, end));
            Match occurrence = regex.Match(text);
            // With no match this is an empty string.
            string result = occurrence.Groups[0].ToString();

            if (removeDelimiters)
            {
                // Every occurrence of either delimiter inside the match is removed, not just the
                // outer pair.
                result = result.Replace(start.ToString(), "");
                result =  result.Replace(end.ToString(), "");
            }

            return result;
        }
    }
}
