/*
 * Splits a path at its first '?' into Path and a dictionary of query parameters, and ToString
 * joins them back. Values are neither decoded nor encoded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SecureClientCore.Utility
{
    public class Url
    {
        public string Path;
        public Dictionary<string, string> Parameters;

        public Url(string path)
        {
            int pos = path.IndexOf('?');

            if (pos >= 0)
            {
                Path = path.Substring(0, pos);

                string paramString = path.Substring(pos, path.Length-pos).Trim('?');

                string[] paramArray = paramString.Split('&');

                Parameters = new Dictionary<string, string>();

                for (var i = 0; i < paramArray.Length; i++)
                {
                    string param = paramArray[i];
                    if (!string.IsNullOrEmpty(param))
                    {
                        // Only the first '=' splits, so "a=b=c" stores a → "b=c" and "flag" stores
                        // flag → ""; a repeated key makes Add throw.
                        string[] parts = param.Split(new[] { '=' }, 2);
                        Parameters.Add(parts[0], parts.Length == 2 ? parts[1] : "");
                    }
                }
            }
            else
            {
                Path = path;
                Parameters = new Dictionary<string, string>();
            }
        }


        /// <summary>
        ///     Re-builds a url from its component parts, so you can do Queries etc
        /// </summary>
        public override string ToString()
        {
            var core = new StringBuilder(Path);

            // The '?' is always written and every pair ends with '&', so "p?a=1" comes back as
            // "p?a=1&" and "p" comes back as "p?".
            core.Append('?');

            foreach (var key in Parameters.Keys)
            {
                core.AppendFormat("{0}={1}&", key, Parameters[key]);
            }

            return core.ToString();

        }

    }
}
