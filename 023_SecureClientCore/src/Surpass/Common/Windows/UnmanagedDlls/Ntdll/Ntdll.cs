using System;
using System.Runtime.InteropServices;
using Surpass.Common.Windows.UnmanagedDlls.Enums;

namespace Surpass.Common.Windows.UnmanagedDlls.Ntdll
{
    public class Ntdll : INtdll
    {
        public NTStatus NtQuerySystemInformation(SystemInformationClass informationClass, IntPtr informationPtr, int informationLength, out int returnLength)
        {
            return NativeMethods.NtQuerySystemInformation(informationClass, informationPtr, informationLength, out returnLength);
        }

        private static class NativeMethods
        {
            [DllImport("ntdll.dll")]
            internal static extern NTStatus NtQuerySystemInformation(
                SystemInformationClass informationClass,
                IntPtr informationPtr,
                int informationLength,
                out int returnLength);
        }
    }
}
