namespace ZALNOLIA.Surpass.SecureClient
{
    using ZALNOLIA.Surpass.SecureClient.Enums;
    using ZALNOLIA.Surpass.SecureClient.IoC;
    using ZALNOLIA.Surpass.SecureClient.SurpassViewer;
    using ZALNOLIA.Surpass.SecureClient.Utility;
    using ZALNOLIA.Surpass.SecureClient.VirtualMachineDetection;
    using CefSharp;
    using CefSharp.WinForms;
    using global::SecureClient.Common;
    using global::SecureClient.Common.Localization;
    using global::SecureClient.Common.TlsManagement;
    using global::Surpass.Common.Errors;
    using global::Surpass.Common.Windows.UnmanagedDlls;
    using Microsoft.Win32;
    using Newtonsoft.Json;
    using SecureClientCore;
    using SecureClientCore.CommandLineArgs;
    using SecureClientCore.Data.Services.MultipleKeycodes;
    using SecureClientCore.Exceptions;
    using SecureClientCore.NativeBindings;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Globalization;
    using System.IO;
    using System.Runtime.CompilerServices;
    using System.Windows.Forms;
    using System.Xml;

    /// <summary>
    /// Exposes the Program class.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Message Hub Instance.
        /// </summary>
        public static readonly Easy.MessageHub.IMessageHub MessageHub;

        /// <summary>
        /// Exit Application On Diagnostic.
        /// </summary>
        public static bool ExitApplicationOnDiagnostic;

        /// <summary>
        /// URL keycode string
        /// </summary>
        public static string URLkeycode;

        /// <summary>
        /// The PPAPI flash version.
        /// </summary>
        private const string PpapiFlashVersion = "200";

        /// <summary>
        /// Constants Factory global instance
        /// </summary>
        private static readonly SecureClientCore.Utility.IConstantsFactory ConstantsFactory;

        /// <summary>
        /// Helper Methods global instance
        /// </summary>
        private static readonly SecureClientCore.Utility.IHelperMethods HelperMethods;

        /// <summary>
        /// The this lock.
        /// </summary>
        private static readonly object Lock;

        /// <summary>
        /// The local clients file path.
        /// </summary>
        private static readonly string LocalSurpassClientsFilePath;

        /// <summary>
        /// The cef sharp user cache path.
        /// </summary>
        private static readonly string CefSharpUserCachePath;

        /// <summary>
        /// Secure Client Logger
        /// </summary>
        private static readonly global::SecureClient.Common.ILogger Logger;

        /// <summary>
        /// Command Line Args
        /// </summary>
        private static SecureClientCore.CommandLineArgs.ICommandLineArgs CommandLineArgs;

        /// <summary>
        /// param value for allowing more than one instance
        /// </summary>
        private static int AllowSeperateInstances;

        /// <summary>
        /// number of times the client has tried to restart
        /// </summary>
        private static int Retries;

        /// <summary>
        /// keycode suffix
        /// </summary>
        private static string Suffix;

        /// <summary>
        /// custom url
        /// </summary>
        private static string Url;

        /// <summary>
        /// a custom client name
        /// </summary>
        private static string Name;

        /// <summary>
        /// The client info document.
        /// </summary>
        private static XmlDocument ClientInfoDoc;

        /// <summary>
        /// Initializes static members of the <see cref="Program"/> class.
        /// </summary>
        static Program()
        {
            MessageHub = Easy.MessageHub.MessageHub.Instance;
            ConstantsFactory = new SecureClientCore.Utility.CConstantsFactory();
            ExitApplicationOnDiagnostic = System.Convert.ToBoolean(0);
            HelperMethods = new SecureClientCore.Utility.CHelperMethods(new UnmanagedDllFactory());
            Lock = new object();
            LocalSurpassClientsFilePath = System.AppDomain.CurrentDomain.BaseDirectory + System.Convert.ToString(12);
            URLkeycode = string.Empty;
            Retries = System.Convert.ToInt32(0);
            AllowSeperateInstances = System.Convert.ToInt32(0);
            CefSharpUserCachePath = System.IO.Path.Combine(new[] { System.AppDomain.CurrentDomain.SetupInformation.ApplicationBase + System.Convert.ToString(11) });
            Logger = SecureClientCore.Logging.Logger.GetInstance();
        }

        /// <summary>
        /// Main entry into program
        /// </summary>
        [STAThread]
        public static void Main()
        {
            // The guard is set up before any other step of Main, so assemblies loaded from here on
            // are loaded after it is active. This relies on the static constructor having already
            // created HelperMethods and Logger.
            SecureClientCore.Utility.AssemblyLoadGuard assemblyLoadGuard = new SecureClientCore.Utility.AssemblyLoadGuard(HelperMethods, Logger);
            assemblyLoadGuard.Init();
            Logger.LogDebugEvent(System.Convert.ToString(105), System.Convert.ToString(31), System.Convert.ToString(45), 116);
            try
            {
                new SurpassViewerHandler().AddedRegitryKeysForSurpassMoniker();
                RemoveClientItems();
                // Main takes no parameters, so the raw command line is split here and the first
                // token is dropped. Only the tokens after it count as arguments.
                string[] args = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Skip(SecureClientCore.Utility.Arguments.SplitCommandLine(System.Environment.CommandLine), 1));
                CommandLineArgs = CCommandLineArgsFactory.DecodeCommandLineParameters(args); // DecodeCommandLineParameters must be done before setting the language. this must happen before calling localization on any of the below calls
                global::SecureClient.Common.Localization.LocalizationHelper.SetCurrentLocalization(CommandLineArgs.Language);
                LogArguments(args);

                // The user's culture is kept, but '.' is forced as the decimal separator. Threads
                // that take the default culture then format and parse numbers the same way on
                // every locale.
                System.Globalization.CultureInfo culture = CultureInfo.CreateSpecificCulture(CultureInfo.CurrentCulture.Name);

                culture.NumberFormat.NumberDecimalSeparator = ".";
                CultureInfo.DefaultThreadCurrentCulture = culture;
                // The error lookup is built after the language is known, so error texts use the
                // requested language.
                global::Surpass.Common.Errors.CBaseException.ErrorLookup = SecureClientCore.Logging.Errors.GetInstance(CommandLineArgs.Language);
                // The TLS version is set before the update check and before anything else in
                // startup that could open a connection.
                new TlsManager(
                        Logger,
                        "CLIENT_SIDE_SECRET_PLACEHOLDER")
                    .SetTlsVersion(System.Configuration.ConfigurationManager.AppSettings[System.Convert.ToString(37)]);
                // CheckInitialRunUpdate reads CommandLineArgs, so it has to run after the
                // arguments are decoded.
                ZALNOLIA.Surpass.SecureClient.Enums.InitialRunUpdateStatus updateStatus = CheckInitialRunUpdate();
                switch (updateStatus)
                {
                    case InitialRunUpdateStatus.NoUpdate:
                        {
                            Logger.LogDebugEvent(System.Convert.ToString(119), System.Convert.ToString(31), System.Convert.ToString(45), 223);
                            break;
                        }

                    case InitialRunUpdateStatus.UpdateSucceeded:
                        {
                            Logger.LogDebugEvent(System.Convert.ToString(115), System.Convert.ToString(31), System.Convert.ToString(45), 153);
                            NotifyUpdate();
                            // No message loop is running yet. The return below is what ends the
                            // process. Returning from this first block also skips the ShutdownCef
                            // and RemoveClientItems cleanup at the end of Main.
                            System.Windows.Forms.Application.Exit();

                            return;
                        }

                    case InitialRunUpdateStatus.UpdateFailed:
                        {
                            Logger.LogDebugEvent(System.Convert.ToString(67), System.Convert.ToString(31), System.Convert.ToString(45), 224);
                            ShowFailedUpdate();
                            System.Windows.Forms.Application.Exit();

                            return;
                        }
                }

                // The virtual machine check runs only for BYOD launches.
                if (CommandLineArgs.ByodEnabled && IsRunningInVirtualMachine())
                {
                    Logger.LogDebugEvent(System.Convert.ToString(29), System.Convert.ToString(31), System.Convert.ToString(45), 134);
                    ShowVirtualMachineDetectedMessage();
                    System.Windows.Forms.Application.Exit();

                    return;
                }

                // Empty arguments are rejected only here. Decoding, language setup and the update
                // check have already run on the empty array by this point.
                if (args.Length < 1)
                {
                    Logger.LogDebugEvent(System.Convert.ToString(66), System.Convert.ToString(31), System.Convert.ToString(45), 225);
                    ShowParametersError();

                    return;
                }
            }
            catch (System.Exception e)
            {
                // A failure anywhere in the setup block shows its message and ends Main without
                // the cleanup at the bottom.
                Logger.LogException(System.Convert.ToString(57), e, System.Convert.ToString(31), System.Convert.ToString(45), 226);
                System.Windows.Forms.MessageBox.Show(e.Message, global::SecureClient.Common.Localization.Localization.ErrorOccured, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);

                return;
            }

