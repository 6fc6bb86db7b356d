using System;
using System.Runtime.InteropServices;

namespace Surpass.Common.Windows.UnmanagedDlls
{
    [StructLayout(LayoutKind.Sequential)]
    public struct PROCESS_INFORMATION
    {
        public IntPtr HProcess;
        public IntPtr HThread;
        public int DwProcessId;
        public int DwThreadId;
    }
}
