/*
 * Shared Windows interop constants: maximum path length and invalid-handle sentinel.
 */
using System;

namespace Surpass.Common.Windows.UnmanagedDlls
{
    public static class Constants
    {
        public const int MaxPath = 260;

        public static readonly IntPtr InvalidHandleValue = new IntPtr(-1);
    }
}
