using System;
using ProcessAttachmentTypeEnum = Surpass.Common.DesktopManagement.LockDownTypeEnum.AttachmentTypeEnum;

namespace Surpass.Common.DesktopManagement
{
    public interface IProcess
    {
        event EventHandler Exited;
        event EventHandler<Exception> UnhandledException;

        ProcessAttachmentTypeEnum ProcessAttachmentType { get; }
        bool HasExited { get; }
        IntPtr MainWindowHandle { get; }
        string MainWindowTitle { get; }
        string ProcessName { get; }
        string ApplicationName { get; }
        bool EnableRaisingEvents { get; set; }
        string DocId { get; set; }
        bool RequiresSaveOnExit { get; set; }
        bool IsExiting { get; }
        int Id { get; }
        int ExitCode { get; }

        void Kill();
        void WaitForExit();
        void Refresh();
        bool WaitForInputIdle();
        bool WaitForInputIdle(int timeout);
        void BringToFront(IntPtr handle, IntPtr ownerHandle, Func<IntPtr, IntPtr, bool, bool> bringToFront);
        void Watch(string filePath, Action<string, bool, bool> watchingAction, int timeInterval);
        void StopFileWatcher();
        void Save();
        void Close();
    }
}
