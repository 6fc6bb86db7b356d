using System;
using System.Collections.Generic;

namespace Surpass.Common.DesktopManagement
{
    public interface IDesktopProcessManager
    {
        event EventHandler<MonitoredProcessEventArgs> ProcessStarted;
        event EventHandler<MonitoredProcessEventArgs> ProcessStopped;
        event EventHandler<Exception> UnhandledException;

        IProcess CreateProcess(string path, string args, string windowTitle = null);
        List<IProcess> GetLaunchedProcesses();
        IProcess GetProcessById(int processId);
        void KillLaunchedProcesses();
        void StartProcessMonitor();
        void StopProcessMonitor();
    }
}
