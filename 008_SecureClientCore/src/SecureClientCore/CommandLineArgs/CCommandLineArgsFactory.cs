/*
 * Turns the process's raw argument strings into a populated ICommandLineArgs. The arguments are
 * first rewritten into "/name=value" form with lowercase names, then parsed by two NDesk
 * OptionSets in turn. The second set's accepted options depend on LoadInBrowser, which only the
 * first pass sets, so the passes must run in this order. A post-processing step then adjusts
 * dependent flags, and validation throws CCoreConsoleArgsException for incomplete or malformed
 * color settings.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using NDesk.Options;
using SecureClientCore.Exceptions;
using SecureClientCore.Utility;
using System.Linq;

namespace SecureClientCore.CommandLineArgs
{
    public static class CCommandLineArgsFactory
    {
        public static ICommandLineArgs DecodeCommandLineParameters(string[] args)
        {
            string[] arguments = NormalizeArguments(args);
            ICommandLineArgs commandLineArgs = new CommandLineArgs(arguments);

            // Option names are lowercased to match the lowercased names produced by
            // NormalizeArguments. Flag properties become true when the callback receives a
            // non-null value, while string properties store the value as given.
            new OptionSet
            {
                {
                    Constants.csReviewAssessmentReviewLevel.ToLower(),
                    (string _) => commandLineArgs.ExecutedFromUpdater = _ != null
                },
                {
                    Constants.csLoadInBrowserSwitch.ToLower(),
                    (string _) => commandLineArgs.LoadInBrowser = _ != null
                },
                {
                    Constants.csMasterConnectionSwitch.ToLower(),
                    (string _) => commandLineArgs.MasterConnection = _ != null
                },
                {
                    Constants.csIsFromRestart.ToLower(),
                    (string _) => commandLineArgs.IsFromRestart = _ != null
                },
                {
                    Constants.csLangFixed.ToLower(),
                    (string _) => commandLineArgs.LangFixed = _ != null
                },
                {
                    Constants.csLanguageSwitch.ToLower(),
                    (string _) => commandLineArgs.Language = _
                },
                {
                    Constants.csTextColor.ToLower(),
                    (string _) => commandLineArgs.TextColor = _
                },
                {
                    Constants.csBackgroundColor.ToLower(),
                    (string _) => commandLineArgs.BackgroundColor = _
                },
                {
                    Constants.csLocalURLSwitch.ToLower(),
                    (string _) => commandLineArgs.LocalURL = _
                },
                {
                    Constants.csByodEnabled.ToLower(),
                    (string _) => commandLineArgs.ByodEnabled = _ != null
                },
                {
                    Constants.DesktopNameArg.ToLower(),
                    (string _) => commandLineArgs.DesktopName = _
                },
                {
                    Constants.LaunchDefaultBrowserArg.ToLower(),
                    (string _) => commandLineArgs.LaunchDefaultBrowser = _ != null
                },
                // QA commands
                {
                    Constants.csForceTimeWarnings.ToLower(),
                    (string _) => commandLineArgs.ForceTimeWarnings = _ != null
                },
                {
                    Constants.csFilepathSwitch.ToLower(),
                    (string _) => commandLineArgs.Filepath = _
                },
                {
                    Constants.csPreloadFilesEnabled.ToLower(),
                    (string _) => commandLineArgs.PreloadFilesEnabled = _ != null
                },
                {
                    Constants.SurpassViewerURLArg.ToLower(),
                    (string _) => commandLineArgs.SurpassViewerURL = _
                },
                {
                    Constants.csMaxPoolTimeForSection.ToLower(),
                    (string _) => commandLineArgs.MaxPoolTimeForSection = _ != null
                },
                {
                    Constants.csHideAdminConsole.ToLower(),
                    (string _) => commandLineArgs.HideAdminConsole = _ != null
                },
                {
                    Constants.OfficeSimulationEnabledArgs.ToLower(),
                    (string _) => commandLineArgs.OfficeSimulationEnabled = _ != null
                },
                {
                    Constants.RestartOnExitArgs.ToLower(),
                    (string _) => commandLineArgs.RestartOnExit = _ != null
                },
                {
                    Constants.ExternalVideoPlayerArgs.ToLower(),
                    (string _) => commandLineArgs.ExternalVideoPlayer = _
                },
            }.Parse(arguments);

            // Built as a separate set because which keycode-related options are accepted depends
            // on LoadInBrowser, known only after the first Parse. Arguments neither set recognises
            // are returned by Parse and ignored.
            var keycodeOptions = new OptionSet
            {
                // keycode command line args
                {
                    Constants.csKeycodeSwitch.ToLower(),
                    (string _) =>
                        commandLineArgs.KeyCode = KeycodeSanitizeHelper.SanitizeKeycode(_)
                },
                {
                    Constants.csKeycodeSwitchForCD.ToLower(),
                    (string _) =>
                    {
                        // For example, "k1|k2" yields two BatteryKeycode entries, and
                        // FirstKeycodeParams is the one built from "k1".
                        commandLineArgs.MultipleKeyCodes =
                            new MultipleKeycodes(CCommandLineArgsFactory
                                .ParseMultipleKeycodesParam(_));
                        commandLineArgs.FirstKeycodeParams =
                            commandLineArgs.MultipleKeyCodes.KeyCodes[0];
                    }
                }
            };

            if (commandLineArgs.LoadInBrowser)
            {
                keycodeOptions.Add(
                    Constants.csKeycodeSuffixSwitch.ToLower(),
                    (string _) => { commandLineArgs.KeycodeSuffix = _; });
                // This callback walks MultipleKeyCodes at the moment it fires, and NDesk fires
                // callbacks in argument order. The multi-keycode switch therefore has to come
                // earlier in the argument list than this one.
                keycodeOptions.Add(
                    Constants.SuppressCandidateDetailsForKeycodesArg.ToLower(),
                    (string _) => commandLineArgs.MultipleKeyCodes.KeyCodes.ForEach(k =>
                        k.SuppressCandidateDetails = _ != null));
            }
            else
            {
                // RestartOnExit is also registered in the first pass. Outside browser mode the
                // same argument is simply assigned again, with the same result.
                keycodeOptions.Add(
                    Constants.RestartOnExitArgs.ToLower(),
                    (string _) => commandLineArgs.RestartOnExit = _ != null);
                keycodeOptions.Add(
                    Constants.DisplayAndPrintArgs.ToLower(),
                    (string _) => commandLineArgs.DisplayAndPrint =
                        ParseDisplayAndPrintParam(_));
            }

            keycodeOptions.Parse(arguments);

            // Post-processing runs before validation and can override values that came from the
            // switches themselves.
            PostprocessArguments(commandLineArgs);
            ValidateParameters(commandLineArgs);

            return commandLineArgs;
        }

        private static void PostprocessArguments(ICommandLineArgs a)
        {
            // With BYOD enabled, RestartOnExit ends up false even if its switch was given.
            if (a.ByodEnabled)
                a.RestartOnExit = false;
        }

        /// <summary>
        /// Each argument is split at its first space into a name and an optional value. The name is
        /// lowercased and gets a leading "/" if it has none, while the value keeps its case. For
        /// example, "Language en-GB" becomes "/language=en-GB", and "/LoadInBrowser" becomes
        /// "/loadinbrowser".
        /// </summary>
        private static string[] NormalizeArguments(string[] args)
        {
            List<string> parametersList = new List<string>();

            foreach (var arg in args)
            {
                var arguments = arg.Split(new[] { ' ' }, 2);
                var argName = arguments[0].ToLower();
                argName = argName.StartsWith("/") ? argName : "/" + argName;
                parametersList.Add(arguments.Length > 1 ? argName + "=" + arguments[1] : argName);
            }

            return parametersList.ToArray();
        }

        /// <summary>
        /// A null parameter gives null. Otherwise every '|'-separated piece becomes a
        /// BatteryKeycode, empty pieces included, so "k1||k2" yields three entries.
        /// </summary>
        private static List<BatteryKeycode> ParseMultipleKeycodesParam(string keycodeParam)
        {
            if (keycodeParam == null)
                return null;

            return keycodeParam
                .Split('|')
                .Select(c => new BatteryKeycode(c))
                .ToList();
        }

        /// <summary>
        /// Empty, whitespace or non-numeric text falls back to ViewOnly. A number that is not a
        /// defined member throws IndexOutOfRangeException, which propagates out of
        /// DecodeCommandLineParameters. For example, "abc" gives ViewOnly.
        /// </summary>
        private static DisplayAndPrint ParseDisplayAndPrintParam(string displayAndPrintParam)
        {
            if (string.IsNullOrWhiteSpace(displayAndPrintParam))
                return DisplayAndPrint.ViewOnly;

            if (!int.TryParse(displayAndPrintParam, out int displayAndPrint))
                return DisplayAndPrint.ViewOnly;

            var e = (DisplayAndPrint) displayAndPrint;
            if (Enum.IsDefined(typeof(DisplayAndPrint), e))
                return e;

            throw new IndexOutOfRangeException();
        }

        /// <summary>
        /// Requires '#' followed by exactly six hex digits. "#1A2b3C" matches, while "#FFF" and
        /// "1A2B3C" do not.
        /// </summary>
        private static readonly Regex ColorRegex = new Regex("^#([0-9a-fA-F]{6})$", RegexOptions.IgnoreCase);

        /// <summary>
        /// Each non-blank color must match ColorRegex, and the two colors must be supplied together
        /// or not at all.
        /// </summary>
        private static void ValidateParameters(ICommandLineArgs a)
        {
            if (!string.IsNullOrWhiteSpace(a.TextColor))
                ValidateColor(a.TextColor);
            if (!string.IsNullOrWhiteSpace(a.BackgroundColor))
                ValidateColor(a.BackgroundColor);
            // A whitespace-only color skips the format check but still counts as present for this
            // pairing rule. For example, TextColor "#000000" with no BackgroundColor passes
            // ValidateColor and then throws below.
            if (a.TextColor == null && a.BackgroundColor == null)
                return;
            if (a.TextColor == null || a.BackgroundColor == null)
                throw new CCoreConsoleArgsException("Invalid Command Line Arguments -TextColor|-BackgroundColor");
        }

        /// <summary>
        /// Throws on a mismatch and returns normally otherwise, so callers need no return value.
        /// </summary>
        private static void ValidateColor(string a)
        {
            if (!ColorRegex.IsMatch(a))
                throw new CCoreConsoleArgsException("Invalid Color. HTML color required format is #RRGGBB");
        }
    }
}
