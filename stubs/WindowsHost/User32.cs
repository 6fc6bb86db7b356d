// Stand-in for the Windows host's user32.dll, written from its callers: the secure client's
// Surpass.Common.Windows.UnmanagedDlls.User32 wrapper (CHelperMethods' window calls) and 020's lock-down
// (keyboard hook, task bar). On Windows under the .NET Framework it hands every call on to user32.
// Elsewhere the only windows are the program's own Windows Forms: a call on one of their handles is done
// through the Form (shown, hidden, raised, kept on top, enabled, moved), any other handle is answered as
// user32 answers a handle that is no window (0 / FALSE). No hook can be set here, so SetWindowsHookEx
// answers NULL as user32 does when it can't set one.
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

namespace WindowsHost
{
    public static class User32
    {
        private const int SW_HIDE = 0, SW_SHOWMINIMIZED = 2, SW_MAXIMIZE = 3, SW_MINIMIZE = 6, SW_SHOWMINNOACTIVE = 7, SW_RESTORE = 9;
        private const uint SWP_NOSIZE = 0x1, SWP_NOMOVE = 0x2, SWP_NOZORDER = 0x4, SWP_SHOWWINDOW = 0x40, SWP_HIDEWINDOW = 0x80;
        private static readonly IntPtr HWND_BOTTOM = new IntPtr(1), HWND_TOPMOST = new IntPtr(-1), HWND_NOTOPMOST = new IntPtr(-2);

        /// <summary>Nonzero (true) when the window was visible before.</summary>
        public static bool ShowWindow(IntPtr hWnd, int nCmdShow)
        {
            if (Host.IsWindows) return NativeMethods.ShowWindow(hWnd, nCmdShow);
            return OnControl(hWnd, control =>
            {
                bool wasVisible = control.Visible;
                var form = control as Form;
                if (nCmdShow == SW_HIDE)
                {
                    control.Hide();
                    return wasVisible;
                }
                if (form != null)
                {
                    if (nCmdShow == SW_SHOWMINIMIZED || nCmdShow == SW_MINIMIZE || nCmdShow == SW_SHOWMINNOACTIVE) form.WindowState = FormWindowState.Minimized;
                    else if (nCmdShow == SW_MAXIMIZE) form.WindowState = FormWindowState.Maximized;
                    else if (nCmdShow == SW_RESTORE && form.WindowState == FormWindowState.Minimized) form.WindowState = FormWindowState.Normal;
                }
                if (!wasVisible) control.Show();
                return wasVisible;
            });
        }

        public static bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int x, int y, int cx, int cy, uint uFlags)
        {
            if (Host.IsWindows) return NativeMethods.SetWindowPos(hWnd, hWndInsertAfter, x, y, cx, cy, uFlags);
            return OnControl(hWnd, control =>
            {
                var form = control as Form;
                if ((uFlags & SWP_NOMOVE) == 0) control.Location = new System.Drawing.Point(x, y);
                if ((uFlags & SWP_NOSIZE) == 0) control.Size = new System.Drawing.Size(cx, cy);
                if ((uFlags & SWP_NOZORDER) == 0)
                {
                    if (form != null && (hWndInsertAfter == HWND_TOPMOST || hWndInsertAfter == HWND_NOTOPMOST)) form.TopMost = hWndInsertAfter == HWND_TOPMOST;
                    else if (hWndInsertAfter == HWND_BOTTOM) control.SendToBack();
                    else control.BringToFront();
                }
                if ((uFlags & SWP_SHOWWINDOW) != 0 && !control.Visible) control.Show();
                if ((uFlags & SWP_HIDEWINDOW) != 0) control.Hide();
                return true;
            });
        }

        public static bool SetForegroundWindow(IntPtr hWnd)
        {
            if (Host.IsWindows) return NativeMethods.SetForegroundWindow(hWnd);
            return OnControl(hWnd, control =>
            {
                (control as Form)?.Activate();
                return control is Form;
            });
        }

        public static bool IsWindowVisible(IntPtr hWnd)
        {
            if (Host.IsWindows) return NativeMethods.IsWindowVisible(hWnd);
            return OnControl(hWnd, control => control.Visible);
        }

