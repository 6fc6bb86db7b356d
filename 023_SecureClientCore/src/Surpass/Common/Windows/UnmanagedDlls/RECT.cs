using System.Runtime.InteropServices;

namespace Surpass.Common.Windows.UnmanagedDlls
{
    [StructLayout(LayoutKind.Sequential)]
    public struct RECT
    {
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;
    }
}
