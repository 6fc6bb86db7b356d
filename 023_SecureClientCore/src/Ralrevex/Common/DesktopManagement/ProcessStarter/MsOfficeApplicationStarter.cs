/*
 * Starts Word or Excel through the shared process-start path with Office command-line switches
 * added, then polls the new process until its main window is no longer the splash window.
 * CreateProcess builds the switches from GetProcessName and hands the arguments to the base class.
 * It then passes the resulting process to WaitForMainWindow, which checks the main window's class
 * name with CompareWindowTitle once per second. A timeout is only logged, and the process is
 * returned either way.
 */
namespace Ralrevex.Common.DesktopManagement.ProcessStarter
{
    using System;
    using System.Globalization;
    using System.IO;
    using System.Threading;
    using Ralrevex.Common.Windows.UnmanagedDlls;
    using SecureClient.Common;

    public class MsOfficeApplicationStarter : ProcessStarterBase
    {
        private readonly IHelperMethodsCommon _helperMethods;
        private readonly ILogger _logger;

        private const string SplashWindowClassName = "MsoSplash";

        public MsOfficeApplicationStarter(IProcessHelper processHelper, IHelperMethodsCommon helperMethods, ILogger logger, IKernel32 kernel32, IUser32 user32, string desktopName) : base(processHelper, helperMethods, logger, kernel32, user32, desktopName)
        {
            this._helperMethods = helperMethods;
            this._logger = logger;
        }

        public override IProcess CreateProcess(string path, string args, string windowTitle)
        {
            IProcess proccessWithMainWindow;

            string processName = this.GetProcessName(path);

            // Example: path ...\EXCEL.EXE with args "report.xlsx" gives " /n /x /f report.xlsx";
            // an executable that is neither Excel nor Word leaves the switch slot empty, giving "
            // /n  /f report.xlsx".
            args = string.Format(CultureInfo.CurrentCulture, " /n {0} /f {1}", processName, args);

            proccessWithMainWindow = base.CreateProcess(path, args, windowTitle);

            if (!this.WaitForMainWindow(proccessWithMainWindow))
            {
                string message = string.Format(CultureInfo.CurrentCulture, "MS Office application didn't start:{0}processName - {1}, application path - {2}, arguments - {3}", Environment.NewLine, proccessWithMainWindow.ProcessName, path, args);

                this._logger.LogError(message, nameof(MsOfficeApplicationStarter), nameof(this.CreateProcess), nameof(SecureClient.SecureClientApplication));
            }

            return proccessWithMainWindow;
        }

        /// <summary>
        /// Receives a window class name rather than a title; true only for a non-empty name other
        /// than MsoSplash, compared ignoring case, so a missing window (null or empty name) counts
        /// as not found.
        /// </summary>
        private bool CompareWindowTitle(string title)
        {
            if (string.IsNullOrEmpty(title))
            {
                return false;
            }

            return title.Equals(MsOfficeApplicationStarter.SplashWindowClassName, StringComparison.OrdinalIgnoreCase) == false;
        }

        private bool WaitForMainWindow(IProcess process)
        {
            bool isMainWindowFound = false;

            // Polls for about ten seconds with a one-second pause between checks, so roughly
            // eleven checks at most; the process is refreshed on each pass before its main window
            // handle is read.
            DateTime endTime = DateTime.Now.AddSeconds(10);

            while (DateTime.Now <= endTime)
            {
                process.Refresh();

                if (this.CompareWindowTitle(this._helperMethods.GetWindowClassName(process.MainWindowHandle)))
                {
                    isMainWindowFound = true;
                    break;
                }

                Thread.Sleep(TimeSpan.FromSeconds(1));
            }

            return isMainWindowFound;
        }

        private string GetProcessName(string path)
        {
            string str = string.Empty;

            // Lower-cases the file name without extension using the current culture; only excel
            // and winword map to a switch, and anything else yields an empty string.
            switch (Path.GetFileNameWithoutExtension(path).ToLower())
            {
                case "excel":
                    str = "/x";
                    break;
                case "winword":
                    str = "/w";
                    break;
            }

            return str;
        }
    }
}
