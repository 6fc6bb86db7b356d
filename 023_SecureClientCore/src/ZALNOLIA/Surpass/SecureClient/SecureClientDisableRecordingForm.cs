using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using SecureClientCore.Logging;
using ZALNOLIA.Surpass.SecureClient.Utility;

namespace ZALNOLIA.Surpass.SecureClient
{
    /// <summary>
    /// The base of the client's windows: once its window is made it is shut out of screen captures
    /// and recordings (shown black in them), unless screen capturing is allowed in the settings.
    /// </summary>
    public class SecureClientDisableRecordingForm : Form
    {
        /// <summary>
        /// Value 1 makes the window appear black in screen captures.
        /// </summary>
        private const int DisplayAffinityMonitor = 1;

        [DllImport("user32.dll")]
        private static extern bool SetWindowDisplayAffinity(IntPtr hwnd, int displayAffinity);

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);

            if (DesignMode || new EnableScreenCapturingHelper().CanCaptureScreen())
            {
                return;
            }

            DisableRecording();
        }

        private void DisableRecording()
        {
            try
            {
                SetWindowDisplayAffinity(Handle, DisplayAffinityMonitor);
            }
            catch (Exception ex) when (ex is DllNotFoundException || ex is EntryPointNotFoundException)
            {
                // The host has no window display affinity (not Windows): nothing can keep the window
                // out of captures here.
                Logger.GetInstance().LogWarning(nameof(SecureClientDisableRecordingForm), "Window display affinity is not available on this host: " + ex.Message, string.Empty, 0);
            }
        }
    }
}
