using System;
using System.Windows.Forms;

namespace Surpass.Common.CustomEditors.CustomEditorForm.Extensions
{
    public static class FormExtensions
    {
        /// <summary>
        /// Value 1 makes the window appear black in screen captures.
        /// </summary>
        private static readonly int DisplayAffinityMonitor = 1;
        [System.Runtime.InteropServices.DllImport("user32.dll")]
        public static extern bool SetWindowDisplayAffinity(IntPtr hwnd, int displayAffinity);

        /// <summary>
        /// Does nothing for a null or disposed form; reading Handle creates the window if it does
        /// not exist yet.
        /// </summary>
        public static void DisableRecording(this Form form)
        {
            if (form == null || form.IsDisposed)
                return;
            try
            {
                SetWindowDisplayAffinity(form.Handle, DisplayAffinityMonitor);
            }
            catch (Exception exception) when ((exception is EntryPointNotFoundException || exception is DllNotFoundException)
                                              && Environment.OSVersion.Platform != PlatformID.Win32NT)
            {
                // Display affinity is Windows' own: off Windows (Mono on X11) user32 has no such
                // entry and there is no capture to block, so the form goes on loading.
            }
        }
    }
}
