using System;
using Surpass.Common.Windows.UnmanagedDlls.Enums;

namespace Surpass.Common.Windows.UnmanagedDlls.Ntdll
{
    /// <summary>
    /// ntdll.dll, through the host (WindowsHost.Ntdll).
    /// </summary>
    public class Ntdll : INtdll
    {
        public NTStatus NtQuerySystemInformation(SystemInformationClass informationClass, IntPtr informationPtr, int informationLength, out int returnLength)
        {
            return (NTStatus)WindowsHost.Ntdll.NtQuerySystemInformation((int)informationClass, informationPtr, informationLength, out returnLength);
        }
    }
}
