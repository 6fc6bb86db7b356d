// A stand-in for the CefSharp browser engine (not served): the WinForms helper the client calls.
using System;
using System.Windows.Forms;

namespace CefSharp.WinForms.Internals
{
    public static class ControlExtensions
    {
        /// <summary>Runs the action on the control's UI thread, at once when already on it.</summary>
        public static void InvokeOnUiThreadIfRequired(this Control control, Action action)
        {
            if (control.IsDisposed || control.Disposing)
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