        /// <summary>Nonzero (true) when the window was disabled before.</summary>
        public static bool EnableWindow(IntPtr hWnd, bool bEnable)
        {
            if (Host.IsWindows) return NativeMethods.EnableWindow(hWnd, bEnable);
            return OnControl(hWnd, control =>
            {
                bool wasDisabled = !control.Enabled;
                control.Enabled = bEnable;
                return wasDisabled;
            });
        }

        /// <summary>Off Windows only the program's own forms can be found, by their title.</summary>
        public static IntPtr FindWindow(string lpClassName, string lpWindowName)
        {
            if (Host.IsWindows) return NativeMethods.FindWindow(lpClassName, lpWindowName);
            if (lpClassName != null || lpWindowName == null) return IntPtr.Zero;
            return OpenForms().Where(f => f.Text == lpWindowName).Select(f => f.Handle).FirstOrDefault();
        }

        /// <summary>The callers look for a window class of the Windows shell: none is here.</summary>
        public static IntPtr FindWindowEx(IntPtr parentHwnd, IntPtr childAfterHwnd, IntPtr className, string windowText)
        {
            return Host.IsWindows ? NativeMethods.FindWindowEx(parentHwnd, childAfterHwnd, className, windowText) : IntPtr.Zero;
        }

        /// <summary>
        /// The top-level windows, topmost first: off Windows the program's own open forms, those kept on top first,
        /// then the newest first (Windows Forms keeps no z-order to read).
        /// </summary>
        public static int EnumWindows(Func<IntPtr, bool> callback)
        {
            if (Host.IsWindows) return NativeMethods.EnumWindows((hwnd, lParam) => callback(hwnd), IntPtr.Zero) ? 1 : 0;
            foreach (IntPtr handle in OpenForms().Reverse().OrderByDescending(f => f.TopMost).Select(f => f.Handle).ToList())
            {
                if (!callback(handle)) break;
            }
            return 1;
        }

        /// <summary>The creating thread's id and the owning process id. Off Windows the forms are this process's, made on its UI thread.</summary>
        public static int GetWindowThreadProcessId(IntPtr hWnd, out int lpdwProcessId)
        {
            if (Host.IsWindows) return NativeMethods.GetWindowThreadProcessId(hWnd, out lpdwProcessId);
            int processId = 0;
            int threadId = OnControl(hWnd, control =>
            {
                processId = System.Diagnostics.Process.GetCurrentProcess().Id;
                return System.Threading.Thread.CurrentThread.ManagedThreadId;
            });
            lpdwProcessId = processId;
            return threadId;
        }

        public static int GetWindowTextLength(IntPtr hWnd)
        {
            if (Host.IsWindows) return NativeMethods.GetWindowTextLength(hWnd);
            return OnControl(hWnd, control => control.Text.Length);
        }

        public static int GetWindowText(IntPtr hWnd, StringBuilder lpString, int nMaxCount)
        {
            if (Host.IsWindows) return NativeMethods.GetWindowText(hWnd, lpString, nMaxCount);
            string text = OnControl(hWnd, control => control.Text) ?? string.Empty;
            lpString.Clear().Append(text.Substring(0, Math.Min(text.Length, Math.Max(nMaxCount - 1, 0))));
            return lpString.Length;
        }

        public static bool GetWindowRect(IntPtr hWnd, out int left, out int top, out int right, out int bottom)
        {
            left = top = right = bottom = 0;
            if (Host.IsWindows)
            {
                var native = new int[4];
                bool got = NativeMethods.GetWindowRect(hWnd, native);
                left = native[0]; top = native[1]; right = native[2]; bottom = native[3];
                return got;
            }
            System.Drawing.Rectangle bounds = OnControl(hWnd, control => control.RectangleToScreen(new System.Drawing.Rectangle(System.Drawing.Point.Empty, control.Size)));
            left = bounds.Left; top = bounds.Top; right = bounds.Right; bottom = bounds.Bottom;
            return !bounds.IsEmpty;
        }

