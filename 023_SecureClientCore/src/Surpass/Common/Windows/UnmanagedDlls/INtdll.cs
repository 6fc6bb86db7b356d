using System;
using Surpass.Common.Windows.UnmanagedDlls.Enums;

namespace Surpass.Common.Windows.UnmanagedDlls
{
    public interface INtdll
    {
        NTStatus NtQuerySystemInformation(
            SystemInformationClass informationClass,
            IntPtr informationPtr,
            int informationLength,
            out int returnLength);
    }
}
