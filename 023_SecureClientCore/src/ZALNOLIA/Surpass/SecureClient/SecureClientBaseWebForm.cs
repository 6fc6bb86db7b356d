/*
 * Abstract Windows Forms base for a locked-down browser window. It builds the start URL from the
 * command-line arguments, turns the lockdown on and off, and either exits or relaunches the loader
 * process. FormLoadHandler drives startup: if SetUpUrls has flagged a unified-mode error it shows
 * the local error page; otherwise it clears the clipboard, subscribes to the lockdown's
 * CtrlAltBLPressed event, navigates through RefreshBrowser and then starts the lockdown.
 * Subclasses supply both base paths and the actual navigation in RefreshBrowserUrl. Exits go
 * through ExitApplicationAndRestart and Restart, which can load the next queued keycode instead of
 * quitting, and IsLockedDown is the state shared by the lockdown, close and error paths.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using TelreVik;
using TelreVik.Models;
using SecureClient.Common.Localization;
using SecureClientCore;
using SecureClientCore.CommandLineArgs;
using SecureClientCore.Data.Services.MultipleKeycodes;
using SecureClientCore.ExternalTools;
using SecureClientCore.Logging;
using SecureClientCore.Utility;
using SecureClientCore.Web;


namespace ZALNOLIA.Surpass.SecureClient
{
    public abstract class SecureClientBaseWebForm : SecureClientBaseForm
    {
        /// <summary>
        /// Static, so it is shared by every form instance; SetUpUrls reads UNIFIED_CLIENT_MODE from
        /// it and writes the resolved SERVER_ROOT back through it.
        /// </summary>
        public static IConstantsFactory ConstantsFactory = new CConstantsFactory();
        /// <summary>
        /// Must be assigned before FormLoadHandler, RefreshBrowser or any exit path runs, because
        /// all of them read it without a null check.
        /// </summary>
        public ICommandLineArgs CommandLineArgs;
        /// <summary>
        /// Set only when the keycode suffix lookup in SetUpUrls throws CCoreException, and read by
        /// FormLoadHandler, which then shows the error page instead of loading.
        /// </summary>
        protected bool UnifiedModeError = false;
        protected Utility.IHtmlTemplateGenerator HtmlTemplateGenerator;
        protected ISecureClientFormDependencies Dependencies;
        /// <summary>
        /// When true, Restart first tries to move on to the next queued keycode and never launches
        /// a new loader process.
        /// </summary>
        protected bool PreventRestartingAfterClose = false;
        /// <summary>
        /// Holds the text between the first and second '=' of the query built in resilience mode.
        /// </summary>
        protected string QueryStringForHTMLResilienceCall;
        protected IMultipleKeycodeService MultipleKeycodeService;

        private readonly ILockDownClass _lockDown;
        /// <summary>
        /// Local error page under the application's base directory, opened by BrowserError.
        /// </summary>
        private readonly string _errorPath = String.Format(@"{0}ClientSideTest\Error\index.html", AppDomain.CurrentDomain.BaseDirectory);

        private readonly int _updatesRemainingCount;

        /// <summary>
        /// When true, the relaunch arguments built by GetInitialRunRestartProceesInfo leave out
        /// both the keycode and the keycode suffix.
        /// </summary>
        private bool _restartUsingFlashDriver = false;

        protected SecureClientBaseWebForm(bool byodEnabled, ILockDownClass lockDown, IRawInput rawInput) : base(byodEnabled)
        {
            _lockDown = lockDown;
            RawInput = rawInput;
        }

        public int UpdatesRemainingCount => _updatesRemainingCount;

        public bool RestartUsingFlashDriver
        {
            set => _restartUsingFlashDriver = value;
            get => _restartUsingFlashDriver;
        }

        /// <summary>
        /// Only StartLockDown and StopLockDown change this flag. While it is true,
        /// ClosingUnlockedHandler cancels any close.
        /// </summary>
        protected bool IsLockedDown { get; private set; } = false;

        protected IRawInput RawInput { get; private set; }

        protected abstract string GetBasePath();

        protected abstract string GetLocalHTMLDeliveryPath();

        protected abstract void RefreshBrowserUrl(ToolAddress uri);

        /// <summary>
        /// The || short-circuits, so the confirmation dialog is shown only when the form is not
        /// locked down. The close goes ahead only on Yes, and then a clipboard failure is just
        /// logged before the BeforeExitApplication hook runs.
        /// </summary>
        public void ClosingUnlockedHandler(object sender, CancelEventArgs e)
        {
            SecureClientCloseConfirmForm confirmForm = new SecureClientCloseConfirmForm(CommandLineArgs.ByodEnabled);
            e.Cancel = IsLockedDown || (confirmForm.ShowDialog() != DialogResult.Yes);
            if (!e.Cancel)
            {
                try
                {
                    Clipboard.ClearClipboard();
                }
                catch (Exception ex)
                {
                    Logger.GetInstance().LogWarning(@"Failed to clear clipboard on close. Exception: " + ex, @"ZALNOLIA.Surpass.SecureClient.Utility.ZALNOLIASecureBrowserUtil", @"RunOnClose");
                }

                BeforeExitApplication();
            }
        }

        /// <summary>
        /// The close is allowed only when the user answers Yes in the warning dialog; every other
        /// result cancels it.
        /// </summary>
        public void ClosingUnlockedWarningHandler(object sender, CancelEventArgs e)
        {
            SecureClientCloseWarningForm warningForm = new SecureClientCloseWarningForm();
            e.Cancel = (warningForm.ShowDialog() != DialogResult.Yes);
        }

        /// <summary>
        /// Clears the clipboard, releases the lockdown and navigates to the local error page, so
        /// the machine is no longer locked while the error shows.
        /// </summary>
        protected void BrowserError()
        {
            try
            {
                Clipboard.ClearClipboard();
            }
            catch (Exception ex)
            {
                Logger.GetInstance().LogWarning(@"Failed to clear clipboard on error. Exception: " + ex, @"ZALNOLIA.Surpass.SecureClient.Utility.ZALNOLIASecureBrowserUtil", @"RunOnCloseDueToError");
            }

            StopLockDown();
            RefreshBrowserUrl(new ToolAddress(this._errorPath, String.Empty));
        }

        /// <summary>
        /// Builds the start URL with one "&amp;name=value" pair for each argument that is set. The
        /// first pair follows '?' directly, for example "base?&amp;language=en&amp;keycode=K1".
        /// </summary>
        protected void RefreshBrowser()
        {
            StringBuilder queryString = new StringBuilder();

            try
            {
                // In resilience mode the page is the loader.html under the local delivery path;
                // otherwise it is the base path.
                queryString.Append((CommandLineArgs.IsHtmlResilence ? GetLocalHTMLDeliveryPath() + @"html/test/loader.html" : GetBasePath()) + @"?");
                if (!String.IsNullOrEmpty(CommandLineArgs.Language))
                    queryString.Append(@"&language=").Append(CommandLineArgs.Language);
                if (CommandLineArgs.LangFixed)
                    queryString.Append(@"&regional=false");
                if (!String.IsNullOrEmpty(CommandLineArgs.KeyCode))
                    queryString.Append(@"&keycode=").Append(CommandLineArgs.KeyCode);
                // autoStart=false is only sent together with a keycode.
                if (!String.IsNullOrEmpty(CommandLineArgs.KeyCode) && CommandLineArgs.PreventAutoStart)
                    queryString.Append(@"&autoStart=false");
                // Both colours must be present before either is added. '#' is encoded as %23 so
                // the browser does not read it as the start of a fragment.
                if (CommandLineArgs.BackgroundColor != null && CommandLineArgs.TextColor != null)
                {
                    queryString.Append(@"&BackgroundColour=").Append(CommandLineArgs.BackgroundColor.Replace(@"#", @"%23"));
                    queryString.Append(@"&TextColour=").Append(CommandLineArgs.TextColor.Replace(@"#", @"%23"));
                }
                if (CommandLineArgs.MaxPoolTimeForSection)
                    queryString.Append(@"&MaxPoolTimeForSection=true");
                if (CommandLineArgs.IsHtmlResilence)
                {
                    // Appends the literal token "#SessionUID" unchanged.
                    queryString.Append(@"&SessionUID=#SessionUID");
                    if (CommandLineArgs.HideAdminConsole)
                    {
                        queryString.Append(@"&ShowAdminButton=False");
                    }

                    // For "loader.html?&language=en&keycode=K1…" the split yields "en&keycode",
                    // the piece between the first two '=' signs.
                    QueryStringForHTMLResilienceCall = queryString.ToString().Split('=')[1];

                    // With no current keycode parameters, the first '=' and the saved text after
                    // it (its length plus one characters) are cut out of the query.
                    if (CommandLineArgs.CurrentKeycodeParams == null)
                    {
                        queryString.Remove(queryString.ToString().IndexOf('='),
                            QueryStringForHTMLResilienceCall.Length + 1);
                    }
                }
                else
                {
                    // Outside resilience mode the assessment service is pinged before navigating,
                    // so a connection failure lands in the catch below.
                    CAssessmentServiceWeb.GetInstance().Ping();
                }

                RefreshBrowserUrl(new ToolAddress(queryString.ToString(), String.Empty));
            }
            catch (Exception ex)
            {
                Logger.GetInstance().LogException(ex, @"ZALNOLIA.Surpass.SecureClient.Utility.ZALNOLIASecureBrowserUtil", @"Browser Refresh");
                // Only messages that mention "proxy", in any letter case, show a warning box and
                // the error page. Any other failure still navigates to whatever query had been
                // built before the exception.
                if (ex.Message.ToLower().Contains(@"proxy"))
                {
                    object[] formatArgs = new object[9];
                    formatArgs[0] = ex.Message;
                    formatArgs[1] = Environment.NewLine;
                    formatArgs[4] = global::SecureClient.Common.Localization.Localization.ConnectionFailedToPath;
                    formatArgs[6] = GetBasePath();
                    // String.Format renders the unset (null) slots of formatArgs as empty text.
                    MessageBox.Show(String.Format(
                        @"{0}{1}{1}{2}:{1}{3}{1}{1}{4}:{1}{5}"
                        , formatArgs
                        ), global::SecureClient.Common.Localization.Localization.CommunicationError, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    BrowserError();
                }
                else
                {
                    RefreshBrowserUrl(new ToolAddress(queryString.ToString(), String.Empty));
                }
            }
        }

        /// <summary>
        /// Builds the start info for relaunching the loader, with "--wrapper " in resilience mode
        /// and "--basic" otherwise. Each option adds its own leading space, and quoted values pass
        /// through EscapeArgument. UseShellExecute must be false for RedirectStandardOutput to be
        /// allowed.
        /// </summary>
        protected ProcessStartInfo GetInitialRunRestartProceesInfo(string keycode = null, bool preventAutoStart = false)
        {
            ProcessStartInfo startInfo = new ProcessStartInfo
            {
                FileName = @"ZALNOLIASecureLoader.exe"
            };
            startInfo.Arguments = CommandLineArgs.IsHtmlResilence ? @"--wrapper " : @"--basic";
            startInfo.UseShellExecute = false;
            startInfo.CreateNoWindow = true;
            startInfo.RedirectStandardOutput = true;

            if (!String.IsNullOrWhiteSpace(CommandLineArgs.LocalURL))
                startInfo.Arguments += @" --localURL=""" + EscapeArgument(CommandLineArgs.LocalURL) + @"""";
            if (!String.IsNullOrEmpty(CommandLineArgs.Language))
                startInfo.Arguments += @" --language=""" + EscapeArgument(CommandLineArgs.Language) + @"""";
            if (CommandLineArgs.LangFixed)
                startInfo.Arguments += @" --noLang";
            if (!String.IsNullOrEmpty(CommandLineArgs.KeycodeSuffix))
                if (!RestartUsingFlashDriver)
                    startInfo.Arguments += @" --keycodeSuffix=""" + EscapeArgument(CommandLineArgs.KeycodeSuffix) + @"""";
            if (keycode != null)
                if (!RestartUsingFlashDriver)
                    startInfo.Arguments += @" --keycode=""" + EscapeArgument(keycode) + @"""";
            // --preventAutoStart is only passed when a keycode is given as well.
            if (keycode != null && preventAutoStart)
                startInfo.Arguments += @" --preventAutoStart";
            if (CommandLineArgs.TextColor != null)
                startInfo.Arguments += @" --textColor=""" + EscapeArgument(CommandLineArgs.TextColor) + @"""";
            if (CommandLineArgs.BackgroundColor != null)
                startInfo.Arguments += @" --backgroundColor=""" + EscapeArgument(CommandLineArgs.BackgroundColor) + @"""";
            if (!String.IsNullOrEmpty(CommandLineArgs.Filepath))
                startInfo.Arguments += @" --filepath=""" + EscapeArgument(CommandLineArgs.Filepath) + @"""";
            if (CommandLineArgs.PreloadFilesEnabled)
                startInfo.Arguments += @" --preloadFilesEnabled";
            if (CommandLineArgs.ForceTimeWarnings)
                startInfo.Arguments += @" --forceTimeWarnings";
            // This branch runs only when the flag is true, so the value written is always "True".
            if (CommandLineArgs.MaxPoolTimeForSection)
                startInfo.Arguments += @" --maxPoolTimeForSection=""" + CommandLineArgs.MaxPoolTimeForSection.ToString() + @"""";
            if (CommandLineArgs.MasterConnection)
                startInfo.Arguments += @" --masterConnection";
            if (CommandLineArgs.RestartOnExit)
                startInfo.Arguments += @" --restartOnExit";
            return startInfo;
        }

        /// <summary>
        /// Escapes a value for use inside double quotes under the usual Windows command-line
        /// parsing. A run of backslashes is literal unless a quote follows it: before a quote the
        /// run is doubled and one more backslash escapes the quote, so a\"b becomes a\\\"b.
        /// Trailing backslashes are doubled because the caller adds a closing quote, so C:\dir\
        /// becomes C:\dir\\. Null or empty input is returned unchanged.
        /// </summary>
        private static string EscapeArgument(string value)
        {
            if (String.IsNullOrEmpty(value))
                return value;

            StringBuilder escaped = new StringBuilder();
            int backslashes = 0;
            foreach (char character in value)
            {
                if (character == '\\')
                {
                    backslashes++;
                    continue;
                }

                escaped.Append('\\', character == '"' ? backslashes * 2 + 1 : backslashes);
                backslashes = 0;
                escaped.Append(character);
            }

            escaped.Append('\\', backslashes * 2);
            return escaped.ToString();
        }

        /// <summary>
        /// Acts only in unified mode with a non-blank keycode suffix; with suffix S, "800/91/S" is
        /// looked up and the result replaces SERVER_ROOT. Only CCoreException is caught, and it
        /// sets UnifiedModeError, so this must run before FormLoadHandler for that flag to take
        /// effect. Other exceptions propagate to the caller.
        /// </summary>
        protected void SetUpUrls()
        {
            Logger.GetInstance().LogEvent(@"Setting up our URLs...", @"ZALNOLIASecureBrowserForm", @"SetupFormURLS");

            bool unified = ConstantsFactory.GetConstants().UNIFIED_CLIENT_MODE;
            Logger.GetInstance().LogEvent(string.Format(CultureInfo.InvariantCulture, @"Unified setting was {0}", unified), @"ZALNOLIASecureBrowserForm", @"SetupFormURLS");

            if (unified && !string.IsNullOrWhiteSpace(CommandLineArgs.KeycodeSuffix))
            {
                Logger.GetInstance().LogEvent(string.Format(CultureInfo.InvariantCulture, @"Keycode suffix supplied was {0}", CommandLineArgs.KeycodeSuffix), @"ZALNOLIASecureBrowserForm", @"SetupFormURLS");
                string keycodeLookupUri = @"800/91/" + CommandLineArgs.KeycodeSuffix;
                try
                {
                    // A blank LocalURL is passed to the lookup as an empty string.
                    string subdomain = new CKeycodeCmsLookup(string.IsNullOrWhiteSpace(CommandLineArgs.LocalURL) ? string.Empty : CommandLineArgs.LocalURL).GetSecureAssessUrl(keycodeLookupUri);

                    ConstantsFactory.GetConstants().SERVER_ROOT = subdomain;
                    Logger.GetInstance().LogEvent(string.Format(CultureInfo.InvariantCulture, @"Keycode suffix resolved to {0}", subdomain), @"ZALNOLIASecureBrowserForm", @"SetupFormURLS");
                }
                catch (CCoreException ex)
                {
                    Logger.GetInstance().LogException(ex, @"ZALNOLIASecureBrowserForm", @"SetupFormURLS");
                    UnifiedModeError = true;
                }
            }
        }

        /// <summary>
        /// The shortcuts are copied into a new list before being handed over. Passing null keeps
        /// whatever list the lockdown already has.
        /// </summary>
        protected void StartLockDown(System.Collections.Generic.IEnumerable<ShortCut> shortcuts)
        {

            if (shortcuts != null)
                _lockDown.setShortCutsList(new System.Collections.Generic.List<ShortCut>(shortcuts));

            // A second call does not start the lockdown again; it only logs, and the flag ends up
            // true either way.
            if (!IsLockedDown)
            {
                _lockDown.startLockDown();
            }
            else
            {
                Logger.GetInstance().LogEvent(@"SecureBrowser is already in lockdown.", @"ZALNOLIASecureBrowserForm", @"StartLockDown");
            }

            IsLockedDown = true;
        }

        /// <summary>
        /// Mirrors StartLockDown: it releases only when locked, otherwise it just logs, and it
        /// always leaves the flag false.
        /// </summary>
        protected void StopLockDown()
        {
            if (IsLockedDown)
            {
                _lockDown.stopLockDown();
            }
            else
            {
                Logger.GetInstance().LogEvent(@"Attempt made to release SecureBrowser from lockdown when it is not in lockdown.", @"ZALNOLIASecureBrowserForm", @"StopLockDown");
            }

            IsLockedDown = false;
        }

        /// <summary>
        /// Navigation happens before the lockdown starts. The web mode is recorded only when every
        /// step succeeds, and any exception goes to BrowserError, which also releases the lockdown.
        /// </summary>
        protected void FormLoadHandler()
        {
            if (UnifiedModeError)
            {
                BrowserError();
                return;
            }

            try
            {
                Clipboard.ClearClipboard();
                _lockDown.CtrlAltBLPressed += ExitApplicationWithoutRestarting;

                RefreshBrowser();

                StartLockDown(null);

                SecureClientCore.Utility.CClientInformation.m_WebMode = @"Secure";
            }
            catch (Exception ex)
            {
                Logger.GetInstance().LogWarning(@"Event OnShown failed. Exception: " + ex, @"ZALNOLIA.Surpass.SecureClient.Utility.ZALNOLIASecureBrowserUtil", @"RunOnShown");
                BrowserError();
            }
        }

        // Exit the application and restart
        protected void ExitApplicationAndRestart(bool preventConfirmation = false, string keycode = null, bool preventAutoStart = false)
        {
            // Check if an invoke is required otherwise an exception occurs
            if (InvokeRequired)
            {
                // Run the restart on the UI thread, some controls can cause exceptions
                Invoke(new MethodInvoker(() => ExitApplicationAndRestart(preventConfirmation, keycode, preventAutoStart)));
            }
            else
            {
                if (!String.IsNullOrEmpty(CommandLineArgs.Language))
                {
                    // Ensure we preserve language so that prompts are correct for refresh/reset
                    LocalizationHelper.SetCurrentLocalization(CommandLineArgs.Language);
                }


                // If the user answers No, nothing happens and the application keeps running.
                if (preventConfirmation == false)
                {
                    if (MessageBox.Show(this, global::SecureClient.Common.Localization.Localization.ExitConfirmationMessage, global::SecureClient.Common.Localization.Localization.ExitConfirmationTitle, MessageBoxButtons.YesNo) ==
                        DialogResult.Yes)
                    {
                        Restart(keycode, preventAutoStart);
                    }
                }
                else
                {
                    Restart(keycode, preventAutoStart);
                }
            }
        }

        /// <summary>
        /// With PreventRestartingAfterClose set and keycodes still queued, this loads the next
        /// keycode in the same process and returns without exiting. An empty queue deletes the
        /// stored current keycode and falls through to a normal exit. The flag stays set, so later
        /// exits keep working through the queue.
        /// </summary>
        private void Restart(string keycode = null, bool preventAutoStart = false)
        {
            if (PreventRestartingAfterClose)
            {
                if (CommandLineArgs.MultipleKeyCodes.KeyCodes.Count <= 0)
                {
                    MultipleKeycodeService.DeleteBatteryTestSessionCurrentKeycode();
                }
                else
                {
                    CommandLineArgs.KeyCode = CommandLineArgs.MultipleKeyCodes.KeyCodes.First().Keycode;
                    // Setting CurrentKeycodeParams here means RefreshBrowser keeps the query
                    // segment it would otherwise cut out.
                    CommandLineArgs.CurrentKeycodeParams = CommandLineArgs.MultipleKeyCodes.KeyCodes.First();
                    CommandLineArgs.MultipleKeyCodes.KeyCodes.RemoveAt(0);
                    MultipleKeycodeService.UpdateOrInsertBatteryTestSessionCurrentKeycode(CommandLineArgs.KeyCode);
                    RefreshBrowser();
                    return;
                }
            }

            try
            {
                Clipboard.ClearClipboard();
            }
            catch
            {
                // ignored
            }

            // The hook runs while the lockdown is still active; the lockdown is released only
            // after it.
            BeforeExitApplication();
            StopLockDown();

            // The new loader is started before this process ends, and only when restarting is
            // allowed and RestartOnExit was given.
            if (!PreventRestartingAfterClose && CommandLineArgs.RestartOnExit)
            {
                // Restart
                Process process = new Process
                {
                    StartInfo = GetInitialRunRestartProceesInfo(keycode, preventAutoStart)
                };
                process.Start();
            }

            Program.DeleteAllItems();
            Program.ShutdownCef();
            // Killing the current process ends it at once, so all cleanup has to happen in the
            // calls above.
            Process.GetCurrentProcess().Kill();
        }

        /// <summary>
        /// Marks the exit as final and goes through the usual confirmation prompt.
        /// </summary>
        protected void ExitApplicationWithoutRestarting()
        {
            PreventRestartingAfterClose = true;
            ExitApplicationAndRestart();
        }

        /// <summary>
        /// Same as ExitApplicationWithoutRestarting but skips the confirmation prompt.
        /// </summary>
        protected void ExitApplicationWithoutRestartingAndConfirmation()
        {
            PreventRestartingAfterClose = true;
            ExitApplicationAndRestart(true);
        }

        /// <summary>
        /// Called from ClosingUnlockedHandler and from Restart; subclasses override it for their
        /// own teardown.
        /// </summary>
        protected virtual void BeforeExitApplication()
        {
            // Do nothing
        }

        /// <summary>
        /// Unlike StopLockDown, this calls the lockdown directly and leaves IsLockedDown unchanged.
        /// </summary>
        protected void TurnOffLockDown()
        {
            _lockDown.stopLockDown();
        }

        /// <summary>
        /// Calls to this method are only compiled into DEBUG builds. Like TurnOffLockDown, it does
        /// not update IsLockedDown.
        /// </summary>
        [Conditional("DEBUG")]
        private void OnFormClosingDebug()
        {
            _lockDown.stopLockDown();
        }
    }
}
