/*
 * Event data that pairs a monitored process's type with its name and main window title, which are
 * read from the private wrapped process on each access.
 */
namespace Surpass.Common.DesktopManagement
{
    public class MonitoredProcessEventArgs
    {
        private IProcess Process { get; set; }

        public MonitoredProcessEventArgs(IProcess process, MonitoredProcessType monitoredProcessType)
        {
            Process = process;
            MonitoredProcessType = monitoredProcessType;
        }

        public string ProcessName => Process.ProcessName;

        public string MainWindowTitle => Process.MainWindowTitle;

        public MonitoredProcessType MonitoredProcessType { get; private set; }
    }
}
