/*
 * Contract for the parsed command line: each accepted setting is a property, mostly read-write, so
 * values can be changed after parsing as well as read. DisplayAndPrint, MultipleKeycodes and
 * BatteryKeycode hold the richer arguments as typed values.
 */
using System.Collections.Generic;

namespace SecureClientCore.CommandLineArgs
{
    public interface ICommandLineArgs
    {
        bool ExecutedFromUpdater { get; set; }

        bool LoadInBrowser { get; set; }

        bool MasterConnection { get; set; }

        bool IsFromRestart { get; set; }

        bool LangFixed { get; set; }

        string Language { get; set; }

        string KeycodeSuffix { get; set; }

        bool ByodEnabled { get; set; }

        string LocalURL { get; set; }

        string KeyCode { get; set; }

        bool PreventAutoStart { get; set; }

        string TextColor { get; set; }

        string BackgroundColor { get; set; }

        DisplayAndPrint DisplayAndPrint { get; set; }

        MultipleKeycodes MultipleKeyCodes { get; set; }

        /// <summary>
        /// CurrentKeycodeParams and FirstKeycodeParams share one type, so the first and current
        /// battery keycodes are held apart.
        /// </summary>
        BatteryKeycode CurrentKeycodeParams { get; set; }

        BatteryKeycode FirstKeycodeParams { get; set; }

        /// <summary>
        /// Getter only, so the list can't be replaced, though a List is still open to Add and
        /// Remove by any holder.
        /// </summary>
        List<string> OriginalArgs { get; }

        string DesktopName { get; set; }

        bool LaunchDefaultBrowser { get; set; }

        bool IsFlashMode { get; set; }

        bool IsHtmlResilence { get; }

        bool ForceTimeWarnings { get; set; }

        string Filepath { get; set; }

        bool PreloadFilesEnabled { get; set; }

        string SurpassViewerURL { get; set; }

        bool MaxPoolTimeForSection { get; set; }

        bool HideAdminConsole { get; set; }

        bool OfficeSimulationEnabled { get; set; }

        bool RestartOnExit { get; set; }

        string ExternalVideoPlayer { get; set; }
    }
}
