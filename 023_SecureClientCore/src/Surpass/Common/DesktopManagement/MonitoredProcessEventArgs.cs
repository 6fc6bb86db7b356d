/*
 * Passes a monitored process and its type to event handlers, exposing only the process's name and
 * main window title.
 */
namespace Surpass.Common.DesktopManagement
{
    public class MonitoredProcessEventArgs
    {
        public MonitoredProcessEventArgs(IProcess process, MonitoredProcessType monitoredProcessType)
        {
            Process = process;
            MonitoredProcessType = monitoredProcessType;
        }

        /// <summary>
        /// Both values are read through the wrapped process on each access.
        /// </summary>
        public string ProcessName => Process.ProcessName;
        public string MainWindowTitle => Process.MainWindowTitle;
        public MonitoredProcessType MonitoredProcessType { get; private set; }

        private IProcess Process { get; set; }
    }
}
