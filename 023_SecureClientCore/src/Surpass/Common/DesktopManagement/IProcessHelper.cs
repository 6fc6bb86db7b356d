using System.Collections.Generic;
using System.Diagnostics;

namespace Surpass.Common.DesktopManagement
{
    public interface IProcessHelper
    {
        IProcess GetProcessById(int processId);
        Process GetRealProcessById(int processId);
        List<IProcess> GetRunningProcesses();
        IEnumerable<Process> FindProcess(string titleName);
        IProcess GetProcessByName(string name);
        bool IsProcessRunning(string name);
    }
}
