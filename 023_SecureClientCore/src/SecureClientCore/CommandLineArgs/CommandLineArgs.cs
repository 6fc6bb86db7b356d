/*
 * Holds the settings decoded from the command line along with the normalized argument list they
 * came from. CCommandLineArgsFactory fills it property by property while parsing, so most members
 * are plain mutable properties. The parameterless constructor supplies defaults before any option
 * is applied.
 */
namespace SecureClientCore.CommandLineArgs
{
    using System.Collections.Generic;

    public class CommandLineArgs : ICommandLineArgs
    {
        /// <summary>
        /// Most strings default to empty, but TextColor and BackgroundColor stay null, which
        /// ValidateColors uses to tell an absent color from a given one.
        /// </summary>
        public CommandLineArgs()
        {
            Language = string.Empty;
            KeycodeSuffix = string.Empty;
            OriginalArgs = new List<string>();
            KeyCode = string.Empty;
            LocalURL = string.Empty;
            this.DisplayAndPrint = DisplayAndPrint.None;
            // Starts as an empty list so KeyCodes is non-null until a multiplekeycodes option
            // replaces it.
            MultipleKeyCodes = new MultipleKeycodes();
        }

        public CommandLineArgs(string[] args)
        : this()
        {
            // When built by the factory these are the already lower-cased, dash-prefixed
            // arguments.
            OriginalArgs.AddRange(args);
        }

        public List<string> OriginalArgs { get; private set; }

        public bool ExecutedFromUpdater { get; set; }

        public bool ByodEnabled { get; set; }

        public bool LoadInBrowser { get; set; }

        public bool MasterConnection { get; set; }

        public bool IsFromRestart { get; set; }

        public bool LangFixed { get; set; }

        public string Language { get; set; }

        public string KeycodeSuffix { get; set; }

        public string LocalURL { get; set; }

        public string KeyCode { get; set; }

        public bool PreventAutoStart { get; set; }

        public string TextColor { get; set; }

        public string BackgroundColor { get; set; }

        public DisplayAndPrint DisplayAndPrint { get; set; }

        public MultipleKeycodes MultipleKeyCodes { get; set; }

        public BatteryKeycode CurrentKeycodeParams { get; set; }

        public BatteryKeycode FirstKeycodeParams { get; set; }

        public string DesktopName { get; set; }

        public bool LaunchDefaultBrowser { get; set; }

        public bool IsFlashMode { get; set; }

        /// <summary>
        /// True only in browser mode when flash mode is off.
        /// </summary>
        public bool IsHtmlResilence => LoadInBrowser && IsFlashMode == false;

        public bool ForceTimeWarnings { get; set; }

        public string Filepath { get; set; }

        public bool PreloadFilesEnabled { get; set; }

        public string SurpassViewerURL { get; set; }

        public bool MaxPoolTimeForSection { get; set; }

        public bool HideAdminConsole { get; set; }

        public bool RestartOnExit { get; set; }

        public bool OfficeSimulationEnabled { get; set; }

        public string ExternalVideoPlayer { get; set; }
    }
}
