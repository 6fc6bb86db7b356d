/*
 * Launches executables on a named desktop through the Win32 CreateProcess call, wraps them as
 * IProcess objects, and fetches running COM automation objects with retries. CreateProcess first
 * calls CreateRealProcess to get a process id. It then prefers an already running process with the
 * same executable name over looking up the new id. GetActiveObject is a protected helper for
 * subclasses that brings the application window forward before each lookup.
 */
namespace Ralrevex.Common.DesktopManagement.ProcessStarter
{
    using System;
    using System.Globalization;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Threading;
    using global::SecureClient.Common;
    using Ralrevex.Common.Windows.UnmanagedDlls;

    public class ProcessStarterBase : IProcessStarterBase
    {
        private readonly string _desktopName;
        private readonly IProcessHelper _processHelper;
        private readonly IHelperMethodsCommon _helperMethods;
        private readonly IKernel32 _kernel32;
        private readonly IUser32 _user32;
        private readonly ILogger _logger;

        /// <summary>
        /// Win32 values used in CreateRealProcess: normal priority class, minimized show state, and
        /// the flag that makes the show state take effect; _countOfLaunch bounds the retries in
        /// GetActiveObject.
        /// </summary>
        private const int _normalPriorityClass = 32;
        private const short _swMinimize = 6;
        private const int _startfUsesHowWindow = 1;
        private const int _countOfLaunch = 5;

        public ProcessStarterBase(
            IProcessHelper processHelper,
            IHelperMethodsCommon helperMethods,
            ILogger logger,
            IKernel32 kernel32,
            IUser32 user32,
            string desktopName)
        {
            // Only kernel32 and processHelper are checked; the other dependencies are stored as
            // given.
            if (kernel32 == null)
            {
                throw new ArgumentNullException(nameof(kernel32));
            }

            if (processHelper == null)
            {
                throw new ArgumentNullException(nameof(processHelper));
            }

            this._processHelper = processHelper;
            this._helperMethods = helperMethods;
            this._logger = logger;
            this._kernel32 = kernel32;
            this._user32 = user32;
            this._desktopName = desktopName;
        }

        public virtual IProcess CreateProcess(string path, string args, string windowTitle)
        {
            int processId = this.CreateRealProcess(path, args);

            string processName = string.IsNullOrEmpty(path)
                ? string.Empty
                : Path.GetFileNameWithoutExtension(path);

            IProcess process;

            // When a process with this name already exists, the name lookup's result is returned
            // instead of the id just created; otherwise the new id is resolved and wrapped through
            // the overridable Create. An empty path gives an empty name for this check.
            if (this._processHelper.IsProcessRunning(processName))
            {
                process = this._processHelper.GetProcessByName(processName);
            }
            else
            {
                global::System.Diagnostics.Process realProcess = this._processHelper.GetRealProcessById(processId);
                process = this.Create(realProcess);
            }

            return process;
        }

        public virtual IProcess Create(global::System.Diagnostics.Process process)
        {
            return new ProcessWrapper(process);
        }

        protected int CreateRealProcess(string path, string args)
        {
            IntPtr nullPtr = IntPtr.Zero;
            var processInformation = default(PROCESS_INFORMATION);
            var startupInfo = default(STARTUPINFO);
            // The path is passed separately as the application name, so the command line holds
            // only a leading placeholder token followed by args; the format string does not use
            // path.
            string concatenatedArgs = string.Format(CultureInfo.CurrentCulture, "anyCommandName {1}", path, args);

            // Cb must hold the structure size; LpDesktop places the new process on this starter's
            // desktop, and WShowWindow takes effect only because DwFlags sets the show-window
            // flag.
            startupInfo.Cb = Marshal.SizeOf<STARTUPINFO>(startupInfo);
            startupInfo.LpDesktop = this._desktopName;
            startupInfo.DwFlags = _startfUsesHowWindow;
            startupInfo.WShowWindow = _swMinimize;

            // The Boolean result is discarded; a zero process id in the returned information is
            // treated as failure instead.
            _ = this._kernel32.CreateProcess(
                path,
                concatenatedArgs,
                nullPtr,
                nullPtr,
                true,
                _normalPriorityClass,
                nullPtr,
                null,
                ref startupInfo,
                ref processInformation);

            if (processInformation.DwProcessId == 0)
            {
                throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, "Unable to start process {0}", path));
            }

            // Waits one second after a successful start before returning the id to callers.
            Thread.Sleep(TimeSpan.FromSeconds(1));

            return processInformation.DwProcessId;
        }

        protected T GetActiveObject<T>(string appName, IntPtr appHandle, IntPtr mainWindowHandle) where T : class
        {
            T obj = null;

            bool isHwndMinimized = false;

            int counter = 0;

            // Default error thrown if the loop ends without an object; it is replaced by the last
            // caught exception when the retries run out.
            Exception exception = new Exception("Unable to get the active object of " + appName);

            do
            {
                try
                {
                    this._helperMethods.SendItBack(appHandle);

                    this._user32.SetForegroundWindow(mainWindowHandle);

                    // Looks up the object registered under appName in the running object table; an
                    // exception from any of these three calls triggers a retry.
                    obj = (T)Marshal.GetActiveObject(appName);

                    isHwndMinimized = true;

                    break;
                }
                catch (Exception e)
                {
                    // counter starts at 0 and rises after each failure, so the seventh failure
                    // (counter 6) ends the loop: seven attempts with six one-second pauses.
                    if (counter > _countOfLaunch)
                    {
                        isHwndMinimized = false;
                        exception = e;
                        break;
                    }
                    else
                    {
                        counter++;

                        Thread.Sleep(TimeSpan.FromSeconds(1));
                    }
                }

            } while (true);

            // isHwndMinimized is set only on success, so false here means the retries were
            // exhausted.
            if (!isHwndMinimized)
            {
                throw exception;
            }

            return obj;
        }
    }
}
