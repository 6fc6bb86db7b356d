using System;
using System.Runtime.InteropServices;
using Surpass.Common.Windows.UnmanagedDlls.Enums;

namespace Surpass.Common.Windows.UnmanagedDlls.Kernel32
{
    public class Kernel32 : IKernel32
    {
        public const NTStatus StatusInfoLengthMismatch = NTStatus.InfoLengthMismatch;

        public bool CreateProcess(
            string lpApplicationName,
            string lpCommandLine,
            IntPtr lpProcessAttributes,
            IntPtr lpThreadAttributes,
            bool bInheritHandles,
            int dwCreationFlags,
            IntPtr lpEnvironment,
            string lpCurrentDirectory,
            ref STARTUPINFO lpStartupInfo,
            ref PROCESS_INFORMATION lpProcessInformation)
        {
            return NativeMethods.CreateProcess(lpApplicationName, lpCommandLine, lpProcessAttributes, lpThreadAttributes,
                bInheritHandles, dwCreationFlags, lpEnvironment, lpCurrentDirectory, ref lpStartupInfo, ref lpProcessInformation);
        }

        public uint GetCurrentThreadId()
        {
            return NativeMethods.GetCurrentThreadId();
        }

        public bool CloseHandle(IntPtr handle)
        {
            return NativeMethods.CloseHandle(handle);
        }

        public NTStatus NtQueryObject(IntPtr objectHandle, ObjectInformationClass informationClass, IntPtr informationPtr, int informationLength, out int returnLength)
        {
            return NativeMethods.NtQueryObject(objectHandle, informationClass, informationPtr, informationLength, out returnLength);
        }

        private static class NativeMethods
        {
            [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
            internal static extern bool CreateProcess(
                string lpApplicationName,
                string lpCommandLine,
                IntPtr lpProcessAttributes,
                IntPtr lpThreadAttributes,
                bool bInheritHandles,
                int dwCreationFlags,
                IntPtr lpEnvironment,
                string lpCurrentDirectory,
                ref STARTUPINFO lpStartupInfo,
                ref PROCESS_INFORMATION lpProcessInformation);

            [DllImport("kernel32.dll")]
            internal static extern uint GetCurrentThreadId();

            [DllImport("kernel32.dll", SetLastError = true)]
            internal static extern bool CloseHandle(IntPtr hObject);

            [DllImport("ntdll.dll")]
            internal static extern NTStatus NtQueryObject(
                IntPtr objectHandle,
                ObjectInformationClass informationClass,
                IntPtr informationPtr,
                int informationLength,
                out int returnLength);
        }
    }
}
