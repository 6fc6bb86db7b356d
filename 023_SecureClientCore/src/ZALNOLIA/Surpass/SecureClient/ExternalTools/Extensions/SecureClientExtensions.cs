using System.Windows.Forms;
using SecureClientCore;
using SecureClientCore.Utility;
using ZALNOLIA.Surpass.SecureClient.Enums;

namespace ZALNOLIA.Surpass.SecureClient.ExternalTools.Extensions
{
    public static class SecureClientExtensions
    {
        /// <summary>
        /// Puts the main window in or out of lockdown: locked it covers the screen above other
        /// windows with no frame, unlocked it is a normal window. A hard change (the lockDown request)
        /// is also recorded as the communications layer's locked mode; a soft one follows that mode.
        /// </summary>
        public static void LockdownModeSwitcher(Form form, IHelperMethods helperMethods, LockingMode mode, LockingState state, ICommunications communications)
        {
            if (form == null || form.IsDisposed)
            {
                return;
            }

            ControlExtensions.InvokeOnUiThreadIfRequired(form, () =>
            {
                bool locked = mode == LockingMode.Locked;
                form.TopMost = locked;
                form.FormBorderStyle = locked ? FormBorderStyle.None : FormBorderStyle.Sizable;
                form.WindowState = FormWindowState.Normal;
                form.WindowState = FormWindowState.Maximized;
            });

            if (state == LockingState.Hard && communications != null)
            {
                communications.IsLockedMode = mode == LockingMode.Locked;
            }
        }
    }
}
