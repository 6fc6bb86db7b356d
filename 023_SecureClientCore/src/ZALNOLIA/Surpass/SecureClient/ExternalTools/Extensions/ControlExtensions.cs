using System;
using System.Windows.Forms;

namespace ZALNOLIA.Surpass.SecureClient.ExternalTools.Extensions
{
    public static class ControlExtensions
    {
        /// <summary>
        /// Runs the action on the control's UI thread (at once when already on it). A control that is
        /// disposed, or whose window is not made while the call comes from another thread, is left alone.
        /// </summary>
        public static void InvokeOnUiThreadIfRequired(this Control control, Action action)
        {
            if (control == null || control.IsDisposed || control.Disposing)
            {
                return;
            }

            if (control.InvokeRequired)
            {
                control.BeginInvoke(action);
            }
            else
            {
                action();
            }
        }
    }
}
