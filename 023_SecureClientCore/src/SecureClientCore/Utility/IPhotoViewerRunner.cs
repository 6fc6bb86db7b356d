/*
 * Starts a viewer process for a file and reports where the application DLL lives.
 */
using Surpass.Common.DesktopManagement;

namespace SecureClientCore.Utility
{
    /// <summary>
    /// interface for PhotoViewerRunner
    /// </summary>
    public interface IPhotoViewerRunner
    {
        IProcess CreateProcess(string exePath, string filePath);

        string GetApplicationDllPath();
    }
}