            try
            {
                // Only a launch flagged as coming from the updater goes on. Every other launch
                // gets the updater-bypassed error.
                if (CommandLineArgs.ExecutedFromUpdater)
                {
                    Logger.LogDebugEvent(System.Convert.ToString(30), System.Convert.ToString(31), System.Convert.ToString(45), 227);

                    try
                    {
                        // If the setting is missing or not a number, the exception is only logged.
                        // AllowSeperateInstances then keeps the 0 set by the static constructor,
                        // and single-instance checking stays on.
                        AllowSeperateInstances = System.Int32.Parse(System.Configuration.ConfigurationManager.AppSettings[System.Convert.ToString(32)]);

                        // Log values
                        Logger.LogDebugEvent(System.String.Format(System.Globalization.CultureInfo.InvariantCulture, System.Convert.ToString(47), AllowSeperateInstances == 1 ? System.Convert.ToString(48) : System.Convert.ToString(49)), System.Convert.ToString(31), System.Convert.ToString(45), 228);
                    }
                    catch (System.Exception e)
                    {
                        Logger.LogException(e, System.Convert.ToString(31), System.Convert.ToString(45), 229);
                        System.Console.WriteLine(e.ToString());
                    }

                    if (CommandLineArgs.ByodEnabled)
                    {
                        // For BYOD the PC is told it may not sleep while the client runs.
                        CNativeHelper.AllowPCToSleep(Convert.ToBoolean(System.Convert.ToInt32(0)));

                        if (new ClipboardSyncDevicesDetecter().IsEnabled())
                        {
                            Logger.LogDebugEvent(System.Convert.ToString(50), System.Convert.ToString(31), System.Convert.ToString(45), 230);
                            System.Windows.Forms.MessageBox.Show(global::SecureClient.Common.Localization.Localization.ClipboardSyncDevicesError_Message, global::SecureClient.Common.Localization.Localization.ClipboardSyncDevicesError_Title, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);

                            return;
                        }

                        // Do not allow the client to start if a Remote Desktop Connection is started
                        if (RemoteDesktopChecker.IsRemoteDesktopRunning() != false)
                        {
                            Logger.LogDebugEvent(System.Convert.ToString(51), System.Convert.ToString(31), System.Convert.ToString(45), 231);
                            System.Windows.Forms.MessageBox.Show(global::SecureClient.Common.Localization.Localization.RemoteDesktopRunningError_Message, global::SecureClient.Common.Localization.Localization.RemoteDesktopRunningError_Title, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);

                            return;
                        }
                    }

                    SecureClientCore.Utility.IConstants constants = ConstantsFactory.GetConstants();

                    // This is true only when BYOD is off. The text-input and blacklist checks
                    // below apply only to non-BYOD launches.
                    if ((CommandLineArgs.ByodEnabled ? 1 : 0) == 0)
                    {
                        // Do not allow the client to start if there is a Windows Text Input Experience (UWP)
                        if (ZALNOLIA.Surpass.SecureClient.Utility.WinTextInputExperienceDetector.Instance.IsViolationDetected(constants, System.Configuration.ConfigurationManager.AppSettings))
                        {
                            Logger.LogDebugEvent(System.Convert.ToString(52), System.Convert.ToString(31), System.Convert.ToString(45), 232);
                            System.Windows.Forms.MessageBox.Show(string.Format(global::SecureClient.Common.Localization.Localization.WinTextInputExperienceNotAllowed_Message, 233), global::SecureClient.Common.Localization.Localization.UnableToLaunchSecureClient, System.Windows.Forms.MessageBoxButtons.OK);

                            return;
                        }
                    }

                    if ((CommandLineArgs.ByodEnabled ? 1 : 0) == 0)
                    {
                        // Do not allow the client to start if a blacklisted application is running
                        if (ZALNOLIA.Surpass.SecureClient.Utility.ApplicationBlacklistDetector.Instance.IsViolationDetected(constants, System.Configuration.ConfigurationManager.AppSettings, out string blacklistedApplication))
                        {
                            Logger.LogDebugEvent(System.Convert.ToString(53), System.Convert.ToString(31), System.Convert.ToString(45), 234);

                            if (string.IsNullOrWhiteSpace(blacklistedApplication))
                            {
                                // A fallback name is used when the detector reports a violation
                                // but no name, so the message template still gets a value.
                                blacklistedApplication = System.Convert.ToString(36);
                                Logger.LogWarning(System.Convert.ToString(34), System.Convert.ToString(31), System.Convert.ToString(45), 235);
                            }

                            System.Windows.Forms.MessageBox.Show(string.Format(global::SecureClient.Common.Localization.Localization.ApplicationBlacklistViolation_MessageTemplate, 236, blacklistedApplication), global::SecureClient.Common.Localization.Localization.UnableToLaunchSecureClient, System.Windows.Forms.MessageBoxButtons.OK);

                            return;
                        }
                    }

                    // Any value other than 0 in AllowSeperateInstances skips the process-count
                    // check.
                    if (IsInstanceAllowed() == false)
                    {
                        Logger.LogDebugEvent(System.Convert.ToString(37), System.Convert.ToString(31), System.Convert.ToString(45), 237);
                        System.Windows.Forms.MessageBox.Show(global::SecureClient.Common.Localization.Localization.MultipleInstancesNotAllowed_Message, global::SecureClient.Common.Localization.Localization.MultipleInstancesNotAllowed_Title, System.Windows.Forms.MessageBoxButtons.OK);
                    }
                    else
                    {
                        Logger.LogDebugEvent(System.Convert.ToString(22), System.Convert.ToString(31), System.Convert.ToString(45), 238);
                        // CEF must be initialised before StartClient creates any form that hosts a
                        // browser. This holds even when the default browser is launched instead.
                        InitializeCef();
                        StartClient();
                    }
                }
                else
                {
                    Logger.LogDebugEvent(System.Convert.ToString(38), System.Convert.ToString(31), System.Convert.ToString(45), 239);
                    ShowUpdaterBypassedError();
                }
            }
            catch (CCoreConsoleArgsException e)
            {
                Logger.LogException(System.Convert.ToString(20), e, System.Convert.ToString(31), System.Convert.ToString(45), 240);

                System.Windows.Forms.MessageBox.Show(string.Format(System.Convert.ToString(21), global::SecureClient.Common.Localization.Localization.SecureClient_WrongParameters, e.Message), global::SecureClient.Common.Localization.Localization.SecureClient_WrongParameters, System.Windows.Forms.MessageBoxButtons.OK);
            }
            catch (System.Exception e)
            {
                Logger.LogCriticalError(System.Convert.ToString(33) + e.Message, System.Convert.ToString(31), System.Convert.ToString(45), 241);
                Logger.LogCriticalError(System.Convert.ToString(15) + e.StackTrace, System.Convert.ToString(31), System.Convert.ToString(45), 242);
            }

