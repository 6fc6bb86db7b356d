using System;
using System.Runtime.InteropServices;

namespace TelreVik
{
    /// <summary>
    /// The low-level mouse hook that LockDownClass keeps beside its keyboard hook. It is installed
    /// system-wide like LowLevelKBHook and hands every mouse message on unchanged.
    /// </summary>
    internal class LowLevelMouseHook : IDisposable
    {
        private const int WH_MOUSE_LL = 14;

        private readonly int MouseHandleLL;
        private bool blnDisposed;

        [MarshalAs(UnmanagedType.FunctionPtr)]
        private readonly LLMouseHookDelegate MouseCallbackHookLL;

        [DllImport("user32", EntryPoint = "SetWindowsHookExA", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern int SetWindowsHookEx(int idHook, LLMouseHookDelegate lpfn, int hmod, int dwThreadId);

        [DllImport("user32", EntryPoint = "UnhookWindowsHookEx", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern int UnhookWindowsHookEx(int hHook);

        [DllImport("user32", EntryPoint = "CallNextHookEx", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern int CallNextHookEx(int hHook, int nCode, int wParam, IntPtr lParam);

        public LowLevelMouseHook()
        {
            MouseCallbackHookLL = MouseHookProcLL;
            MouseHandleLL = SetWindowsHookEx(WH_MOUSE_LL, MouseCallbackHookLL, 0, 0);
        }

        private int MouseHookProcLL(int Code, int wParam, IntPtr lParam)
        {
            return CallNextHookEx(MouseHandleLL, Code, wParam, lParam);
        }

        public virtual void Dispose()
        {
            if (!blnDisposed)
            {
                blnDisposed = true;

                UnhookWindowsHookEx(MouseHandleLL);
            }
            else
            {
                throw new ObjectDisposedException("Mouse Hook is already disposed");
            }
        }

        private delegate int LLMouseHookDelegate(int Code, int wParam, IntPtr lParam);
    }
}