        /// <summary>Off Windows no window class is registered with the host: 0, as for a handle that is no window.</summary>
        public static int GetClassName(IntPtr hWnd, StringBuilder lpClassName, int nMaxCount)
        {
            return Host.IsWindows ? NativeMethods.GetClassName(hWnd, lpClassName, nMaxCount) : 0;
        }

        /// <summary>The hook handle, or zero: no hook can be set off Windows.</summary>
        public static IntPtr SetWindowsHookEx(int idHook, Delegate lpfn, IntPtr hMod, int dwThreadId)
        {
            return Host.IsWindows ? NativeMethods.SetWindowsHookEx(idHook, Marshal.GetFunctionPointerForDelegate(lpfn), hMod, dwThreadId) : IntPtr.Zero;
        }

        public static bool UnhookWindowsHookEx(IntPtr hhk)
        {
            return Host.IsWindows && NativeMethods.UnhookWindowsHookEx(hhk);
        }

        /// <summary>Off Windows there is no system parameter to set: FALSE, as for an action user32 doesn't serve.</summary>
        public static bool SystemParametersInfo(int uiAction, int uiParam, ref int pvParam, int fWinIni)
        {
            return Host.IsWindows && NativeMethods.SystemParametersInfo(uiAction, uiParam, ref pvParam, fWinIni);
        }

        private static Form[] OpenForms()
        {
            return Application.OpenForms.Cast<Form>().Where(f => f.IsHandleCreated).ToArray();
        }

        /// <summary>Runs the action on the control's UI thread when the handle is one of the program's; default(T) otherwise.</summary>
        private static T OnControl<T>(IntPtr hWnd, Func<Control, T> action)
        {
            Control control = hWnd == IntPtr.Zero ? null : Control.FromHandle(hWnd);
            if (control == null || control.IsDisposed) return default(T);
            return control.InvokeRequired ? (T)control.Invoke(action, control) : action(control);
        }

        private static class NativeMethods
        {
            internal delegate bool EnumWindowsProc(IntPtr hWnd, IntPtr lParam);

            [DllImport("user32.dll")]
            internal static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

            [DllImport("user32.dll", SetLastError = true)]
            internal static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int x, int y, int cx, int cy, uint uFlags);

            [DllImport("user32.dll")]
            internal static extern bool SetForegroundWindow(IntPtr hWnd);

            [DllImport("user32.dll")]
            internal static extern bool IsWindowVisible(IntPtr hWnd);

            [DllImport("user32.dll")]
            internal static extern bool EnableWindow(IntPtr hWnd, bool bEnable);

            [DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
            internal static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

            [DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
            internal static extern IntPtr FindWindowEx(IntPtr hwndParent, IntPtr hwndChildAfter, IntPtr lpszClass, string lpszWindow);

            [DllImport("user32.dll")]
            internal static extern bool EnumWindows(EnumWindowsProc lpEnumFunc, IntPtr lParam);

            [DllImport("user32.dll", SetLastError = true)]
            internal static extern int GetWindowThreadProcessId(IntPtr hWnd, out int lpdwProcessId);

            [DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
            internal static extern int GetWindowTextLength(IntPtr hWnd);

            [DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
            internal static extern int GetWindowText(IntPtr hWnd, StringBuilder lpString, int nMaxCount);

            [DllImport("user32.dll", SetLastError = true)]
            internal static extern bool GetWindowRect(IntPtr hWnd, [Out] int[] lpRect);

            [DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
            internal static extern int GetClassName(IntPtr hWnd, StringBuilder lpClassName, int nMaxCount);

            [DllImport("user32.dll", SetLastError = true)]
            internal static extern IntPtr SetWindowsHookEx(int idHook, IntPtr lpfn, IntPtr hMod, int dwThreadId);

            [DllImport("user32.dll", SetLastError = true)]
            internal static extern bool UnhookWindowsHookEx(IntPtr hhk);

            [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
            internal static extern bool SystemParametersInfo(int uiAction, int uiParam, ref int pvParam, int fWinIni);
        }
    }
}