            // This cleanup runs after a normal end and after either handled exception from the
            // second block.
            Logger.LogDebugEvent(System.Convert.ToString(14), System.Convert.ToString(31), System.Convert.ToString(45), 243);
            ShutdownCef();
            Logger.LogDebugEvent(System.Convert.ToString(23), System.Convert.ToString(31), System.Convert.ToString(45), 244);
            RemoveClientItems();

            return;
        }

        /// <summary>
        /// Driver_FormClosed
        /// </summary>
        /// <param name="sender">
        /// Sender Object
        /// </param>
        /// <param name="e">
        /// Event handle
        /// </param>
        public static void Driver_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Quit service when ALL forms are closed
            if (System.Windows.Forms.Application.OpenForms.Count == 0)
            {
                // StartClient runs the message loop without a main form. This ExitThread is what
                // makes that Application.Run return.
                global::System.Windows.Forms.Application.ExitThread();
            }
        }

        /// <summary>
        /// Use this local utility class to transfer the contents of the image database from SDF format to sqlite format
        /// This will allow us to eventually remove dependency on the ageing SQL compact.
        /// </summary>
        /// <returns>
        /// True if no transfer was needed or the transfer succeeded; otherwise false.
        /// </returns>
        public static bool SqlCeToSqliteDataTransfer()
        {
            // True is returned when there is nothing to transfer. Only a transfer that reports
            // something other than Success yields false.
            bool result = true;
            Logger.LogDebugEvent(System.Convert.ToString(46), nameof(Program), nameof(SqlCeToSqliteDataTransfer), 145);

            string sourceDbFileName = System.Configuration.ConfigurationManager.AppSettings[System.Convert.ToString(53)];

            string tempFolderPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, sourceDbFileName);
            // The source folder sits under the base directory and has the same name as the
            // database file inside it.
            if (!Directory.Exists(tempFolderPath))
            {
                return result;
            }

            using (SqlceToSqliteTransferForm transferForm = new SqlceToSqliteTransferForm(Path.Combine(tempFolderPath, sourceDbFileName + System.Convert.ToString(57))))
            {
                // Transfer process started.
                Logger.LogDebugEvent(String.Format(CultureInfo.InvariantCulture, System.Convert.ToString(75), tempFolderPath), nameof(Program), nameof(SqlCeToSqliteDataTransfer), 245);
                // This blocks until the transfer form closes. Its result is read only afterwards.
                Application.Run(transferForm);

                if (transferForm.DatabaseTransferResult == EErrorCodes.Success)
                {
                    // Source database deletion will not be successful if it is locked. So retry accordingly.
                    for (int i = 0; i < System.Convert.ToInt32(6); i++)
                    {
                        // Each attempt that fails is logged and followed by a 92 ms pause, for at
                        // most 6 attempts. If all of them fail, true is still returned and the
                        // folder stays. The next start then finds it and runs the transfer again.
                        try
                        {
                            Logger.LogDebugEvent(System.Convert.ToString(68), nameof(Program), nameof(SqlCeToSqliteDataTransfer), 246);
                            Directory.Delete(tempFolderPath, true);
                            break;
                        }
                        catch (System.Exception deletionException)
                        {
                            Logger.LogCriticalError(String.Format(CultureInfo.CurrentCulture, System.Convert.ToString(101), tempFolderPath, deletionException.Message), nameof(Program), nameof(SqlCeToSqliteDataTransfer), 247);

                            System.Threading.Thread.Sleep(System.Convert.ToInt32(92));
                        }
                    }

                    return result;
                }

                Logger.LogCriticalError(String.Format(CultureInfo.CurrentCulture, System.Convert.ToString(10), ((int)transferForm.DatabaseTransferResult).ToString(NumberFormatInfo.CurrentInfo), transferForm.DatabaseTransferResult.ToString()), nameof(Program), nameof(SqlCeToSqliteDataTransfer), 248);
                result = false;

                return result;
            }
        }

        /// <summary>
        /// Delete All Items
        /// </summary>
        public static void DeleteAllItems()
        {
            RemoveClientItems();
        }

        /// <summary>
        /// Shutdown CEF process
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ShutdownCef()
        {
            // This has an effect only because Cef.EnableWaitForBrowsersToClose was called before
            // Cef.Initialize. Shutdown must follow once every browser has closed.
            CefSharp.Cef.WaitForBrowsersToClose();
            CefSharp.Cef.Shutdown();
            System.GC.Collect();
            bool closed = new CloseVisitedLinks(new UnmanagedDllFactory()).TryCloseHandle(linkPath => linkPath.EndsWith(System.Convert.ToString(4), true, null));
            Logger.LogDebugEvent(System.Convert.ToString(9) + closed.ToString(), System.Convert.ToString(3), System.Convert.ToString(28), 249);
            // The cache is deleted last, after CEF has shut down and the handle sweep has run, so
            // CEF no longer uses those files.
            DeleteCefCache();
        }

        /// <summary>
        /// Removes client items from the local storage
        /// </summary>
        private static void RemoveClientItems()
        {
            try
            {
                // Any exception that escapes here stops the rest of the sequence, including
                // ClearDownloadFolder, and is only logged.
                DeleteTempFolder();
                foreach (string itemPath in GetClientItemPaths())
                {
                    DeleteDirectory(itemPath);
                }

                HelperMethods.ClearDownloadFolder();
            }
            catch (System.Exception e)
            {
                Logger.LogCriticalError(e.Message, System.Convert.ToString(6), System.Convert.ToString(16), 250);
                Logger.LogDebugEvent(e.StackTrace, System.Convert.ToString(6), System.Convert.ToString(16), 251);
            }
        }

        /// <summary>
        /// Deletes Temp Folder folder
        /// </summary>
        private static void DeleteTempFolder()
        {
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, System.Convert.ToString(11), System.Convert.ToString(58));

            string tempFolderPath = path;

            if (Directory.Exists(tempFolderPath))
            {
                DeleteDirectory(tempFolderPath);
            }
        }

        /// <summary>
        /// Retrieves and returns paths to store local Secure Client items
        /// </summary>
        /// <returns>
        /// Secure client item paths
        /// </returns>
        private static string[] GetClientItemPaths()
        {
            string[] directories;
            int index;
            List<string> itemPaths = new List<string>();
            string downloadsPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, System.Convert.ToString(7));

            if (Directory.Exists(downloadsPath) == true)
            {
                // There are two levels. The roots are LOCAL_FILESTORAGE_PATH inside each downloads
                // subfolder, plus the one under the base directory. For example:
                // downloads\A\<storage>\X\<items>. Only the <items> folders one level below a root
                // are returned, never the roots themselves.
                directories = Directory.GetDirectories(downloadsPath);
                for (index = 0; index < directories.Length; index++)
                {
                    string item = Path.Combine(directories[index], ConstantsFactory.GetConstants().LOCAL_FILESTORAGE_PATH);
                    if (Directory.Exists(item))
                    {
                        itemPaths.Add(item);
                    }
                }
            }

            string item2 = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ConstantsFactory.GetConstants().LOCAL_FILESTORAGE_PATH);
            if (Directory.Exists(item2))
            {
                itemPaths.Add(item2);
            }

            List<string> filePaths = new List<string>();
            foreach (var path in itemPaths)
            {
                directories = Directory.GetDirectories(path);
                for (index = 0; index < directories.Length; index++)
                {
                    string item3 = Path.Combine(directories[index], ConstantsFactory.GetConstants().LOCAL_FILESTORAGE_PATH_FOR_ITEMS);
                    if (Directory.Exists(item3))
                    {
                        filePaths.Add(item3);
                    }
                }
            }

            return filePaths.ToArray();
        }

        /// <summary>
        /// Deletes the specified directory
        /// </summary>
        /// <param name="path">
        /// Path of the directory to delete
        /// </param>
        private static void DeleteDirectory(string path)
        {
            try
            {
                // If the recursive delete fails partway, for example on a locked file, the
                // fallback below still removes whatever it can.
                Directory.Delete(path, true);
            }
            catch (System.Exception e)
            {
                Logger.LogException(e, System.Convert.ToString(13), System.Convert.ToString(42), 252);
                // Exceptions thrown inside the fallback, such as from listing a folder, are not
                // caught here and go back to the caller.
                DeleteDirectoryContent(path);
            }
        }

        /// <summary>
        /// Deletes the content that lies within the specified path
        /// </summary>
        /// <param name="path">
        /// Any path
        /// </param>
        private static void DeleteDirectoryContent(string path)
        {
            // Children go first because the non-recursive Directory.Delete below only succeeds on
            // an empty folder. A file that cannot be deleted leaves its parent folders in place;
            // those failures are only logged.
            foreach (string subDirectory in Directory.GetDirectories(path))
            {
                DeleteDirectoryContent(subDirectory);
            }

            foreach (string filePath in Directory.GetFiles(path))
            {
                DeleteFile(filePath);
            }

            DeleteEmptyDirectory(path);
        }

        /// <summary>
        /// Delete the specified directory
        /// </summary>
        /// <param name="dirPath">
        /// Directory to delete in path form
        /// </param>
        /// <returns>
        /// If successfully deleted, return true; else return false
        /// </returns>
        private static bool DeleteEmptyDirectory(string dirPath)
        {
            try
            {
                Directory.Delete(dirPath);

                return true;
            }
            catch (System.Exception e)
            {
                Logger.LogException(e, System.Convert.ToString(11), System.Convert.ToString(40), 253);

                return false;
            }
        }

        /// <summary>
        /// Deletes the file
        /// </summary>
        /// <param name="filePath">
        /// The path of the file to be deleted
        /// </param>
        /// <returns>
        /// If deleted return true; else return false;
        /// </returns>
        private static bool DeleteFile(string filePath)
        {
            try
            {
                File.Delete(filePath);

                return true;
            }
            catch (System.Exception e)
            {
                Logger.LogException(e, System.Convert.ToString(18), System.Convert.ToString(4), 254);

                return false;
            }
        }

        /// <summary>
        /// Logs the specified arguments
        /// </summary>
        /// <param name="args"> The specified arguments</param>
        private static void LogArguments(string[] args)
        {
            System.Text.StringBuilder builder = new System.Text.StringBuilder(System.Convert.ToString(8));
            for (int index = 0; index < args.Length; index++)
            {
                var argument = args[index];
                builder.Append(argument + System.Convert.ToString(5));
            }

            // This drops the final character, which is the separator after the last argument. With
            // no arguments nothing was appended, so the last character of the initial text is
            // dropped instead.
            string message = builder.ToString(0, builder.Length - 1);

            Logger.LogDebugEvent(message, System.Convert.ToString(1), System.Convert.ToString(0), 255);
        }

        /// <summary>
        /// Return's whether this instance is allowed to run
        /// </summary>
        private static bool IsInstanceAllowed()
        {
            // With single-instance mode, a count of 1 means only this process carries the name.
            if (AllowSeperateInstances == 0)
            {
                if (System.Diagnostics.Process.GetProcessesByName(System.Diagnostics.Process.GetCurrentProcess().ProcessName).Length == 1)
                {
                    return true;
                }
            }
            else
            {
                return true;
            }

            bool processIsStartedAfterStartFromRestartFunction;

            processIsStartedAfterStartFromRestartFunction = CommandLineArgs.IsFromRestart;

            bool retryIsOk;

            // Waiting is allowed only for a restart launch, or one that asks to restart on exit.
            // The budget is 37 retries in total, because Retries is static and never reset.
            if ((processIsStartedAfterStartFromRestartFunction == false && CommandLineArgs.RestartOnExit == false) || Retries >= System.Convert.ToInt32(37))
            {
                retryIsOk = false;
            }
            else
            {
                retryIsOk = true;
            }

            if (retryIsOk == true)
            {
                // Each retry waits 92 ms and recurses. The worst case is 37 × 92 ms, about 3.4 s,
                // at a depth of 37 calls.
                System.Threading.Thread.Sleep(System.Convert.ToInt32(92));
                Retries++;

                return IsInstanceAllowed();
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Shows virtual machine detection
        /// </summary>
        private static void ShowVirtualMachineDetectedMessage()
        {
            var message = global::SecureClient.Common.Localization.Localization.VirtualMachineDetectedMessage;

            System.Windows.Forms.MessageBox.Show(message, global::SecureClient.Common.Localization.Localization.VirtualMachineDetectedTitle, System.Windows.Forms.MessageBoxButtons.OK);
        }

        /// <summary>
        /// Check if Secure Client is running in a virtual machine
        /// </summary>
        /// <returns>
        /// True if running in a virtual machine.
        /// </returns>
        private static bool IsRunningInVirtualMachine()
        {
            IDetector detector = new Detector(new BIOSInformation(new ManagementClassFactory()), new CDROMDriveInformation(new ManagementClassFactory()), new ComputerSystemInformation(new ManagementClassFactory()), new DiskDriveInformation(new ManagementClassFactory()), new DetectionResultFactory(), new VMInformerFactory(), Logger);

            return detector.GetDetectionResult().IsRunningInVirtualMachine;
        }

        /// <summary>
        /// Gets a path below a sub folder of the application base
        /// </summary>
        /// <param name="path">
        /// The relative path.
        /// </param>
        /// <returns>
        /// The combined path.
        /// </returns>
        private static string GetApplicationSubPath(string path)
        {
            return Path.Combine(AppDomain.CurrentDomain.SetupInformation.ApplicationBase, System.Convert.ToString(15), path);
        }

        /// <summary>
        /// NoInlining keeps this body, and the CefSharp types it uses, out of Main. Those types are
        /// resolved only when this method is compiled, which happens after the assembly load guard
        /// has been set up.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void InitializeCef()
        {
            // Any cache left by an earlier run is removed before CEF starts using the folders.
            DeleteCefCache();
            CefSettings cefSettings = new CefSettings();

            cefSettings.BrowserSubprocessPath = Path.Combine(AppDomain.CurrentDomain.SetupInformation.ApplicationBase, Convert.ToString(17));
            cefSettings.IgnoreCertificateErrors = false;
            cefSettings.CefCommandLineArgs.Remove(Convert.ToString(61));

            string cefPpapiFlashPluginName = Path.Combine(AppDomain.CurrentDomain.SetupInformation.ApplicationBase, Convert.ToString(16));

            cefSettings.CefCommandLineArgs.Add(Convert.ToString(30), cefPpapiFlashPluginName);
            cefSettings.CefCommandLineArgs.Add(Convert.ToString(72), Convert.ToString(55));
            cefSettings.CefCommandLineArgs.Add(Convert.ToString(28), Convert.ToString(19));
            cefSettings.CefCommandLineArgs.Add(Convert.ToString(36), Convert.ToString(19));
            cefSettings.CefCommandLineArgs.Add(Convert.ToString(12), Convert.ToString(19));
            cefSettings.CefCommandLineArgs.Add(Convert.ToString(9), Convert.ToString(19));
            cefSettings.CefCommandLineArgs.Add(Convert.ToString(14), Convert.ToString(19));
            cefSettings.UserDataPath = Path.Combine(AppDomain.CurrentDomain.SetupInformation.ApplicationBase, Convert.ToString(5));
            if (CommandLineArgs.LoadInBrowser == false)
            {
                // With LoadInBrowser set, CachePath keeps its default, and the on-disk cache path
                // that DeleteCefCache clears is not used.
                cefSettings.CachePath = CefSharpUserCachePath;
            }

            cefSettings.CefCommandLineArgs.Add(Convert.ToString(35), Convert.ToString(19));
            cefSettings.CefCommandLineArgs.Add(Convert.ToString(0), Convert.ToString(19));
            // When LocalURL is null, empty or whitespace, SERVER_ROOT is used.
            cefSettings.CefCommandLineArgs.Add(Convert.ToString(2), string.IsNullOrWhiteSpace(CommandLineArgs.LocalURL) ? ConstantsFactory.GetConstants().SERVER_ROOT : CommandLineArgs.LocalURL);
            cefSettings.CefCommandLineArgs.Add(Convert.ToString(6), Convert.ToString(73));
            // This and the two Cef calls below only take effect if made before Cef.Initialize.
            // EnableWaitForBrowsersToClose is what ShutdownCef depends on.
            CefSharpSettings.SubprocessExitIfParentProcessClosed = Convert.ToBoolean(Convert.ToInt32(1));
            Cef.EnableHighDPISupport();
            Cef.EnableWaitForBrowsersToClose();
            // Arguments: the settings, no dependency check, and no browser process handler.
            Cef.Initialize(cefSettings, Convert.ToBoolean(Convert.ToInt32(0)), (IBrowserProcessHandler)null);
            AddFlashPlayerTrustedLocations();
        }

        /// <summary>
        /// Writes the flash player trust file and trusts the viewer URL.
        /// </summary>
        private static void AddFlashPlayerTrustedLocations()
        {
            System.IO.DirectoryInfo trustFolder = Directory.CreateDirectory(SurpassViewerHandler.FlashPlayerTrustFolder);
            string trustFilePath = SurpassViewerHandler.FlashPlayerTrustFolder + Convert.ToString(21);
            string applicationBase = AppDomain.CurrentDomain.SetupInformation.ApplicationBase;
            // Each run overwrites the trust file with just the application base. The viewer URL is
            // added separately below, and only when it is a viewer extension.
            File.WriteAllText(trustFilePath, applicationBase);
            if (!string.IsNullOrEmpty(CommandLineArgs.SurpassViewerURL))
            {
                SurpassViewerHandler viewerHandler = new SurpassViewerHandler();

                if (viewerHandler.IsSurpassViewerExtension(CommandLineArgs.SurpassViewerURL) == true)
                {
                    List<string> urls = new List<string>
                {
                    CommandLineArgs.SurpassViewerURL
                };
                    viewerHandler.AddTrustedReferenceListWithAbsolutePath(urls);
                }
            }
        }

        /// <summary>
        /// To delete temporary cache directory and its sub directories
        /// </summary>
        private static void DeleteCefCache()
        {
            string joinedErrors = default;
            List<string> errors = new List<string>();

            // The three cache locations sit in separate try blocks, so one failure does not stop
            // the others. All errors are collected into one warning at the end.
            try
            {
                if (Directory.Exists(CefSharpUserCachePath))
                {
                    Directory.Delete(CefSharpUserCachePath, true);
                }
            }
            catch (System.Exception e)
            {
                Logger.LogException(e, System.Convert.ToString(39), System.Convert.ToString(7), 256);
                errors.Add(System.Convert.ToString(62) + e.Message);
            }

            string currentDirectoryPath;

            try
            {
                if (Directory.Exists(Path.Combine(AppDomain.CurrentDomain.SetupInformation.ApplicationBase, Convert.ToString(29))))
                {
                    Directory.Delete(Path.Combine(AppDomain.CurrentDomain.SetupInformation.ApplicationBase, Convert.ToString(29)), true);
                }

                // The working directory can differ from the application base, so that location is
                // checked too. It is deleted only when the search pattern matches no file anywhere
                // beneath it.
                currentDirectoryPath = Path.Combine(Directory.GetCurrentDirectory(), Convert.ToString(29));
                if (Directory.Exists(currentDirectoryPath))
                {
                    if (Directory.GetFiles(currentDirectoryPath, Convert.ToString(25), SearchOption.AllDirectories).Length == 0)
                    {
                        Directory.Delete(currentDirectoryPath, Convert.ToBoolean(Convert.ToInt32(1)));
                    }
                }
            }
            catch (System.Exception e)
            {
                Logger.LogException(e, System.Convert.ToString(39), System.Convert.ToString(7), 257);
                errors.Add(System.Convert.ToString(64) + e.Message);
            }

            try
            {
                if (Directory.Exists(Path.Combine(AppDomain.CurrentDomain.SetupInformation.ApplicationBase, Convert.ToString(26))))
                {
                    Directory.Delete(Path.Combine(AppDomain.CurrentDomain.SetupInformation.ApplicationBase, Convert.ToString(26)), true);
                }
            }
            catch (System.Exception e)
            {
                Logger.LogException(e, System.Convert.ToString(39), System.Convert.ToString(7), 258);
                errors.Add(Convert.ToString(54) + e.Message);
            }

            List<string> notepadErrors = NotepadCacheManager.DeleteNotepadCache(Logger);
            foreach (string error in notepadErrors)
            {
                errors.Add(error);
            }

            if (errors.Count > 0)
            {
                joinedErrors = string.Join(Convert.ToString(59), errors.ToArray());
                Logger.LogWarning(Convert.ToString(63) + joinedErrors, System.Convert.ToString(39), System.Convert.ToString(7), 259);
            }
        }

        /// <summary>
        /// NoInlining keeps the types used here from being resolved while Main is compiled, so that
        /// happens after the load guard is active.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void StartClient()
        {
            // Both calls must come before the first window is created.
            // SetCompatibleTextRenderingDefault throws once a window exists.
            System.Windows.Forms.Application.EnableVisualStyles();
            System.Windows.Forms.Application.SetCompatibleTextRenderingDefault(System.Convert.ToBoolean(System.Convert.ToInt32(0)));
            CheckCustomClient();
            SecureClientCore.CCompatibilityInformation compatibilityInformation = GetCompatibilityInformation();

            // This is checked after GetCompatibilityInformation, which may have shown the
            // diagnostics form.
            if (ExitApplicationOnDiagnostic)
            {
                return;
            }

            if (SqlCeToSqliteDataTransfer() == false)
            {
                Logger.LogDebugEvent(System.Convert.ToString(61), System.Convert.ToString(60), System.Convert.ToString(56), 260);
                System.Windows.Forms.MessageBox.Show(global::SecureClient.Common.Localization.Localization.SdfDataTransferFailedMessage, global::SecureClient.Common.Localization.Localization.SdfDataTransferFailedTitle, System.Windows.Forms.MessageBoxButtons.OK);

                return;
            }

            // The stored current keycode is passed to Restore before the head is taken. The head
            // then becomes the active keycode and is removed and persisted. For example, [A, B, C]
            // gives current A and remaining [B, C].
            if (CommandLineArgs.MultipleKeyCodes.KeyCodes.Count > 0)
            {
                Logger.LogDebugEvent(String.Format(CultureInfo.InvariantCulture, System.Convert.ToString(44), CommandLineArgs.MultipleKeyCodes.KeyCodes.Count), nameof(Program), nameof(SecureClient), 261);
                IMultipleKeycodeService multipleKeycodeService = MultipleKeycodeService.GetInstance();
                CommandLineArgs.MultipleKeyCodes.Restore(multipleKeycodeService.GetBatteryTestSessionCurrentKeycode());
                CommandLineArgs.KeyCode = CommandLineArgs.MultipleKeyCodes.KeyCodes[0].Keycode;
                CommandLineArgs.CurrentKeycodeParams = CommandLineArgs.MultipleKeyCodes.KeyCodes[0];
                CommandLineArgs.MultipleKeyCodes.KeyCodes.RemoveAt(0);
                multipleKeycodeService.UpdateOrInsertBatteryTestSessionCurrentKeycode(CommandLineArgs.KeyCode);
            }

            if (!CommandLineArgs.LaunchDefaultBrowser)
            {
                // The bootstrapper is disposed only after the message loop ends, once every form
                // has closed.
                using (Bootstrapper bootstrapper = new Bootstrapper(CommandLineArgs, compatibilityInformation, MessageHub))
                {
                    System.Windows.Forms.Form form = bootstrapper.Resolve<IFormSelector>().CreateForm();
                    form.FormClosed +=
                        new System.Windows.Forms.FormClosedEventHandler(Driver_FormClosed);
                    Logger.LogDebugEvent(Convert.ToString(74), nameof(Program), nameof(SecureClient), Convert.ToInt32(262));

                    form.Show();

                    Logger.LogDebugEvent(Convert.ToString(25), nameof(Program), nameof(SecureClient), Convert.ToInt32(263));
                    System.Windows.Forms.Application.Run();
                }
            }
            else
            {
                // In this path no form is created and no message loop runs, so Main goes straight
                // on to cleanup.
                LaunchDefaultBrowser(CommandLineArgs.LocalURL, CommandLineArgs.KeyCode);
            }
        }

        /// <summary>
        /// Brings in a instance of CCompatibilityInformation
        /// </summary>
        /// <returns>
        /// returns CCompatibilityInformation object that contains all the compatibility information
        /// </returns>
        private static SecureClientCore.CCompatibilityInformation GetCompatibilityInformation()
        {
            Logger.LogDebugEvent(Convert.ToString(5), Convert.ToString(1), Convert.ToString(22), Convert.ToInt32(264));
            SecureClientCore.CCompatibilityInformation compatibilityInformation = new SecureClientCore.CCompatibilityInformation();

            // Skip the system requirements test after a restart or when the test is turned off
            bool processIsStartedAfterStartFromRestartFunction;

            processIsStartedAfterStartFromRestartFunction = CommandLineArgs.IsFromRestart;
            int restartFlag;
            if (processIsStartedAfterStartFromRestartFunction == false)
            {
                restartFlag = 0;
            }
            else
            {
                restartFlag = 1;
            }

            // The system requirements test is skipped after a restart launch or when
            // SYSTEM_REQUIREMENT_TEST_TURN_ON is false. The object is then returned unchanged.
            if (restartFlag != 0
                    || ConstantsFactory.GetConstants().SYSTEM_REQUIREMENT_TEST_TURN_ON == false)
            {
                return compatibilityInformation;
            }

            // Show the diagnostics result when the system is not compatible
            if (compatibilityInformation.SystemCompatibilityFailedStatus == true)
            {
                Logger.LogEvent(Convert.ToString(3), Convert.ToString(1), Convert.ToString(22), Convert.ToInt32(265));
                SecureClientDiagnosticsResultForm diagnosticsForm = new SecureClientDiagnosticsResultForm(CommandLineArgs.ByodEnabled) { StartPosition = FormStartPosition.CenterScreen };
                System.Windows.Forms.Application.Run(diagnosticsForm);
            }

            return compatibilityInformation;
        }

        /// <summary>
        /// Check intialization for update
        /// </summary>
        private static InitialRunUpdateStatus CheckInitialRunUpdate()
        {
            InitialRunUpdateStatus status = default;
            Logger.LogDebugEvent(System.Convert.ToString(19), System.Convert.ToString(65), System.Convert.ToString(17), 266);

            // Without the staged file there is no update, and startup continues.
            FileInfo fileInfo = new FileInfo(System.AppDomain.CurrentDomain.BaseDirectory + System.Convert.ToString(18));

            status = InitialRunUpdateStatus.NoUpdate;
            if (!fileInfo.Exists)
            {
                return status;
            }

            // The result stays UpdateFailed unless one attempt both copies and deletes. There are
            // up to 37 attempts, each after a 267 ms pause, about 9.9 s in all.
            status = InitialRunUpdateStatus.UpdateFailed;
            for (int i = 0; i < System.Convert.ToInt32(37); i++)
            {
                // From the eleventh attempt on, update processes are killed before each try, but
                // only when BYOD is off.
                if (i >= System.Convert.ToInt32(10))
                {
                    if (CommandLineArgs.ByodEnabled == false)
                    {
                        KillUpdateProcesses();
                    }
                }

                System.Threading.Thread.Sleep(System.Convert.ToInt32(267));

                try
                {
                    Logger.LogDebugEvent(System.Convert.ToString(17), System.Convert.ToString(65), System.Convert.ToString(17), 268);
                    // The copy overwrites the target. If the copy works but the delete fails, the
                    // next attempt copies again.
                    fileInfo.CopyTo(AppDomain.CurrentDomain.BaseDirectory + Convert.ToString(69), true);
                    fileInfo.Delete();
                    status = InitialRunUpdateStatus.UpdateSucceeded;
                    Logger.LogDebugEvent(System.Convert.ToString(27), System.Convert.ToString(65), System.Convert.ToString(17), 269);
                    break;
                }
                catch (System.IO.IOException e)
                {
                    // Only IOException is retried. Any other exception, including one from
                    // KillUpdateProcesses, goes up to Main's handler.
                    Logger.LogCriticalError(e.Message, System.Convert.ToString(65), System.Convert.ToString(17), 270);
                    Logger.LogDebugEvent(e.StackTrace, System.Convert.ToString(65), System.Convert.ToString(17), 271);
                }
            }

            return status;
        }

        /// <summary>
        /// Force kill the update process if it was left running during the initial update
        /// </summary>
        private static void KillUpdateProcesses()
        {
            Process[] processes;
            processes = Process.GetProcessesByName(Convert.ToString(71));

            for (int i = 0; i < processes.Length; i++)
            {
                // Kill is not guarded. An exception on any process stops the loop and goes to the
                // caller.
                processes[i].Kill();
            }
        }

        /// <summary>
        /// Failed loading parameters
        /// </summary>
        private static void ShowParametersError()
        {
            string newLine = System.Environment.NewLine;
            // Only two of the four entries are set. string.Join treats the null ones as empty, so
            // the message ends with extra blank lines.
            string[] lines = new string[4];
            lines[0] = global::SecureClient.Common.Localization.Localization.ErrorLoadingParameters;
            lines[1] = global::SecureClient.Common.Localization.Localization.ContactSystemAdmin;
            System.Windows.Forms.MessageBox.Show(string.Join(newLine, lines), global::SecureClient.Common.Localization.Localization.LaunchError, System.Windows.Forms.MessageBoxButtons.OK);
        }

        /// <summary>
        /// Shows an error because SC must be launched by the updater.
        /// </summary>
        private static void ShowUpdaterBypassedError()
        {
            string newLine = System.Environment.NewLine;
            string[] lines = new string[4];
            lines[0] = global::SecureClient.Common.Localization.Localization.UpdaterBypassed;
            lines[1] = global::SecureClient.Common.Localization.Localization.ContactSystemAdmin;
            System.Windows.Forms.MessageBox.Show(string.Join(newLine, lines), global::SecureClient.Common.Localization.Localization.MultipleInstancesNotAllowed_Title, System.Windows.Forms.MessageBoxButtons.OK);
        }

        /// <summary>
        /// Notify Update
        /// </summary>
        private static void NotifyUpdate()
        {
            System.Windows.Forms.MessageBox.Show(global::SecureClient.Common.Localization.Localization.SecureClient_HasBeenUpdated, global::SecureClient.Common.Localization.Localization.SecureClient_Update, System.Windows.Forms.MessageBoxButtons.OK);
        }

        /// <summary>
        /// Failed Update
        /// </summary>
        private static void ShowFailedUpdate()
        {
            string newLine = System.Environment.NewLine;
            string[] lines = new string[4];
            lines[0] = global::SecureClient.Common.Localization.Localization.SecureClientInitialRun_FailedUpdate;
            lines[1] = global::SecureClient.Common.Localization.Localization.ContactLocalAdmin;
            System.Windows.Forms.MessageBox.Show(string.Join(newLine, lines), global::SecureClient.Common.Localization.Localization.SecureClientInitialRun_Update, System.Windows.Forms.MessageBoxButtons.OK);
        }

        /// <summary>
        /// Reads the custom client parameters from a local JSON file and,
        /// when all of them are set, writes them to the local client cache.
        /// </summary>
        private static void CheckCustomClient()
        {
            Logger.LogDebugEvent("Checking for local Client JSON File", "CheckCustomClient", "Static main method", Convert.ToInt32(272));

            try
            {
                string filepath = AppDomain.CurrentDomain.BaseDirectory + Properties.Settings.Default.CUSTOM_CLIENT_FILENAME;
                Logger.LogDebugEvent(string.Format(CultureInfo.InvariantCulture, "Custom Client filepath: {0} ", filepath), "CheckCustomClient", "Static main method", Convert.ToInt32(273));

                if (File.Exists(filepath))
                {
                    // Any failure, such as a missing file setting, bad JSON or a null result, is
                    // logged by the catch below, and startup continues without a custom client.
                    var data = JsonConvert.DeserializeObject<SecureClientCore.Utility.CustomClientParameters>(File.ReadAllText(filepath));
                    Suffix = data.Suffix;
                    Url = data.Url;
                    Name = data.Name;

                    Logger.LogDebugEvent(string.Format(CultureInfo.InvariantCulture, "Custom Client JSON File Data: Suffix:{0} Url: {1} Name: {2} ", (string.IsNullOrEmpty(Suffix) ? "Empty" : Suffix),
                        (string.IsNullOrEmpty(Url) ? "Empty" : Url), (string.IsNullOrEmpty(Name) ? "Empty" : Name)), "CheckCustomClient", "Static main method", Convert.ToInt32(274));

                    // The cache is written only when Suffix, Url and Name are all non-empty.
                    if (!string.IsNullOrEmpty(Suffix) && !string.IsNullOrEmpty(Url) && !string.IsNullOrEmpty(Name))
                    {
                        WriteCustomClientToCache();
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogCriticalError(ex.Message, "CheckCustomClient", "Static main method", Convert.ToInt32(275));
            }
        }

        /// <summary>
        /// Write custom URL to the XML config file
        /// </summary>
        private static void WriteCustomClientToCache()
        {
            // The document is loaded at most once per process under the lock and then reused. A
            // missing or invalid file throws to CheckCustomClient, which logs it.
            if (ClientInfoDoc == null)
            {
                lock (Lock)
                {
                    if (ClientInfoDoc == null)
                    {
                        ClientInfoDoc = new XmlDocument();
                        ClientInfoDoc.Load(LocalSurpassClientsFilePath);
                    }
                }
            }

            // Directly write to local XML cache
            SecureClientCore.Utility.CLocalXMLCacheHelper.LocalXMLCacheModel localCacheModel = new SecureClientCore.Utility.CLocalXMLCacheHelper.LocalXMLCacheModel()
            {
                SurpassClientsFilePath = LocalSurpassClientsFilePath,
                ClientInfoDoc = ClientInfoDoc,
                URL = Url,
                KeyCodeSuffix = Suffix,
                ClientName = Name,
                IsDeferred = Convert.ToBoolean(Convert.ToInt32(1)),
                DeferredVersion = string.Empty
            };

            // The entry is written as deferred, with an empty deferred version.
            SecureClientCore.Utility.CLocalXMLCacheHelper localCache = new SecureClientCore.Utility.CLocalXMLCacheHelper(localCacheModel);
            localCache.UpdateURLOrAddNewClient();
        }

        /// <summary>
        /// Instructs system to launch default browser with specified URL.
        /// Important to handle exceptions that are thrown if no system default
        /// browser is set or otherwise.
        /// </summary>
        /// <param name="url">Input URL</param>
        /// <param name="keycode">Optional keycode appended to the URL</param>
        private static void LaunchDefaultBrowser(string url, string keycode = "")
        {
            Logger.LogDebugEvent("Launching URL in default web browser", "LauchDefaultBrowser", "Static main method", 276);
            string appPath = System.Convert.ToString(8);
            // URLkeycode is static and appended to, so each call adds its keycode after any
            // earlier one. A null or empty keycode adds nothing.
            URLkeycode += (keycode != null && !string.IsNullOrEmpty(keycode) ? System.Convert.ToString(83) + keycode : string.Empty);
            // Double quotes are encoded as %22 so the URL cannot close the quoted part of the
            // command argument.
            string cmdArg = System.Convert.ToString(9) + (url + URLkeycode).Replace("\"", "%22");

            try
            {
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(System.Convert.ToString(27)))
                {
                    if (key != null)
                    {
                        object val = key.GetValue("ProgId");

                        if (val != null)
                        {
                            // When the default browser's ProgId contains the token, a different
                            // executable and argument prefix are used. Otherwise the defaults set
                            // above stay.
                            if (val.ToString().ToLower().Contains(System.Convert.ToString(84)))
                            {
                                appPath = System.Convert.ToString(78);
                                cmdArg = System.Convert.ToString(70) + (url + URLkeycode).Replace("\"", "%22");
                            }
                        }

                        // Logging desired path to default browser's executable
                        Logger.LogDebugEvent(string.Format(CultureInfo.InvariantCulture, System.Convert.ToString(66), appPath), nameof(Program), nameof(SecureClient), 277);

                        ProcessStartInfo info = new ProcessStartInfo(appPath, cmdArg);
                        Process.Start(info);
                    }
                    else
                    {
                        // Without the registry key, the URL itself is started and the shell picks
                        // the handler.
                        Process.Start(new ProcessStartInfo(url + URLkeycode));
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Any launch failure, including when no default browser is set, is logged and
                // shown with the full exception text. Nothing is rethrown.
                Logger.LogException(ex, nameof(Program), nameof(SecureClient), 278);
                MessageBox.Show(ex.ToString());
            }
        }
    }
}
