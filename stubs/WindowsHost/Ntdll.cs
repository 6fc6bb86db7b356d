// Stand-in for the Windows host's ntdll.dll (NtQuerySystemInformation), written from the secure client's
// Surpass.Common.Windows.UnmanagedDlls.Ntdll wrapper (CloseVisitedLinks reads the system handle table at exit).
// On Windows under the .NET Framework it hands on to ntdll. Elsewhere there is no ntdll and no Windows handle
// table: it answers STATUS_NOT_IMPLEMENTED, as ntdll does for an information class it does not serve.
using System;
using System.Runtime.InteropServices;

namespace WindowsHost
{
    public static class Ntdll
    {
        public const uint StatusNotImplemented = 0xC0000002;

        public static uint NtQuerySystemInformation(int informationClass, IntPtr informationPtr, int informationLength, out int returnLength)
        {
            if (!Host.IsWindows)
            {
                returnLength = 0;
                return StatusNotImplemented;
            }

            return NativeMethods.NtQuerySystemInformation(informationClass, informationPtr, informationLength, out returnLength);
        }

        private static class NativeMethods
        {
            [DllImport("ntdll.dll")]
            internal static extern uint NtQuerySystemInformation(int informationClass, IntPtr informationPtr, int informationLength, out int returnLength);
        }
    }
}
