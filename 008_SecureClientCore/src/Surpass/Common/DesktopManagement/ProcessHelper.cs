/*
 * Looks up processes through System.Diagnostics.Process. Most methods hand them back wrapped in
 * ProcessWrapper so callers see IProcess, while GetRealProcessById and FindProcess return raw
 * Process objects.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Surpass.Common.DesktopManagement
{
    public class ProcessHelper : IProcessHelper
    {
        public IProcess GetProcessById(int processId)
        {
            return new ProcessWrapper(Process.GetProcessById(processId));
        }

        public Process GetRealProcessById(int processId)
        {
            return Process.GetProcessById(processId);
        }

        /// <inheritdoc />
        public List<IProcess> GetRunningProcesses()
        {
            Process[] processList = Process.GetProcesses();
            List<IProcess> processesWithTitle = new List<IProcess>();


            for (int i = 0; i < processList.Length; i++)
            {
                Process cProcess = processList[i];

                // A zero main window handle means the process has no main window, so those
                // processes are left out.
                if (cProcess.MainWindowHandle != IntPtr.Zero)
                {
                    processesWithTitle.Add(new ProcessWrapper(cProcess));
                }
            }

            return processesWithTitle;
        }

        public IEnumerable<Process> FindProcess(string titleName)
        {
            // GetProcesses runs when this line executes, but the case-sensitive title filter is
            // deferred until the result is enumerated.
            return from a in Process.GetProcesses()
                   where a.MainWindowTitle.Contains(titleName)
                   select a;
        }

        /// <inheritdoc />
        public IProcess GetProcessByName(string name)
        {
            var processes = Process.GetProcessesByName(name);
            // The newest start time wins: of two same-named processes, the one started later is
            // wrapped. With none running, the method returns null.
            var latest = processes.OrderByDescending(a => a.StartTime).FirstOrDefault();
            return latest == null ? null : new ProcessWrapper(latest);
        }

        /// <inheritdoc />
        public bool IsProcessRunning(string name)
        {
            var processes = Process.GetProcessesByName(name);
            return processes.Any(p => p.HasExited == false);
        }
    }
}
