/*
 * Splits a URL string at its first '?' into a path and a dictionary of query parameters, and
 * ToString joins them back into a string. Both are public fields, so callers can change parameters
 * in between.
 */
using System.Collections.Generic;
using System.Text;

namespace SecureClientCore.Utility
{
    public class Url
    {
        public Url(string path)
        {
            string[] parameterArray;

            var questionMarkIndex = path.IndexOf('?');

            Parameters = new Dictionary<string, string>();

            if (questionMarkIndex >= 0)
            {
                Path = path.Substring(0, questionMarkIndex);

                // Only the first '?' splits; Trim drops leading and trailing '?' from the query.
                // For "a/b?x=1&y", Path is "a/b" and the parameters are x="1" and y="".
                parameterArray = path.Substring(questionMarkIndex, path.Length - questionMarkIndex).Trim('?').Split('&');
            }
            else
            {
                Path = path;

                return;
            }

            for (var parameterIndex = 0; parameterIndex < parameterArray.Length; parameterIndex++)
            {
                var parameter = parameterArray[parameterIndex];

                if (string.IsNullOrEmpty(parameter))
                {
                    continue;
                }

                // Splitting into at most two parts keeps later '=' in the value: "k=a=b" gives key
                // "k" and value "a=b".
                var parameterQueion = parameter.Split(new[] { '=' }, 2);

                // A repeated parameter name throws ArgumentException from Dictionary.Add.
                Parameters.Add(parameterQueion[0], parameterQueion.Length == 2 ? parameterQueion[1] : "");
            }
        }

        public string Path;
        public Dictionary<string, string> Parameters;

        public override string ToString()
        {
            var url = new StringBuilder(Path);

            // The '?' is appended even with no parameters, so a Url built from "a/b" prints as
            // "a/b?".
            url.Append('?');

            var separator = "";

            foreach (var parameter in Parameters.Keys)
            {
                url.AppendFormat("{0}{1}={2}", separator, parameter, Parameters[parameter]);

                separator = "&";
            }

            return url.ToString();
        }
    }
}
