/*
 * Hides or shows the Windows taskbar and a second window found by a fixed class value, and
 * disables input to both while they are hidden.
 */
using System;
using System.Windows.Forms;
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

        public void Hide()
        {
            ToggleTaskBar(false);
        }

        public void Show()
        {
            ToggleTaskBar(true);
        }

        private void ToggleTaskBar(bool showTaskBar)
        {
            var taskBarHandle = _user32.FindWindow("Shell_TrayWnd", string.Empty);
            var startButtonHandle = IntPtr.Zero;
            
            _user32.EnableWindow(taskBarHandle, showTaskBar);
            // Convert.ToInt32 turns false into 0 and true into 1, which is passed as the
            // ShowWindow command.
            _user32.ShowWindow(taskBarHandle, Convert.ToInt32(showTaskBar));

            startButtonHandle = _user32.FindWindowEx(IntPtr.Zero, IntPtr.Zero, (IntPtr)0xC017, null);
            // The second window is changed only when it is found.
            if (startButtonHandle != IntPtr.Zero)
            {
                _user32.EnableWindow(startButtonHandle, showTaskBar);
                _user32.ShowWindow(startButtonHandle, Convert.ToInt32(showTaskBar));
            }
        }
    }
}
