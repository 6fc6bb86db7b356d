using System.Collections.Generic;
using System.Text;

namespace SecureClientCore.Utility
{
    public static class Arguments
    {
        /// <summary>
        /// Splits a command line into its arguments as Windows does: blanks separate arguments, double
        /// quotes group blanks into one, 2n backslashes before a quote give n backslashes and a quote
        /// mark, 2n+1 give n backslashes and a literal quote.
        /// </summary>
        public static string[] SplitCommandLine(string commandLine)
        {
            var arguments = new List<string>();
            if (string.IsNullOrEmpty(commandLine))
            {
                return arguments.ToArray();
            }

            var current = new StringBuilder();
            bool inQuotes = false;
            bool hasArgument = false;
            int i = 0;

            while (i < commandLine.Length)
            {
                char c = commandLine[i];

                if (c == '\\')
                {
                    int backslashes = 0;
                    while (i < commandLine.Length && commandLine[i] == '\\')
                    {
                        backslashes++;
                        i++;
                    }

                    if (i < commandLine.Length && commandLine[i] == '"')
                    {
                        current.Append('\\', backslashes / 2);
                        if (backslashes % 2 == 1)
                        {
                            current.Append('"');
                            i++;
                        }
                    }
                    else
                    {
                        current.Append('\\', backslashes);
                    }

                    hasArgument = true;
                    continue;
                }

                if (c == '"')
                {
                    inQuotes = !inQuotes;
                    hasArgument = true;
                    i++;
                    continue;
                }

                if ((c == ' ' || c == '\t') && !inQuotes)
                {
                    if (hasArgument)
                    {
                        arguments.Add(current.ToString());
                        current.Clear();
                        hasArgument = false;
                    }

                    i++;
                    continue;
                }

                current.Append(c);
                hasArgument = true;
                i++;
            }

            if (hasArgument)
            {
                arguments.Add(current.ToString());
            }

            return arguments.ToArray();
        }
    }
}
