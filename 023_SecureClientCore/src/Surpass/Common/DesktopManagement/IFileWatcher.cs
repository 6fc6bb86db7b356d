using System;

namespace Surpass.Common.DesktopManagement
{
    public interface IFileWatcher
    {
        void CheckFileModificationAndRunAction(string filePath, Action<string, bool, bool> uploadSecureFileAttach, int timeInterval);
        void Stop();
    }
}
