using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using SecureClient.Common.Localization;

namespace SecureClientInitialRun
{
    static partial class Program
    {
        private const string FilePathArgument = "filepath=";

        /// <summary>
        /// Adds a message to invalidPaths for every file argument (filepath=PATH) whose file does not
        /// exist.
        /// </summary>
        private static void ValidateFilePathParameter(List<string> arguments, ref List<string> invalidPaths)
        {
            foreach (string argument in arguments)
            {
                if (!argument.StartsWith(FilePathArgument, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                string path = argument.Substring(FilePathArgument.Length).Trim('"');
                if (!File.Exists(path))
                {
                    Logger.LogDebugEvent(
                        string.Format(CultureInfo.InvariantCulture, "File argument not found: {0}", path),
                        "Program",
                        "ValidateFilePathParameter",
                        300);
                    invalidPaths.Add(string.Format(CultureInfo.CurrentCulture, Localization.ResourceNotFoundFormated, path));
                }
            }
        }
    }

    /// <summary>
    /// Splits a command line as Windows does for a program's arguments: on spaces outside double
    /// quotes, with the quotes taken away.
    /// </summary>
    public static class Arguments
    {
        public static IEnumerable<string> SplitCommandLine(string commandLine)
        {
            var arguments = new List<string>();
            var current = new StringBuilder();
            bool inQuotes = false;
            bool hasArgument = false;

            foreach (char c in commandLine ?? string.Empty)
            {
                if (c == '"')
                {
                    inQuotes = !inQuotes;
                    hasArgument = true;
                }
                else if (char.IsWhiteSpace(c) && !inQuotes)
                {
                    if (hasArgument)
                    {
                        arguments.Add(current.ToString());
                        current.Clear();
                        hasArgument = false;
                    }
                }
                else
                {
                    current.Append(c);
                    hasArgument = true;
                }
            }

            if (hasArgument)
            {
                arguments.Add(current.ToString());
            }

            return arguments;
        }
    }
}
