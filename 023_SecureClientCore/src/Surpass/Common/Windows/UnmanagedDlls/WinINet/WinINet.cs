using System.Runtime.InteropServices;

namespace Surpass.Common.Windows.UnmanagedDlls.WinINet
{
    public class WinINet : IWinINet
    {
        public bool InternetGetConnectedState(out int flags, int reserved)
        {
            return NativeMethods.InternetGetConnectedState(out flags, reserved);
        }

        private static class NativeMethods
        {
            [DllImport("wininet.dll")]
            internal static extern bool InternetGetConnectedState(out int flags, int reserved);
        }
    }
}
