using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Surpass.Common.Windows.UnmanagedDlls.User32
{
    /// <summary>
    /// user32.dll: the window calls go through the host (WindowsHost.User32); the desktop, menu and style calls go to user32.
    /// </summary>
    public class User32 : IUser32
    {
        public IntPtr GetThreadDesktop(uint threadId) => NativeMethods.GetThreadDesktop(threadId);

        public IntPtr CreateDesktop(string desktopName, IntPtr device, IntPtr deviceMode, int flags, uint desiredAccess, IntPtr securityAttributes)
            => NativeMethods.CreateDesktop(desktopName, device, deviceMode, flags, desiredAccess, securityAttributes);

        public bool CloseDesktop(IntPtr desktop) => NativeMethods.CloseDesktop(desktop);

        public bool SetThreadDesktop(IntPtr desktop) => NativeMethods.SetThreadDesktop(desktop);

        public bool SwitchDesktop(IntPtr desktop) => NativeMethods.SwitchDesktop(desktop);

        public IntPtr FindWindow(string lpClassName, string lpWindowName) => WindowsHost.User32.FindWindow(lpClassName, lpWindowName);

        public IntPtr FindWindowEx(IntPtr parentHwnd, IntPtr childAfterHwnd, IntPtr className, string windowText)
            => NativeMethods.FindWindowEx(parentHwnd, childAfterHwnd, className, windowText);

        public bool EnableWindow(IntPtr hWnd, bool bEnable) => WindowsHost.User32.EnableWindow(hWnd, bEnable);

        public bool ShowWindow(IntPtr hWnd, int nCmdShow) => WindowsHost.User32.ShowWindow(hWnd, nCmdShow);

        public bool SetForegroundWindow(IntPtr hWnd) => WindowsHost.User32.SetForegroundWindow(hWnd);

        public bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int x, int y, int cx, int cy, uint uFlags)
            => WindowsHost.User32.SetWindowPos(hWnd, hWndInsertAfter, x, y, cx, cy, uFlags);

        public bool IsWindowVisible(IntPtr hWnd) => WindowsHost.User32.IsWindowVisible(hWnd);

        public IntPtr GetDesktopWindow() => NativeMethods.GetDesktopWindow();

        public IntPtr GetSystemMenu(IntPtr hWnd, bool bRevert) => NativeMethods.GetSystemMenu(hWnd, bRevert);

        public bool EnableMenuItem(IntPtr hMenu, uint uIdEnableItem, uint uEnable) => NativeMethods.EnableMenuItem(hMenu, uIdEnableItem, uEnable);

        public int GetWindowLong(IntPtr hWnd, int nIndex) => NativeMethods.GetWindowLong(hWnd, nIndex);

        public int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong) => NativeMethods.SetWindowLong(hWnd, nIndex, dwNewLong);

        public bool GetWindowRect(IntPtr hWnd, out RECT lpRect)
            => WindowsHost.User32.GetWindowRect(hWnd, out lpRect.Left, out lpRect.Top, out lpRect.Right, out lpRect.Bottom);

        public int GetWindowText(IntPtr hWnd, StringBuilder lpString, int nMaxCount) => WindowsHost.User32.GetWindowText(hWnd, lpString, nMaxCount);

        public int GetWindowTextLength(IntPtr hWnd) => WindowsHost.User32.GetWindowTextLength(hWnd);

        public int GetClassName(IntPtr hWnd, StringBuilder lpClassName, int nMaxCount) => WindowsHost.User32.GetClassName(hWnd, lpClassName, nMaxCount);

        public int GetWindowThreadProcessId(IntPtr hWnd, out int lpdwProcessId) => WindowsHost.User32.GetWindowThreadProcessId(hWnd, out lpdwProcessId);

        public int EnumWindows(CallBackPtr enumProc, int lParam) => WindowsHost.User32.EnumWindows(hWnd => enumProc(hWnd.ToInt32(), lParam));

        private static class NativeMethods
        {
            [DllImport("user32.dll", SetLastError = true)]
            internal static extern IntPtr GetThreadDesktop(uint dwThreadId);

            [DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
            internal static extern IntPtr CreateDesktop(string lpszDesktop, IntPtr lpszDevice, IntPtr pDevmode, int dwFlags, uint dwDesiredAccess, IntPtr lpsa);

            [DllImport("user32.dll", SetLastError = true)]
            internal static extern bool CloseDesktop(IntPtr hDesktop);

            [DllImport("user32.dll", SetLastError = true)]
            internal static extern bool SetThreadDesktop(IntPtr hDesktop);

            [DllImport("user32.dll", SetLastError = true)]
            internal static extern bool SwitchDesktop(IntPtr hDesktop);

            [DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
            internal static extern IntPtr FindWindowEx(IntPtr hwndParent, IntPtr hwndChildAfter, IntPtr lpszClass, string lpszWindow);

            [DllImport("user32.dll")]
            internal static extern IntPtr GetDesktopWindow();

            [DllImport("user32.dll")]
            internal static extern IntPtr GetSystemMenu(IntPtr hWnd, bool bRevert);

            [DllImport("user32.dll")]
            internal static extern bool EnableMenuItem(IntPtr hMenu, uint uIDEnableItem, uint uEnable);

            [DllImport("user32.dll", SetLastError = true)]
            internal static extern int GetWindowLong(IntPtr hWnd, int nIndex);

            [DllImport("user32.dll", SetLastError = true)]
            internal static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);
        }
    }
}
