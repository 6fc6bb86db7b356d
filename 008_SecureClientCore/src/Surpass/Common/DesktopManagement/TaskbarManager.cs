/*
 * Hides or shows the Windows taskbar window, found by its Shell_TrayWnd class, by enabling or
 * disabling it and changing its visibility. A second window found through FindWindowEx gets the
 * same treatment when present.
 */
using System;
using Surpass.Common.Windows.UnmanagedDlls;

namespace Surpass.Common.DesktopManagement
{
    public class TaskbarManager : ITaskbarManager
    {
        private readonly IUser32 _user32;

        public TaskbarManager(IUser32 user32)
        {
            _user32 = user32;
        }

        /// <inheritdoc />
        public void Hide()
        {
            SetVisibility(false);
        }

        /// <inheritdoc />
        public void Show()
        {
            SetVisibility(true);
        }

        private void SetVisibility(bool show)
        {
            var taskbarHwnd = _user32.FindWindow("Shell_TrayWnd", string.Empty);
            _user32.EnableWindow(taskbarHwnd, show);
            // Convert.ToInt32 turns show into 1 and hide into 0 for the ShowWindow command.
            _user32.ShowWindow(taskbarHwnd, Convert.ToInt32(show));

            var sbHwnd = _user32.FindWindowEx(IntPtr.Zero, IntPtr.Zero, (IntPtr)0xC017, null);
            // The second window is changed only when it is found; otherwise it is skipped.
            if (sbHwnd != IntPtr.Zero)
            {
                _user32.EnableWindow(sbHwnd, show);
                _user32.ShowWindow(sbHwnd, Convert.ToInt32(show));
            }
        }
    }
}
