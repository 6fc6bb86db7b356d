using System;
using Surpass.Common.Windows.UnmanagedDlls.Enums;

namespace Surpass.Common.Windows.UnmanagedDlls
{
    public interface IKernel32
    {
        bool CreateProcess(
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

        uint GetCurrentThreadId();

        bool CloseHandle(IntPtr handle);

        NTStatus NtQueryObject(
            IntPtr objectHandle,
            ObjectInformationClass informationClass,
            IntPtr informationPtr,
            int informationLength,
            out int returnLength);
    }
}
