using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace SecureClient.Tests
{
    /// <summary>
    /// The titles of the windows on the X display (DISPLAY, Xvfb under xvfb-run): how a test sees the message
    /// boxes of a program it started.
    /// </summary>
    internal static class XWindows
    {
        private const string LibX11 = "libX11.so.6";

        public static List<string> Titles()
        {
            var titles = new List<string>();
            IntPtr display = XOpenDisplay(null);
            if (display == IntPtr.Zero)
            {
                return titles;
            }

            try
            {
                Collect(display, XDefaultRootWindow(display), titles);
            }
            finally
            {
                XCloseDisplay(display);
            }

            return titles;
        }

        private static void Collect(IntPtr display, IntPtr window, List<string> titles)
        {
            if (XFetchName(display, window, out IntPtr name) != 0 && name != IntPtr.Zero)
            {
                titles.Add(Marshal.PtrToStringAnsi(name));
                XFree(name);
            }

            if (XQueryTree(display, window, out _, out _, out IntPtr children, out int count) == 0)
            {
                return;
            }

            var childWindows = new IntPtr[count];
            if (count > 0)
            {
                Marshal.Copy(children, childWindows, 0, count);
                XFree(children);
            }

            foreach (IntPtr child in childWindows)
            {
                Collect(display, child, titles);
            }
        }

        [DllImport(LibX11)]
        private static extern IntPtr XOpenDisplay(string name);

        [DllImport(LibX11)]
        private static extern int XCloseDisplay(IntPtr display);

        [DllImport(LibX11)]
        private static extern IntPtr XDefaultRootWindow(IntPtr display);

        [DllImport(LibX11)]
        private static extern int XQueryTree(IntPtr display, IntPtr window, out IntPtr root, out IntPtr parent, out IntPtr children, out int count);

        [DllImport(LibX11)]
        private static extern int XFetchName(IntPtr display, IntPtr window, out IntPtr name);

        [DllImport(LibX11)]
        private static extern int XFree(IntPtr data);
    }
}
