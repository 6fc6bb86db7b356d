/*
 * Shared Win32 values: the MAX_PATH path length of 260 and INVALID_HANDLE_VALUE as a pointer
 * holding -1.
 */
namespace Surpass.Common.Windows.UnmanagedDlls
{
    using System;

    public static class Constants
    {
        public const int MaxPath = 260;
        /// <summary>
        /// A INVALID_HANDLE_VALUE.   
        /// http://msdn.microsoft.com/en-us/library/windows/desktop/aa364400(v=vs.85).aspx
        /// </summary>
        public static readonly IntPtr InvalidHandleValue = new IntPtr(-1);
    }
}
