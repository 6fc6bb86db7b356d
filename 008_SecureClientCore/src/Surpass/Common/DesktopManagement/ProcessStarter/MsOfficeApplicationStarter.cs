/*
 * Starts an Office application and waits until its main window is ready. For Excel and PowerPoint
 * executables it first puts "/e" in front of the arguments, then hands the launch to the base
 * CreateProcess. It then checks the main window once a second for up to 30 seconds, until its
 * class name is non-empty and is not the splash class. If the window never becomes ready, it logs
 * an error but still returns the process.
 */
namespace Surpass.Common.DesktopManagement.ProcessStarter
{
    using System;
    using System.Globalization;
    using System.IO;
    using Common;
    using SecureClientCore.Utility.ExecutionWithRetries;
    using Surpass.Common.Windows.UnmanagedDlls;
    using global::SecureClient.Common;
    
    public class MsOfficeApplicationStarter : ProcessStarterBase
    {
        /// <summary>
        /// A main window with this class counts as still loading; the comparison ignores case.
        /// </summary>
        private const string SplashWindowClassName = "MsoSplash";

        private readonly IHelperMethodsCommon _helperMethods;

        private readonly ILogger _logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="MsOfficeApplicationStarter"/> class.
        /// </summary>
        public MsOfficeApplicationStarter(
            IProcessHelper processHelper,
            IHelperMethodsCommon helperMethods,
            ILogger logger,
            IKernel32 kernel32,
            IUser32 user32,
            string desktopName)
            : base(processHelper, helperMethods, logger, kernel32, user32, desktopName)
        {
            this._helperMethods = helperMethods;

            this._logger = logger;
        }

        /// <returns>IProcess. </returns>
        public override IProcess CreateProcess(string path, string args, string windowTitle)
        {
            IProcess process = null;

            var optionWhenCreatingSeparateInstances = this.GetArgumentForSeparateInstance(path);

            // The option always comes first, followed by a space. For example,
            // "C:\Office\EXCEL.EXE" with args "book.xlsx" gives "/e book.xlsx". Other executables
            // get an empty option, so their args just gain a leading space.
            args = string.Format(CultureInfo.CurrentCulture, "{0} {1}", optionWhenCreatingSeparateInstances, args);

            process = base.CreateProcess(path, args, windowTitle);

            // A window that never becomes ready does not throw; the caller receives the process
            // either way.
            if (!this.TryToWaitingWhileFileOpened(process))
            {
                var errorMessage = string.Format(
                    CultureInfo.CurrentCulture,
                    "Cannot get process. ProcessName: {1}, Path: {2}, Args: {3}{0}",
                    Environment.NewLine,
                    process.ProcessName,
                    path,
                    args);

                this._logger.LogError(
                    errorMessage,
                    nameof(RunnerTypeDetector),
                    nameof(this.CreateProcess));
            }

            return process;
        }

        /// <summary>
        /// Set flag -e for start separate instance of Microsoft Office applications 
        /// which can support flag -e. Microsoft Excel and PowerPoint
        /// </summary>
        private string GetArgumentForSeparateInstance(string path)
        {
            var currentResult = string.Empty;

            // Only the file name without its extension is compared, in lower case, so "EXCEL.EXE"
            // and "Excel.exe" both match "excel".
            switch (Path.GetFileNameWithoutExtension(path).ToLower())
            {
                case "excel":
                case "powerpnt":
                {
                    currentResult = "/e";

                    break;
                }
            }

            return currentResult;
        }

        private static bool IsValidWindowClassName(string className)
        {
            // Returns false when no class name comes back, for example when no window exists yet,
            // and also for the splash window.
            return !string.IsNullOrEmpty(className) && !className.Equals(
                       MsOfficeApplicationStarter.SplashWindowClassName,
                       StringComparison.OrdinalIgnoreCase);
        }

        private bool TryToWaitingWhileFileOpened(IProcess process)
        {
            var currentDateTime = DateTime.Now;

            // The deadline is taken once, before the loop, so the total wait is bounded no matter
            // how long each check takes.
            var throughDateTime = currentDateTime.AddSeconds(30);

            var resultFlag = false;

            while (throughDateTime >= DateTime.Now)
            {
                // Refresh runs before each read of MainWindowHandle so that every check reads the
                // process again.
                process.Refresh();

                if (MsOfficeApplicationStarter.IsValidWindowClassName(this._helperMethods.GetWindowClassName(process.MainWindowHandle)))
                {
                    resultFlag = true;

                    break;
                }

                // Sleeps one second between checks, so a timed-out wait makes about 31 checks.
                System.Threading.Thread.Sleep(TimeSpan.FromSeconds(1));
            }

            return resultFlag;
        }
    }
}
