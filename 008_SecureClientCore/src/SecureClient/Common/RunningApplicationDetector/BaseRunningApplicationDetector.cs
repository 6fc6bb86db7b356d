/*
 * Detects whether an application is running by finding one root window handle and then enumerating
 * its child windows through User32. IsAppRunning is a template method: subclasses supply
 * FindWindowHandle, which picks the root window, and EnumChildProc, which inspects each child. The
 * subclasses here get the root either from a fixed handle or by looking up a class name. A root
 * handle of 0 means no window was found, so IsAppRunning returns false without enumerating.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace SecureClient.Common.RunningApplicationDetector
{
    public abstract class BaseRunningApplicationDetector
    {
        private const int MaxClassNameLength = 128;
        protected delegate bool EnumChildCallback(int hwnd, ref int lParam);
        /// <summary>
        /// Holds the callback delegate in a field so it stays reachable from the instance while
        /// native code calls back into it.
        /// </summary>
        private EnumChildCallback _callback;

        [DllImport("User32.dll", CharSet = CharSet.Unicode)]
        protected static extern int FindWindowEx(
            int hwndParent,
            int hwndChildAfter,
            string lpszClass,
            int handleToWindow
        );

        [DllImport("User32.dll")]
        protected static extern bool EnumChildWindows(int hWndParent, EnumChildCallback lpEnumFunc, ref int lParam);

        [DllImport("User32.dll",  CharSet = CharSet.Unicode)]
        protected static extern int GetClassName(int hWnd, StringBuilder lpClassName, int nMaxCount);

        public bool IsAppRunning()
        {
            var rootHwnd = FindWindowHandle();
            if (rootHwnd == 0)
            {
                return false;
            }
            // The counter starts at 0, so the result is true only if a callback wrote a nonzero
            // value through lParam during enumeration.
            var numChildren = 0;
            _callback = EnumChildProc;
            
            EnumChildWindows(rootHwnd, _callback, ref numChildren);
            return numChildren > 0;
        }

        protected abstract  bool EnumChildProc(int hwndChild, ref int lParam);
        protected abstract int FindWindowHandle();

        protected static string GetClassName(int handle)
        {
            var buf = new StringBuilder(MaxClassNameLength);
            // The buffer holds 128 characters, so GetClassName cuts off longer class names and
            // comparisons see only the truncated text.
            GetClassName(handle, buf, MaxClassNameLength);
            return buf.ToString();
        }
    }

    public abstract class RunningApplicationDetectorByClassHandle : BaseRunningApplicationDetector
    {
        private readonly int _handle;

        protected RunningApplicationDetectorByClassHandle(int handle)
        {
            // Zero is rejected because IsAppRunning treats a root handle of 0 as "application not
            // running".
            if (handle == 0)
            {
                throw new ArgumentException(@"The handle could not be 0.", nameof(handle));
            }
            _handle = handle;
        }
        
        protected override int FindWindowHandle() => _handle;
    }

    public abstract class RunningApplicationDetectorByClassName : BaseRunningApplicationDetector
    {
        protected abstract string AppClassName { get; }

        protected override int FindWindowHandle()
        {
            // Searches top-level windows (parent 0, starting from the first) by class name only.
            // It returns 0 when none matches.
            return FindWindowEx(0, 0, AppClassName, 0);
        }
    }
}
