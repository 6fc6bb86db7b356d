using System;
using System.Text;

namespace Surpass.Common.Windows.UnmanagedDlls
{
    public interface IUser32
    {
        IntPtr GetThreadDesktop(uint threadId);
        IntPtr CreateDesktop(string desktopName, IntPtr device, IntPtr deviceMode, int flags, uint desiredAccess, IntPtr securityAttributes);
        bool CloseDesktop(IntPtr desktop);
        bool SetThreadDesktop(IntPtr desktop);
        bool SwitchDesktop(IntPtr desktop);

        IntPtr FindWindow(string lpClassName, string lpWindowName);
        IntPtr FindWindowEx(IntPtr parentHwnd, IntPtr childAfterHwnd, IntPtr className, string windowText);
        bool EnableWindow(IntPtr hWnd, bool bEnable);
        bool ShowWindow(IntPtr hWnd, int nCmdShow);
        bool SetForegroundWindow(IntPtr hWnd);
        bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int x, int y, int cx, int cy, uint uFlags);
        bool IsWindowVisible(IntPtr hWnd);
        IntPtr GetDesktopWindow();

        IntPtr GetSystemMenu(IntPtr hWnd, bool bRevert);
        bool EnableMenuItem(IntPtr hMenu, uint uIdEnableItem, uint uEnable);
        int GetWindowLong(IntPtr hWnd, int nIndex);
        int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        bool GetWindowRect(IntPtr hWnd, out RECT lpRect);
        int GetWindowText(IntPtr hWnd, StringBuilder lpString, int nMaxCount);
        int GetWindowTextLength(IntPtr hWnd);
        int GetClassName(IntPtr hWnd, StringBuilder lpClassName, int nMaxCount);
        int GetWindowThreadProcessId(IntPtr hWnd, out int lpdwProcessId);
        int EnumWindows(CallBackPtr enumProc, int lParam);
    }
}
