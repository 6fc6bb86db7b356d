/*
 * Launches a file viewer as a desktop process and finds out which viewer DLL is installed.
 * CreateProcess starts cmd.exe through the injected process manager and tags the returned process
 * with the file path. GetApplicationDllPath checks two fixed install paths in order.
 */
using System;
using System.IO;
using Surpass.Common.DesktopManagement;

namespace SecureClientCore.Utility
{
    public class PhotoViewerRunner : IPhotoViewerRunner
    {
        private readonly IDesktopProcessManager _desktopProcessManager;

        public PhotoViewerRunner(IDesktopProcessManager desktopProcessManager)
        {
            _desktopProcessManager = desktopProcessManager;
        }

        public IProcess CreateProcess(string exePath, string filePath)
        {
            if (string.IsNullOrEmpty(exePath)) throw new ArgumentNullException(nameof(exePath));
            if (string.IsNullOrEmpty(filePath)) throw new ArgumentNullException(nameof(filePath));

            var application = @"C:\Windows\System32\cmd.exe";
            // For example, exePath C:\v\app.exe and filePath a.jpg give: -ID_CMD "C:\v\app.exe"
            // a.jpg.
            var arguments = string.Format("-ID_CMD \"{0}\" {1}", exePath, filePath);

            var process = _desktopProcessManager.CreateProcess(application, arguments, null);
            // Records the file path as DocId on the returned process.
            process.DocId = filePath;
            return process;
        }

        public string GetApplicationDllPath()
        {
            // The HTML viewer DLL wins when both DLLs are present.
            if (File.Exists(@"C:\Surpass\APP\Surpass.Application.Html.Viewer.dll"))
            {
                return @"C:\Surpass\APP\Surpass.Application.Html.Viewer.dll";
            }
            else if (File.Exists(@"C:\Surpass\APP\Surpass.Application.PhotoViewer.dll"))
            {
                return @"C:\Surpass\APP\Surpass.Application.PhotoViewer.dll";
            }

            // Empty, not null, when neither DLL exists.
            return string.Empty;
        }

    }
}
