namespace Surpass.Common.DesktopManagement.ProcessStarter
{
    using System;
    using System.Diagnostics;
    using System.Globalization;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Threading;
    using SecureClientCore.Utility.ExecutionWithRetries;
    using Surpass.Common.Windows.UnmanagedDlls;
    using global::SecureClient.Common;
    
    /// <summary>
    /// Basa class of process starter.
    /// There are main steps of starting process.
    /// One step is one method.
    /// This concept gives opportunity for overriding only needed steps of starting process
    /// for each type of processes.
    /// </summary>
    public class ProcessStarterBase : IProcessStarterBase
    {
        /// <summary>
        /// Win32 values: NORMAL_PRIORITY_CLASS, SW_MINIMIZE and STARTF_USESHOWWINDOW.
        /// </summary>
        private const int _normalPriorityClass = 32;
        private const short _swMinimize = 6;
        private const int _startfUsesHowWindow = 0x1;

        private const int _countOfLaunch = 5;

        private readonly string _desktopName;

        private readonly IProcessHelper _processHelper;

        private readonly IHelperMethodsCommon _helperMethods;

        private readonly IKernel32 _kernel32;

        private readonly IUser32 _user32;

        private readonly ILogger _logger;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="processHelper">IProcessHelper instance.</param>
        /// <param name="kernel32">IKernel32 instance.</param>
        /// <param name="desktopName">Name of desktop, for starting process only on this one.</param>
        public ProcessStarterBase(IProcessHelper processHelper, IHelperMethodsCommon helperMethods, ILogger logger, IKernel32 kernel32, IUser32 user32, string desktopName)
        {
            if (kernel32 == null)
            {
                throw new ArgumentNullException(nameof(kernel32));
            }

            if ((processHelper == null))
            {
                throw new ArgumentNullException(nameof(processHelper));
            }

            this._processHelper = processHelper;

            this._user32 = user32;

            this._desktopName = desktopName;

            this._kernel32 = kernel32;

            this._logger = logger;

            this._helperMethods = helperMethods;
        }

        /// <summary>
        /// Finds inner process.
        /// </summary>
        /// <param name="path">Path to file which is previously executed, so it prepared to find a process.</param>
        /// <param name="args">Args for executing process.</param>
        /// <param name="windowTitle">Title of window which should be found using current process (until it will not be executed).</param>
        /// <returns>Returns value of IProcess.</returns>
        public virtual IProcess CreateProcess(string path, string args, string windowTitle)
        {
            var processId = this.CreateRealProcess(path, args);

            // A null or empty path gives an empty exe name.
            var fileNameWithoutExtension = string.IsNullOrEmpty(path) ? string.Empty : Path.GetFileNameWithoutExtension(path);

            var exeName = fileNameWithoutExtension;

            // If a process with this executable name is already running, that process is returned
            // by name instead of the one found by the pid just created.
            IProcess currentProcess = this._processHelper.IsProcessRunning(exeName)
                ? this._processHelper.GetProcessByName(exeName)
                : this.Create(this._processHelper.GetRealProcessById(processId));

            return currentProcess;
        }

        public virtual IProcess Create(Process process)
        {
            return new ProcessWrapper(process);
        }

        /// <summary>
        /// Creates real native process by path and args.
        /// </summary>
        /// <returns>Returns pid.</returns>
        protected int CreateRealProcess(string path, string args)
        {
            IntPtr processAttributes = IntPtr.Zero, threadAttributes = IntPtr.Zero;

            PROCESS_INFORMATION processInformation = default;

            STARTUPINFO startupInfo = default;

            // The path is quoted so spaces inside it stay one token, e.g. "My App.exe" /e
            // book.xlsx.
            var nativePathWithArgs = string.Format(CultureInfo.CurrentCulture, "\"{0}\" {1}", path, args);

            // Win32 requires Cb to hold the size of the structure.
            startupInfo.Cb = Marshal.SizeOf(startupInfo);

            // The child starts on the named desktop instead of the caller's.
            startupInfo.LpDesktop = this._desktopName;

            // Without STARTF_USESHOWWINDOW, WShowWindow is ignored; with it, the window starts
            // minimized.
            startupInfo.DwFlags = _startfUsesHowWindow;

            startupInfo.WShowWindow = _swMinimize;

            this._kernel32.CreateProcess(
                path,
                nativePathWithArgs,
                processAttributes,
                threadAttributes,
                true,
                _normalPriorityClass,
                threadAttributes,
                null,
                ref startupInfo,
                ref processInformation);

            // The return value of CreateProcess is not read; a zero pid is the only failure signal
            // here.
            if (processInformation.DwProcessId == 0)
            {
                throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, "Unable to start process {0}", path));
            }

            // Fixed one-second pause before the pid is returned for lookup.
            Thread.Sleep(TimeSpan.FromSeconds(1));

            return processInformation.DwProcessId;
        }

        /// <summary>
        /// Tries to find ActiveObject which belongs to current process.
        /// ActiveObject - it is such object which has interface related to Com or ActiveX.
        /// ActiveObject can return object in any state - hidden, in background, loading.
        /// So this method also tries to resolve such hanging.
        /// </summary>
        /// <typeparam name="T">Specific class type.</typeparam>
        /// <param name="appName">Application name to find.</param>
        /// <param name="appHandle">Application handle to define window state.</param>
        /// <param name="mainWindowHandle">Application main window handle for bringing window to foreground.</param>
        /// <returns>Returns object like excel or power point.</returns>
        protected T GetActiveObject<T>(string appName, IntPtr appHandle, IntPtr mainWindowHandle) where T : class
        {
            var isResolved = false;

            var i = 0;

            T processInstance = null;

            Exception exception = null;

            do
            {
                try
                {
                    // Each attempt restores the window and brings it forward before querying the
                    // running object table; a failure in any of the three calls counts as a retry.
                    this._helperMethods.SendItBack(appHandle);

                    this._user32.SetForegroundWindow(mainWindowHandle);

                    processInstance = (T)Marshal.GetActiveObject(appName);

                    isResolved = true;
                }
                catch (Exception exc)
                {
                    // The check comes before the increment, so there are 7 attempts with 6
                    // one-second pauses before the last error is rethrown.
                    if (i > _countOfLaunch)
                    {
                        exception = exc;

                        break;
                    }

                    i++;

                    Thread.Sleep(TimeSpan.FromSeconds(1));
                }
            }
            while (!isResolved);

            // Reached only through the break, so exception is set.
            if (!isResolved)
            {
                throw exception;
            }

            return processInstance;
        }
    }
}
