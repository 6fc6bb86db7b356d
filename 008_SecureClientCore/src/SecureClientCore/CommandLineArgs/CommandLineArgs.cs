/*
 * Holds the settings taken from the command line and the ordered list of battery keycodes to run.
 * CommandLineArgs starts every string property it sets as empty, the keycode list as empty and the
 * display mode as ViewOnly. The string[] constructor only keeps a copy of the raw arguments and
 * does not parse them. MultipleKeycodes.Restore lets a run resume at a keycode that has already
 * been entered by dropping the keycodes before it.
 */
using System.Collections.Generic;
using SecureClientCore.Model.Html;

namespace SecureClientCore.CommandLineArgs
{
    public class MultipleKeycodes
    {
        public MultipleKeycodes(List<BatteryKeycode> keyCodes)
        {
            KeyCodes = keyCodes;
        }

        public MultipleKeycodes() : this(new List<BatteryKeycode>())
        {
        }

        public List<BatteryKeycode> KeyCodes { get; set; }

        public void Restore(string storedKeyCode)
        {
            /* This functionality will take the keycode that users have just typed in, and will look to see
             * if this keycode exists in our keycode list.  If so, we will trim out all keycodes upto but not including
             * this one, and set the first one to not suppress candidate details, so that people don't have the
             * dreaded double CD page.
             */

            if (KeyCodes == null)
                return;

            // The match is made on the sanitized Keycode, so storedKeyCode must be in that same
            // form. If a keycode appears twice, the first occurrence wins.
            var istoredKeyCode = KeyCodes.FindIndex(a => a.Keycode == storedKeyCode);

            if (istoredKeyCode >= 0)
            {
                // For the list [A,B,C] with stored B, the index is 1 and [B,C] is left. A match at
                // index 0 removes nothing, and an unknown keycode (index -1) leaves the list
                // untouched.
                KeyCodes.RemoveRange(0, istoredKeyCode);
                if (KeyCodes.Count > 0)
                    KeyCodes[0].SuppressCandidateDetails = false;
            }
        }
    }

    public class CommandLineArgs : ICommandLineArgs
    {
        /// <summary>
        /// TextColor, BackgroundColor, DesktopName, Filepath, SurpassViewerURL, ExternalVideoPlayer
        /// and both BatteryKeycode properties are left null, and every bool is left false.
        /// </summary>
        public CommandLineArgs()
        {
            Language = string.Empty;
            KeyCode = string.Empty;
            KeycodeSuffix = string.Empty;
            LocalURL = string.Empty;
            OriginalArgs = new List<string>();
            MultipleKeyCodes = new MultipleKeycodes();
            DisplayAndPrint = DisplayAndPrint.ViewOnly;
        }

        /// <summary>
        /// The constructor chains to the parameterless one first so that OriginalArgs exists before
        /// the copy. A null args array makes AddRange throw.
        /// </summary>
        public CommandLineArgs(string[] args) : this()
        {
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

        public bool IsHtmlResilence
        {
            // This is true only when both LoadInBrowser and IsFlashMode are false; setting either
            // one makes it false.
            get { return !LoadInBrowser && !IsFlashMode; }
        }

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
