/*
 * Starts the client launcher. It sets the TLS version and the log path, turns the command line
 * into flags on one shared CommandLineArguments object, and stops with a message if any path
 * argument fails validation. Configuration settings can then override the web client flag. The
 * count of running processes then decides whether to wait for other instances, refuse to start, or
 * show the proxy form or the splash form. The proxy form saves its XML next to the executable, and
 * ProxyAuthenticator checks it by sending a test request through the proxy built from that file.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using NDesk.Options;
using SecureClient.Common;
using SecureClient.Common.Localization;
using SecureClient.Common.TlsManagement;
using SecureClientCore.Utility;
using SecureClientInitialRun.Logging;
using SecureClientInitialRun.SurpassViewer;

namespace SecureClientInitialRun
{
    /// <summary>
    /// Holds the flags that the option callbacks in ProcessCommandLineArgs fill in.
    /// ApplyConnectionMode may overwrite UseWebClient afterwards, and DisplayAppropriateScreen
    /// reads IsRestartAfterFinish and SetProxy.
    /// </summary>
    public class CommandLineArguments
    {
        public bool UseWebClient { get; set; }

        public bool UseHtml { get; set; }

        public bool SetProxy { get; set; }

        /// <summary>
        /// A plain field that defaults to true, unlike the properties around it. The updater
        /// option's callback sets it to false whenever that option appears, whatever value comes
        /// with it.
        /// </summary>
        public bool RunUpdater = true;

        public bool IsRestartAfterFinish { get; set; }

        public string Language { get; set; }

        /// <summary>
        /// Holds the arguments after the key code or custom URI rewriting and keycode
        /// capitalisation, but before NormalizeArguments adds its leading dash and '=' form.
        /// </summary>
        public List<string> ArgList { get; set; }
    }

    public class CustomClientParameters
    {
        public string Suffix { get; set; }

        public string Url { get; set; }
    }

    static partial class Program
    {
        /// <summary>
        /// One instance shared by every method here, so the parse results reach the screen and
        /// connection-mode logic without being passed around.
        /// </summary>
        private static readonly CommandLineArguments CommandLineArguments = new CommandLineArguments();
        /// <summary>
        /// Assigned at the start of Main. Every other method logs through it, so they rely on Main
        /// having run first.
        /// </summary>
        private static SecureClient.Common.ILogger Logger;

        [STAThread]
        static void Main(string[] args)
        {
            Logger = LoggingHelper.GetLoggerInstance();
            Logger.LogEvent("Started client updater", "Program", "Main", 50);

            // The TLS version is set before any other work, so the later proxy test request uses
            // it.
            string tlsVersion = ConfigurationManager.AppSettings["TLSVersion"];
            var tls = new TlsManager(LoggingHelper.GetLoggerInstance(), "Program");
            tls.SetTlsVersion(tlsVersion);

            try
            {
                ZALNOLIA.Utilities.Logging.CLog.FilePathToLog = AppDomain.CurrentDomain.BaseDirectory + "Logs\\Logs.txt";

                // Splits the raw command line and drops its first token, the executable path. Only
                // what the user passed is logged and parsed.
                var arguments = Arguments.SplitCommandLine(Environment.CommandLine).Skip(1).ToArray();
                Logger.LogDebugEvent(
                    string.Format(
                        CultureInfo.InvariantCulture,
                        "Command line: {0}",
                        arguments.Length != 0 ? string.Join(" ", arguments) : "NULL"),
                    "Program",
                    "Main",
                    52);

                // Read before argument parsing. The value is only used once the screen is chosen.
                bool isSeparateInstancesAllowed = GetIsSeparateInstancesAllowed();
                ProcessCommandLineArgs(arguments);

                List<string> invalidPaths = new List<string>();
                // Fills invalidPaths with a message for each bad path argument. Any entry shows
                // them all, one per line, and ends the program before any form opens.
                ValidateFilePathParameter(CommandLineArguments.ArgList, ref invalidPaths);

                if (invalidPaths.Count > 0)
                {
                    MessageBox.Show(string.Join(Environment.NewLine, invalidPaths.ToArray()));
                    return;
                }

                // Runs after parsing, so a WebClientMode setting of 1 or 2 overrides whatever
                // -useWebClient gave.
                ApplyConnectionMode();
                DisplayAppropriateScreen(isSeparateInstancesAllowed);
            }
            catch (Exception ex)
            {
                // Any exception from the steps above is shown to the user and logged, and the
                // program then exits.
                MessageBox.Show(ex.Message, Localization.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                Logger.LogException(ex, "Program", "Main", 70);
                return;
            }
        }

        /// <summary>
        /// Shows, runs and hides the splash form built from the parsed arguments. The finally block
        /// disposes the form whether ShowSplash returns or throws, and an error is shown with the
        /// form as owner.
        /// </summary>
        private static void DisplaySplashScreen()
        {
            Logger.LogDebugEvent("Showing splash screen", "DisplaySplashScreen", "Program", 76);
            var ss = new SecureClientSplash(CommandLineArguments);

            try
            {
                ss.Show();
                ss.ShowSplash();
                ss.Hide();
                return;
            }
            catch (Exception ex)
            {
                Logger.LogException(ex, "DisplaySplashScreen", "Program", 83);
                MessageBox.Show(ss, ex.Message, Localization.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            finally
            {
                if (ss != null)
                {
                    ss.Dispose();
                }
            }
        }
        /// <summary>
        /// Shows the proxy form as a topmost modal dialog. Only an OK result with non-empty XML
        /// goes on to be saved and tested.
        /// </summary>
        private static void DisplayProxyScreen()
        {
            var frm = new SecureClientProxy(CommandLineArguments.SetProxy)
            {
                TopMost = true
            };

            try
            {
                frm.ShowDialog();

                if (frm.DialogResult != DialogResult.OK)
                {
                    return;
                }

                if (string.IsNullOrEmpty(frm.ProxyXml))
                {
                    return;
                }

                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.LoadXml(frm.ProxyXml);
                // Saves to the PROXY_FILE setting under the executable's folder, overwriting any
                // earlier file. AuthenticateProxy then reads it back from that path.
                var path = string.Concat(
                    AppDomain.CurrentDomain.BaseDirectory,
                    Properties.Settings.Default.PROXY_FILE);
                xmlDoc.Save(path);

                bool result = ProxyAuthenticator.AuthenticateProxy(
                    Properties.Settings.Default.LOCAL_URL, path);

                // On a failed test only a message is shown; the file saved above stays in place.
                if (!result)
                {
                    MessageBox.Show(
                        frm,
                        Localization.ProxyServer_AuthError,
                        Localization.Error,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex, "DisplayProxyScreen", "Program", 145);
                MessageBox.Show(frm, ex.Message, Localization.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            finally
            {
                if (frm != null)
                {
                    frm.Dispose();
                }
            }
        }

        /// <summary>
        /// When GetKeyCodeFromArguments finds a key code, the whole argument list is replaced by
        /// that code plus "-useWebClient", so any other argument, such as a language, is dropped.
        /// Otherwise HandleCustomURIArgument rewrites the list.
        /// </summary>
        private static void ProcessCommandLineArgs(string[] args)
        {
            string keyCodeWithSuffix = SurpassUrlArgumentHandler.GetKeyCodeFromArguments(args);

            if (!string.IsNullOrEmpty(keyCodeWithSuffix))
            {
                args = new string[2] { keyCodeWithSuffix, "-useWebClient" };
            }
            else
            {
                args = SurpassUrlArgumentHandler.HandleCustomURIArgument(args);
                Logger.LogDebugEvent(
                    string.Format(
                        CultureInfo.InvariantCulture,
                        "Handled provided arguments: {0}",
                        args.Length != 0 ? string.Join(" ", args) : "NULL"),
                    "Program",
                    "ProcessCommandLineArgs",
                    67);
            }

            CapitaliseKeycode(ref args);

            CommandLineArguments.ArgList = new List<string>(args);
            OptionSet options = new OptionSet();

            // Option names come from the localized launch-argument strings, lower-cased so they
            // match the lower-cased names NormalizeArguments produces.
            options.Add(LocalisedStrings.LaunchArg_RunUpdater.ToLower(), (_) => CommandLineArguments.RunUpdater = false);
            // These flags become true only when the callback receives a non-null value.
            options.Add(LocalisedStrings.LaunchArg_RunWebClient.ToLower(), (_) => CommandLineArguments.UseWebClient = _ != null);
            options.Add(LocalisedStrings.LaunchArg_SetProxy.ToLower(), (_) => CommandLineArguments.SetProxy = _ != null);
            options.Add(LocalisedStrings.LaunchArg_IsRestartAfterFinish.ToLower(), (_) => CommandLineArguments.IsRestartAfterFinish = _ != null);
            options.Add(LocalisedStrings.LaunchArg_Language.ToLower(), (_) => CommandLineArguments.Language = _);

            string[] normalizedArguments = NormalizeArguments(args);
            options.Parse(normalizedArguments);

            string language = CommandLineArguments.Language;

            if (!string.IsNullOrEmpty(language))
            {
                Logger.LogDebugEvent(
                    string.Format(
                        CultureInfo.InvariantCulture,
                        "Language argument not specified, using language file: {0}",
                        language),
                    "Program",
                    "ProcessCommandLineArgs",
                    90);
            }

            // Always called, so an absent language option passes a null or empty value to
            // SetCurrentLocalization.
            LocalizationHelper.SetCurrentLocalization(language);
        }

        private static void CapitaliseKeycode(ref string[] args)
        {
            for (var i = 0; i < args.Length;)
            {
                var words = args[i].Split('-');
                if (words[0].ToLower() == "uri" && words.Length > 1)
                {
                    args[i] = string.Format("uri://{0}-{1}", words[0], words[1].ToUpper());
                }
                i += 1;
            }
        }

        /// <summary>
        /// Strips leading dashes, splits on '-' and rebuilds each argument as "-name" or
        /// "-name=value", with the name lower-cased. For example, "--Language-en" becomes
        /// "-language=en" and "-useWebClient" becomes "-usewebclient". Any third dash-separated
        /// part is lost, so "-a-b-c" becomes "-a=b".
        /// </summary>
        private static string[] NormalizeArguments(string[] args)
        {
            var result = new List<string>();
            for (var i = 0; i < args.Length; i++)
            {
                var parts = args[i].TrimStart('-').Split('-');
                string first = parts[0].ToLower();
                string firstPart = first.StartsWith("-")
                    ? first : "-" + first;
                string normalizedArg = parts.Length > 1
                    ? firstPart + "=" + parts[1] : firstPart;
                result.Add(normalizedArg);
            }
            return result.ToArray();
        }

        /// <summary>
        /// True only when the setting parses as an integer above zero. For example, "1" gives true,
        /// while a missing value, "0", "-1" or "yes" all give false.
        /// </summary>
        private static bool GetIsSeparateInstancesAllowed()
        {
            var isAllowed = false;
            if (int.TryParse(
                ConfigurationManager.AppSettings["IsSeparateInstancesAllowed"], out var iAllow))
            {
                isAllowed = iAllow > 0;
            }
            Logger.LogDebugEvent(
                string.Format(
                    CultureInfo.InvariantCulture,
                    "IsSeparateInstancesAllowed = {0} ",
                    isAllowed),
                "IsSessionBlockerEnabled",
                "Program",
                113);
            return isAllowed;
        }

        private static void ApplyConnectionMode()
        {
            var hardSetUrlModeValue = ConfigurationManager.AppSettings["WebClientMode"];
            Logger.LogDebugEvent(
                string.Format(
                    CultureInfo.InvariantCulture,
                    "WebClientMode = {0} ",
                    string.IsNullOrEmpty(hardSetUrlModeValue) ? "NULL" : hardSetUrlModeValue),
                "ApplyConnectionMode",
                "Program",
                127);

            if (string.IsNullOrEmpty(hardSetUrlModeValue))
            {
                return;
            }

            // A value that does not parse leaves iMode at 0 and falls to the default case, which
            // changes nothing.
            int.TryParse(hardSetUrlModeValue, out var iMode);

            switch (iMode)
            {
                case 1:
                    CommandLineArguments.UseWebClient = false;
                    Logger.LogDebugEvent(
                        "WebClientMode was valid, and the HardSet flag will be applied",
                        "ApplyConnectionMode",
                        "Program",
                        142);
                    return;
                case 2:
                    CommandLineArguments.UseWebClient = true;
                    Logger.LogDebugEvent(
                        "UseWebClient will be set to respect the URL",
                        "ApplyConnectionMode",
                        "Program",
                        145);
                    return;
                default:
                    return;
            }
        }

        /// <summary>
        /// Counts running processes with this process's name, including itself, so a count of 1
        /// means no other instance is running.
        /// </summary>
        private static void DisplayAppropriateScreen(bool isSeparateInstancesAllowed)
        {
            Logger.LogDebugEvent(
                "Handling instances by closing already opened ones",
                "DisplayAppropriateScreen",
                "Program",
                152);

            var processCount = Process.GetProcessesByName(
                Process.GetCurrentProcess().ProcessName).Length;
            var kills = 0;

            // After a restart, polls every 300 ms, up to 100 times (about 30 seconds), until only
            // this instance remains. If it runs out of attempts, it shows an error and exits.
            if (CommandLineArguments.IsRestartAfterFinish)
            {
                while (processCount != 1 && kills < 100)
                {
                    Thread.Sleep(300);
                    processCount = Process.GetProcessesByName(
                        Process.GetCurrentProcess().ProcessName).Length;
                    kills++;
                }

                if (kills >= 100)
                {
                    Logger.LogDebugEvent(
                        "Failed to close existing instances",
                        "DisplayAppropriateScreen",
                        "Program",
                        179);
                    MessageBox.Show(
                        Localization.UnableToCloseApplication_Message,
                        Localization.UnableToCloseApplication_Title,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
                    return;
                }
            }

            // The count checked here is the one from the restart wait when that ran, or the first
            // count otherwise. Any other instance blocks startup when separate instances are not
            // allowed.
            if (!isSeparateInstancesAllowed)
            {
                if (processCount != 1)
                {
                    Logger.LogDebugEvent(
                        "Blocking another instance from being opened",
                        "DisplayAppropriateScreen",
                        "Program",
                        200);
                    MessageBox.Show(
                        Localization.MultipleInstancesNotAllowed_Message,
                        Localization.MultipleInstancesNotAllowed_Title,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
                    return;
                }

                if (CommandLineArguments.SetProxy)
                {
                    Logger.LogDebugEvent(
                        "Loading proxy selector screen",
                        "DisplayAppropriateScreen",
                        "Program",
                        219);
                    DisplayProxyScreen();
                    return;
                }

                Logger.LogDebugEvent(
                    "Loading client splash screen",
                    "DisplayAppropriateScreen",
                    "Program",
                    227);
                DisplaySplashScreen();
                return;
            }

            // With separate instances allowed, the same choice between the proxy form and the
            // splash form is made without a process check.
            if (CommandLineArguments.SetProxy)
            {
                Logger.LogDebugEvent(
                    "Loading proxy selector screen",
                    "DisplayAppropriateScreen",
                    "Program",
                    235);
                DisplayProxyScreen();
                return;
            }

            Logger.LogDebugEvent(
                "Loading client splash screen",
                "DisplayAppropriateScreen",
                "Program",
                243);
            DisplaySplashScreen();
        }
    }

    /// <summary>
    /// Tests proxy settings by sending a request through the proxy that is built from a saved XML
    /// file.
    /// </summary>
    static public class ProxyAuthenticator
    {
        /// <summary>
        /// Returns true only if the response arrives and closes without an exception. A timeout, a
        /// file or XML load error, a proxy build error or a failed request is logged and gives
        /// false.
        /// </summary>
        static public bool AuthenticateProxy(
            string testAddress, string proxyXmlPath)
        {
            bool success = false;

            try
            {
                var nullXml = "<ProxyServerAuth><ProxyServerDetails></ProxyServerDetails></ProxyServerAuth>";

                WebRequest webRequest = WebRequest.Create(testAddress);
                // Timeout is in milliseconds, so the request waits up to 30 seconds.
                webRequest.Timeout = 30000;

                var xmlDoc = new XmlDocument();
                xmlDoc.Load(proxyXmlPath);
                // Builds the proxy from the test address, the saved file's XML and the fixed XML
                // with empty details defined above.
                var proxy = new IxviVex
                    .CWebProxyProvider(testAddress, xmlDoc.OuterXml, nullXml).Proxy;

                webRequest.Proxy = proxy;
                // The response is closed at once; only reaching this point without an exception
                // counts as success.
                webRequest.GetResponse().Close();
                success = true;
            }
            catch (Exception e)
            {
                LoggingHelper.GetLoggerInstance().LogException(
                    e,
                    "AuthenticateProxy",
                    "ProxyAuthenticator",
                    276);
                success = false;
            }
            return success;
        }
    }
}
