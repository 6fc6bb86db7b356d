/*
 * Opens an image in full-screen view by running rundll32 against the photo viewer DLL through the
 * desktop process manager. It also works out which DLL path to use. GetApplicationDllPath tries
 * the Program Files copy first, then a fixed fallback path, and returns an empty string when
 * neither file exists.
 */
using System;
using System.IO;
using Surpass.Common.DesktopManagement;

namespace SecureClientCore.Utility
{
    public class PhotoViewerRunner : IPhotoViewerRunner
    {
        /// <summary>
        /// The photo viewer library Windows installs.
        /// </summary>
        private static class PhotoViewerDLL
        {
            /// <summary>
            /// ProgramFiles depends on process bitness, so a 32-bit process on 64-bit Windows looks
            /// under Program Files (x86).
            /// </summary>
            public static readonly string Path = System.IO.Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "Windows Photo Viewer", "PhotoViewer.dll");
        }

        private readonly IDesktopProcessManager _desktopProcessManager;

        public PhotoViewerRunner(IDesktopProcessManager desktopProcessManager)
        {
            _desktopProcessManager = desktopProcessManager;
        }

        public IProcess CreateProcess(string exePath, string filePath)
        {
            // Empty strings are rejected too, with the same ArgumentNullException as null.
            if (string.IsNullOrEmpty(exePath))
            {
                throw new ArgumentNullException(nameof(exePath));
            }

            if (string.IsNullOrEmpty(filePath))
            {
                throw new ArgumentNullException(nameof(filePath));
            }

            var processToken = "Launch";
            // Both paths are wrapped in quotes so that paths containing spaces stay single
            // arguments.
            var fileData = $"rundll32 \"{exePath}\" ImageView_Fullscreen \"{filePath}\"";

            var process = _desktopProcessManager.CreateProcess(processToken, fileData, null);
            process.DocId = filePath;
            return process;
        }

        public string GetApplicationDllPath()
        {
            if (File.Exists(PhotoViewerDLL.Path))
            {
                return PhotoViewerDLL.Path;
            }

            if (File.Exists(@"C:\Program Files (x86)\Common Files\Surpass\CBT\Host\Common\PhotoViewer.dll"))
            {
                return @"C:\Program Files (x86)\Common Files\Surpass\CBT\Host\Common\PhotoViewer.dll";
            }

            return string.Empty;
        }
    }
}
