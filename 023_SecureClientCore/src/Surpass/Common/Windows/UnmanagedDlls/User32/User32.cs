using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Surpass.Common.Windows.UnmanagedDlls.User32
{
    public class User32 : IUser32
    {
        public IntPtr GetThreadDesktop(uint threadId) => NativeMethods.GetThreadDesktop(threadId);

        public IntPtr CreateDesktop(string desktopName, IntPtr device, IntPtr deviceMode, int flags, uint desiredAccess, IntPtr securityAttributes)
            => NativeMethods.CreateDesktop(desktopName, device, deviceMode, flags, desiredAccess, securityAttributes);

        public bool CloseDesktop(IntPtr desktop) => NativeMethods.CloseDesktop(desktop);

        public bool SetThreadDesktop(IntPtr desktop) => NativeMethods.SetThreadDesktop(desktop);

        public bool SwitchDesktop(IntPtr desktop) => NativeMethods.SwitchDesktop(desktop);

        public IntPtr FindWindow(string lpClassName, string lpWindowName) => NativeMethods.FindWindow(lpClassName, lpWindowName);

        public IntPtr FindWindowEx(IntPtr parentHwnd, IntPtr childAfterHwnd, IntPtr className, string windowText)
            => NativeMethods.FindWindowEx(parentHwnd, childAfterHwnd, className, windowText);

        public bool EnableWindow(IntPtr hWnd, bool bEnable) => NativeMethods.EnableWindow(hWnd, bEnable);

        public bool ShowWindow(IntPtr hWnd, int nCmdShow) => NativeMethods.ShowWindow(hWnd, nCmdShow);

        public bool SetForegroundWindow(IntPtr hWnd) => NativeMethods.SetForegroundWindow(hWnd);

        public bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int x, int y, int cx, int cy, uint uFlags)
            => NativeMethods.SetWindowPos(hWnd, hWndInsertAfter, x, y, cx, cy, uFlags);

        public bool IsWindowVisible(IntPtr hWnd) => NativeMethods.IsWindowVisible(hWnd);

        public IntPtr GetDesktopWindow() => NativeMethods.GetDesktopWindow();

        public IntPtr GetSystemMenu(IntPtr hWnd, bool bRevert) => NativeMethods.GetSystemMenu(hWnd, bRevert);

        public bool EnableMenuItem(IntPtr hMenu, uint uIdEnableItem, uint uEnable) => NativeMethods.EnableMenuItem(hMenu, uIdEnableItem, uEnable);

        public int GetWindowLong(IntPtr hWnd, int nIndex) => NativeMethods.GetWindowLong(hWnd, nIndex);

        public int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong) => NativeMethods.SetWindowLong(hWnd, nIndex, dwNewLong);

        public bool GetWindowRect(IntPtr hWnd, out RECT lpRect) => NativeMethods.GetWindowRect(hWnd, out lpRect);

        public int GetWindowText(IntPtr hWnd, StringBuilder lpString, int nMaxCount) => NativeMethods.GetWindowText(hWnd, lpString, nMaxCount);

        public int GetWindowTextLength(IntPtr hWnd) => NativeMethods.GetWindowTextLength(hWnd);

        public int GetClassName(IntPtr hWnd, StringBuilder lpClassName, int nMaxCount) => NativeMethods.GetClassName(hWnd, lpClassName, nMaxCount);

        public int GetWindowThreadProcessId(IntPtr hWnd, out int lpdwProcessId) => NativeMethods.GetWindowThreadProcessId(hWnd, out lpdwProcessId);

        public int EnumWindows(CallBackPtr enumProc, int lParam) => NativeMethods.EnumWindows(enumProc, lParam);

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
            internal static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

            [DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
            internal static extern IntPtr FindWindowEx(IntPtr hwndParent, IntPtr hwndChildAfter, IntPtr lpszClass, string lpszWindow);

            [DllImport("user32.dll")]
            internal static extern bool EnableWindow(IntPtr hWnd, bool bEnable);

            [DllImport("user32.dll")]
            internal static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

            [DllImport("user32.dll")]
            internal static extern bool SetForegroundWindow(IntPtr hWnd);

            [DllImport("user32.dll", SetLastError = true)]
            internal static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int x, int y, int cx, int cy, uint uFlags);

            [DllImport("user32.dll")]
            internal static extern bool IsWindowVisible(IntPtr hWnd);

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

            [DllImport("user32.dll", SetLastError = true)]
            internal static extern bool GetWindowRect(IntPtr hWnd, out RECT lpRect);

            [DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
            internal static extern int GetWindowText(IntPtr hWnd, StringBuilder lpString, int nMaxCount);

            [DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
            internal static extern int GetWindowTextLength(IntPtr hWnd);

            [DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
            internal static extern int GetClassName(IntPtr hWnd, StringBuilder lpClassName, int nMaxCount);

            [DllImport("user32.dll", SetLastError = true)]
            internal static extern int GetWindowThreadProcessId(IntPtr hWnd, out int lpdwProcessId);

            [DllImport("user32.dll")]
            internal static extern int EnumWindows(CallBackPtr lpEnumFunc, int lParam);
        }
    }
}
