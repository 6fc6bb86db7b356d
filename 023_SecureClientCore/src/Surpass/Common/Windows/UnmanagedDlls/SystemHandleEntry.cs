using System;
using System.Runtime.InteropServices;

namespace Surpass.Common.Windows.UnmanagedDlls
{
    /// <summary>
    /// One entry of the SystemHandleInformation table (NtQuerySystemInformation).
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct SystemHandleEntry
    {
        public int OwnerPid;
        public byte ObjectType;
        public byte HandleFlags;
        public ushort HandleValue;
        public IntPtr ObjectPointer;
        public int AccessMask;
    }
}
