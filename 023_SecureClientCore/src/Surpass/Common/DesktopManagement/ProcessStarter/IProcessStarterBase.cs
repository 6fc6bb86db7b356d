using System.Diagnostics;

namespace Surpass.Common.DesktopManagement.ProcessStarter
{
    public interface IProcessStarterBase
    {
        IProcess CreateProcess(string path, string args, string windowTitle);
        IProcess Create(Process process);
    }
}
