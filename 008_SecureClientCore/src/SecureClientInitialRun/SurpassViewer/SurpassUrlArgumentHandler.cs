/*
 * Rewrites a launch argument that is a securebrowser link or a local .pdf path into the argument
 * array the client expects, and pulls a keycode out of such links. It also registers the
 * securebrowser protocol and the .pdf association through UpdateRegistry so Windows starts this
 * executable for them. All steps log through one logger built from configuration.
 */
using SecureClient.Common;
using SecureClientInitialRun.Logging;
using SecureClientInitialRun.RegistryUpdate;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace SecureClientInitialRun.SurpassViewer
{
    public static class SurpassUrlArgumentHandler
    {
        /// <summary>
        /// Built once, when the class is first used, so configuration changes after that have no
        /// effect on it.
        /// </summary>
        private static readonly ILogger Logger = LoggingHelper.GetLoggerInstance();

        private const string KeyCodeRegexPattern = @"\A?keycode=[^&]*";
        public static string GetKeyCodeFromArguments(string[] args)
        {
            var keycode = string.Empty;
            if (args != null)
            {
                if (args.Length >= 1)
                {
                    if (args[0].ToLower().StartsWith("securebrowser:"))
                    {
                        var regex = new Regex(KeyCodeRegexPattern);
                        var match = regex.Match(args[0]);
                        // Group 0 is the whole match; when nothing matches its value is empty, so
                        // the keycode stays empty although the log line is still written.
                        if (match.Groups.Count > 0)
                        {
                            keycode = match.Groups[0].Value;
                            Logger.LogEvent(string.Format(CultureInfo.InvariantCulture, "Keycode found [{0}]", keycode),
                           Common.ModuleName, Common.NameCalculateKeycodes);
                        }
                    }
                }
            }
            return keycode;
        }

        /// <summary>
        /// Convert URL into popper arguments
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        public static string[] HandleCustomURIArgument(string[] args)
        {
            string newURL;

            // Check whether sat protocol pr application/pdf extension pass in as args
            Uri result = null;
            // Only args[0] is parsed; an empty array or a non-absolute first argument leaves
            // result null and the arguments are returned unchanged.
            if (args.Length > 0)
            {
                Uri.TryCreate(args[0], UriKind.Absolute, out result);
            }
            if (result == null)
            {
                return args;
            }
            Logger.LogEvent(string.Format(CultureInfo.InvariantCulture, "Uri found [{0}]", result.OriginalString),
                 Common.ModuleName, Common.LaunchParameters);
            // Surpass sat schema
            if (IsSurpassViewerScheme(result))
            {
                Logger.LogEvent(Constants.SurpassViewerSchemeHandler,
                    Common.ModuleName, Common.LaunchParameters);
                newURL = args[0].Replace("securebrowser://", "http://");
            }
            // Surpass extension file
            else if (IsSurpassViewerExtension(result))
            {
                Logger.LogEvent(Constants.SurpassViewerExtensionHandler,
                    Common.ModuleName, Common.LaunchParameters);
                newURL = "http://" + args[0];
            }
            else
            {
                // No valid SATURL or extension to handle, so pass the args in as is.
                return args;
            }
            // Arguments after the first are dropped; the result holds the rewritten URL followed
            // by Constants.EntryReportLaunch.
            return new List<string> { newURL, Constants.EntryReportLaunch }.ToArray(); ;
        }

        /// <summary>
        /// Construct keys
        /// </summary>
        /// <returns></returns>
        public static List<KeyValuePair<string, string>> GetKeysWeb()
        {
            // An empty value name sets the key's default value; the empty URL Protocol value marks
            // the key as a URL protocol handler.
            return new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>(string.Empty, Constants.SecureClientSatUrlProtocolFriendlyName),
                new KeyValuePair<string, string>("URL Protocol", string.Empty )
            };
        }

        /// <summary>
        /// Add path of application into SsubKey
        /// </summary>
        /// <param name="appLocation"></param>
        /// <returns></returns>
        public static List<Tuple<string, string, string>> GetSubKeysWeb(string appLocation)
        {
            // DefaultIcon points at icon index 1 of the executable; the shell value quotes the
            // executable path and %1 so paths with spaces stay single arguments.
            return new List<Tuple<string, string, string>>
            {
                new Tuple<string, string, string>("DefaultIcon", string.Empty, appLocation + ",1"),
                new Tuple<string, string, string>("shell", string.Empty, @"""" + appLocation + @""" ""%1""")
            };
        }

        /// <summary>
        /// Construct keys
        /// </summary>
        /// <returns></returns>
        public static List<KeyValuePair<string, string>> GetKeysFile()
        {
            return new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>(string.Empty, ".pdf To SecureClient Associated File")
            };
        }

        /// <summary>
        /// Add path of application into SsubKey
        /// </summary>
        /// <param name="appLocation"></param>
        /// <returns></returns>
        public static List<Tuple<string, string, string>> GetSubKeysFile(string appLocation)
        {
            return new List<Tuple<string, string, string>>
            {
                new Tuple<string, string, string>("DefaultIcon", string.Empty, appLocation + ",1"),
                new Tuple<string, string, string>("shell", string.Empty, @"""" + appLocation + @""" ""%1""")
            };
        }

        public static void AddedRegitryKeysForSurpassMoniker()
        {
            // secureclient surpass URL protocol assosiation registry write

            var registryUpdate = new UpdateRegistry();
            var appLocation = UpdateRegistry.GetApplicationLocation();

            var keys = GetKeysWeb();
            var subKeys = GetSubKeysWeb(appLocation);
            // UpdateRegistry skips a scheme already under ClassesRoot, otherwise writes under
            // LocalMachine for an administrator and CurrentUser for anyone else.
            registryUpdate.Update("securebrowser", Constants.SurpassSubKeyPath, keys, subKeys);

            // secureclient surpass pdf file assosiation registry write
            keys = GetKeysFile();

            // The .pdf entry pairs the file keys with the web sub-keys built above; the same
            // instance is reused, each Update replacing its stored values.
            registryUpdate.Update(".pdf", Constants.SurpassSubKeyPath,
                keys, subKeys);
        }

        /// <summary>
        /// Checks whether scheme is sat or not
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        private static bool IsSurpassViewerScheme(Uri url)
        {
            return string.Equals(url.Scheme, "securebrowser", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Checks whether file extension is pdf or not
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        private static bool IsSurpassViewerExtension(Uri url)
        {
            var fileExtension = new FileInfo(url.AbsolutePath).Extension;
            return url.IsFile && fileExtension.Equals(".pdf");
        }

    }
}
