/*
 * Wraps an existing Process so it can be killed and disposed through one owner, and finds a
 * process's parent through Windows performance counters. The inherited Process part is never
 * started; Kill and Dispose act on the wrapped instance. ParentProcess maps the process ID to a
 * "Process" counter instance name, reads that instance's creating-process ID, and resolves it back
 * to a Process.
 */
using System.Diagnostics;
using System.Globalization;

namespace ProcessInvigilation
{
    using System;

    using SecureClientCore.Logging;

    public class ExtendedProcess : Process, IDisposable
    {
        /// <summary>
        /// Wrapped process; Kill and Dispose act on it, not on inherited base state.
        /// </summary>
        private readonly Process _context;

        public ExtendedProcess(Process process)
        {
            _context = process;
        }

        private ExtendedProcess()
        {
        }

        ~ExtendedProcess()
        {
            this.Dispose(false);
        }

        public string FilePath { get; set; }

        public string ApplicationName { get; set; }

        public Process UnderlyingProcess => this._context;

        public Process ParentProcess => GetParentProcess(this._context);

        public new void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Declared with new, so it runs only through an ExtendedProcess-typed reference.
        /// </summary>
        public new void Kill()
        {
            this._context.Kill();
        }

        /// <summary>
        /// Releases the wrapped process only on explicit disposal; the finalizer path returns at
        /// once.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!disposing)
            {
                return;
            }

            if (this._context != null)
            {
                this._context.Dispose();
            }
        }

        private static string GetParentProcessName(int id)
        {
            var process = GetProcessById(id);
            string processName = process.ProcessName;

            var processes = GetProcessesByName(processName);

            string instanceName = null;

            for (int i = 0; i < processes.Length; i++)
            {
                // Same-named processes get counter instances "name", "name#1", "name#2"; with
                // three instances and the ID matching the second, "name#1" is returned.
                instanceName = i == 0 ? processName : string.Format(CultureInfo.CurrentCulture, "{0}#{1}", processName, i);
                using (PerformanceCounter performanceCounter = new PerformanceCounter("Process", "ID Process", instanceName))
                {
                    if ((int)performanceCounter.NextValue() == id)
                    {
                        return instanceName;
                    }
                }
            }

            // Without a match this is the last name tried, or null if no process has that name.
            return instanceName;
        }

        private static Process GetProcessById(string parentProcessName)
        {
            using (var parentProcessId =
                new PerformanceCounter("Process", "Creating Process ID", parentProcessName))
            {
                var processToReturn = Process.GetProcessById((int)parentProcessId.NextValue());

                return processToReturn;
            }
        }

        private static Process GetParentProcess(Process process)
        {
            Process processToReturn = null;
            try
            {
                processToReturn = GetProcessById(GetParentProcessName(process.Id));
            }
            catch (Exception exception)
            {
                // Failures are logged and leave ParentProcess null.
                Logger.GetInstance().LogException(exception, "ExtendedProcess - GetParentProcess", LogType.Error.ToString(), (int)LogType.Error);
            }

            return processToReturn;
        }
    }
}
