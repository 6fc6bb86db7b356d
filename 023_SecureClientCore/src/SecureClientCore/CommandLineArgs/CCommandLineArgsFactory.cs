/*
 * Turns raw process arguments into an ICommandLineArgs in two NDesk parsing passes. TransformArgs
 * first normalizes each argument to a lower-case dashed key, and the normalized array is stored on
 * the result. The first OptionSet then reads the general flags, including LoadInBrowser. Only
 * after that is the mode known, so browser-only or native-only options are added to the keycode
 * parser before a second pass over the same array. BYOD rules and color checks run last and may
 * change RestartOnExit or throw CCoreConsoleArgsException.
 */
namespace SecureClientCore.CommandLineArgs
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text.RegularExpressions;
    using NDesk.Options;
    using SecureClientCore.Exceptions;
    using SecureClientCore.Utility;

    public static class CCommandLineArgsFactory
    {
        /// <summary>
        /// Accepts '#' followed by six characters from the range 0-F, or a word made only of
        /// letters such as a color name; case is ignored.
        /// </summary>
        private static readonly Regex ColorRegex =
            new Regex(@"^(#([0-F][0-F]){3}|[a-zA-Z]+)$", RegexOptions.IgnoreCase);

        public static ICommandLineArgs DecodeCommandLineParameters(string[] args)
        {
            ICommandLineArgs commandLineArgs;

            // Keys are lower-cased here, which is why every option prototype below is passed
            // through ToLower before matching.
            var updatedArgs = TransformArgs(args);
            commandLineArgs = new CommandLineArgs(updatedArgs);

            // Parsed only after optionsSet, so that options depending on LoadInBrowser can be
            // added to it first.
            var argumentsParser = new OptionSet
                                      {
                                          { "l|keycode=".ToLower(), x =>
                                              commandLineArgs.KeyCode = KeycodeSanitizeHelper.SanitizeKeycode(x) },
                                          { "k|multiplekeycodes=".ToLower(), a =>
                                                {
                                                    // Each comma-separated entry becomes a
                                                    // BatteryKeycode, e.g. "A_is,B" gives two entries;
                                                    // the first is also kept as FirstKeycodeParams.
                                                    commandLineArgs.MultipleKeyCodes = new MultipleKeycodes(ParseMultipleKeycodes(a));
                                                    commandLineArgs.FirstKeycodeParams = commandLineArgs.MultipleKeyCodes.KeyCodes[0];
                                                }
                                            }
                                      };

            // Flag actions use 'x != null' because NDesk passes null when a switch is given with a
            // trailing '-'. Each pass leaves options it does not know unprocessed, so both sets
            // can parse the same array.
            var optionsSet = new OptionSet
                             {
                                 {
                                     ("e|executedfromupdater|" + CommandLineArgsNames.IsUpdaterLaunchParam).ToLower(),
                                     e => commandLineArgs.ExecutedFromUpdater = e != null
                                 },
                                 { ("t|loadinbrowser|" + CommandLineArgsNames.WebParam).ToLower(), t => commandLineArgs.LoadInBrowser = t != null },
                                 { CommandLineArgsNames.HtmlParam, h => commandLineArgs.LoadInBrowser = false },
                                 { "m|masterconnection".ToLower(), m => commandLineArgs.MasterConnection = m != null },
                                 { "nomasterconnection", m => commandLineArgs.MasterConnection = false },
                                 { "f|fromrestart".ToLower(), f => commandLineArgs.IsFromRestart = f != null },
                                 { "v|langFixed".ToLower(), l => commandLineArgs.LangFixed = l != null },
                                 { "s|language=".ToLower(), s => commandLineArgs.Language = s },
                                 { "forecolor=".ToLower(), r => commandLineArgs.TextColor = r },
                                 { "backcolor=".ToLower(), b => commandLineArgs.BackgroundColor = b },
                                 { "u|url=".ToLower(), u => commandLineArgs.LocalURL = u },
                                 { "z|byodenabled".ToLower(), z => commandLineArgs.ByodEnabled = z != null },
                                 { ("d|forcedesktop|" + CommandLineArgsNames.DesktopNameParam).ToLower(), d => commandLineArgs.DesktopName = d },
                                 { "o|launchdefaultbrowser".ToLower(), o => commandLineArgs.LaunchDefaultBrowser = o != null },
                                 { "w|forcetimewarnings".ToLower(), w => commandLineArgs.ForceTimeWarnings = w != null },
                                 { "r|filepath=".ToLower(), r => commandLineArgs.Filepath = r },
                                 { "p|preloadfiles".ToLower(), p => commandLineArgs.PreloadFilesEnabled = p != null },
                                 { "n|surpassviewerurl=".ToLower(), n => commandLineArgs.SurpassViewerURL = n },
                                 { "a|maxpooltimeforsection".ToLower(), a => commandLineArgs.MaxPoolTimeForSection = a != null },
                                 { "h|hideadminconsole".ToLower(), h => commandLineArgs.HideAdminConsole = h != null },
                                 { "j|officesimulationenabled".ToLower(), j => commandLineArgs.OfficeSimulationEnabled = j != null },
                                 { "x|restartonexit".ToLower(), x => commandLineArgs.RestartOnExit = x != null },
                                 { "q|externalvideoplayer=".ToLower(), q => commandLineArgs.ExternalVideoPlayer = q }
                             };

            // Must come before the mode check below, because LoadInBrowser is only set by this
            // pass.
            optionsSet.Parse(updatedArgs);

            if (commandLineArgs.LoadInBrowser)
            {
                // Parameters for the Browser
                argumentsParser.Add("b|flashmode".ToLower(), b => commandLineArgs.IsFlashMode = b != null);
                argumentsParser.Add("c|keycodesuffix=".ToLower(), c => commandLineArgs.KeycodeSuffix = c);
            }
            else
            {
                // Parameters for the Native
                argumentsParser.Add("x|restartonexit".ToLower(), x => commandLineArgs.RestartOnExit = x != null);
                // A blank or non-numeric value gives DisplayAndPrint.None, while an integer that
                // is not a defined member throws.
                argumentsParser.Add("y|displayandprint=".ToLower(), y => commandLineArgs.DisplayAndPrint = ParseDisplayAndPrint(y));
            }

            // Second pass applies the keycode options and whichever mode-specific options were
            // added above.
            argumentsParser.Parse(updatedArgs);

            // Runs after both passes so that RestartOnExit, set by either pass, is cleared
            // whenever BYOD is off.
            ApplyByodRules(commandLineArgs);
            ValidateColors(commandLineArgs);

            return commandLineArgs;
        }

        private static void ApplyByodRules(ICommandLineArgs commandLineArgs)
        {
            if (!commandLineArgs.ByodEnabled)
            {
                commandLineArgs.RestartOnExit = false;
            }
        }

        // Lower-cases the key of each key=value argument and prefixes it with a dash when missing.
        private static string[] TransformArgs(string[] arguments)
        {
            List<string> updatedArgsOutput = new List<string>();
            string[] originalArgs = arguments;

            for (var i = 0; i < originalArgs.Length; i++)
            {
                var args = originalArgs[i].Split(new[] { '=' }, 2);
                var loweredKey = args[0].ToLower();
                // An argument already starting with '-' is left as is, so "--key" keeps both
                // dashes.
                var intermediaryString =
                    loweredKey.StartsWith("-") ? loweredKey : "-" + loweredKey;
                var updatedArg = args.Length > 1 ? intermediaryString + '=' + args[1] : intermediaryString;
                updatedArgsOutput.Add(updatedArg);
            }

            return updatedArgsOutput.ToArray();
        }

        private static List<BatteryKeycode> ParseMultipleKeycodes(string keycodes)
        {
            // A null string yields a null list rather than an empty one.
            return keycodes == null ? null : keycodes.Split(',').Select(x => new BatteryKeycode(x)).ToList();
        }

        /// <summary>
        /// For example "2" returns member 2 if DisplayAndPrint defines it; otherwise
        /// IndexOutOfRangeException is thrown.
        /// </summary>
        private static DisplayAndPrint ParseDisplayAndPrint(string displayAndPrintValue)
        {
            if (!string.IsNullOrWhiteSpace(displayAndPrintValue))
            {
                if (int.TryParse(displayAndPrintValue, out var value))
                {
                    DisplayAndPrint displayAndPrint = (DisplayAndPrint)value;

                    if (Enum.IsDefined(typeof(DisplayAndPrint), displayAndPrint))
                    {
                        return displayAndPrint;
                    }

                    throw new IndexOutOfRangeException();
                }
            }

            return DisplayAndPrint.None;
        }

        /// <summary>
        /// Each non-blank color must match ColorRegex, and the two colors must be given together.
        /// </summary>
        private static void ValidateColors(ICommandLineArgs commandLineArgs)
        {
            if (string.IsNullOrWhiteSpace(commandLineArgs.TextColor) == false)
            {
                ValidateColor(commandLineArgs.TextColor);
            }

            if (string.IsNullOrWhiteSpace(commandLineArgs.BackgroundColor) == false)
            {
                ValidateColor(commandLineArgs.BackgroundColor);
            }

            // Only null counts as missing here, so a blank value still counts as given; both
            // missing is allowed, exactly one missing throws.
            if ((commandLineArgs.TextColor == null) && (commandLineArgs.BackgroundColor == null))
            {
                return;
            }

            if ((commandLineArgs.TextColor == null) || (commandLineArgs.BackgroundColor == null))
            {
                throw new CCoreConsoleArgsException("Could not parse background or text color.");
            }
        }

        private static void ValidateColor(string color)
        {
            if (ColorRegex.IsMatch(color) == false)
            {
                throw new CCoreConsoleArgsException("Color must be: #000000 to #FFFFFF or a valid Windows color.");
            }
        }
    }
}
