/*
 * Wraps process queries by id, name or window title, and lists processes that own a main window.
 * Most results come back as ProcessWrapper behind IProcess, but GetRealProcessById and FindProcess
 * return raw Process objects.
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

        public List<IProcess> GetRunningProcesses()
        {
            var process = Process.GetProcesses();
            var processList = new List<IProcess>();
            var index = 0;
            while (index < process.Length)
            {
                var p = process[index];
                // Processes without a main window handle are left out of the list.
                if (p.MainWindowHandle != IntPtr.Zero)
                {
                    processList.Add(new ProcessWrapper(p));
                }

                index++;
            }

            return processList;
        }

        public IEnumerable<Process> FindProcess(string titleName)
        {
            // The filter is lazy and runs when enumerated; the match is a case-sensitive substring
            // test on the title.
            return Process.GetProcesses().Where(a => a.MainWindowTitle.Contains(titleName));
        }

        public IProcess GetProcessByName(string name)
        {
            var processCollection = Process.GetProcessesByName(name);
            // When several processes share the name, the one started most recently wins; no match
            // gives null.
            var latest = processCollection.OrderByDescending(a => a.StartTime).FirstOrDefault();
            return latest == null ? null : new ProcessWrapper(latest);
        }

        public bool IsProcessRunning(string name)
        {
            var processCollection = Process.GetProcessesByName(name);
            return processCollection.Any(a => a.HasExited == false);
        }
    }
}
