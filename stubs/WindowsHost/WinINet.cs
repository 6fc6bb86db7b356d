// Stand-in for the Windows host's wininet.dll (InternetGetConnectedState), written from the secure client's
// Surpass.Common.Windows.UnmanagedDlls.WinINet wrapper, which the launcher asks before it offers the proxy
// settings. On Windows under the .NET Framework it hands on to wininet. Elsewhere it answers from this machine's
// network interfaces (System.Net.NetworkInformation): connected through a LAN when a network interface other
// than the loopback is up.
using System.Linq;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;

namespace WindowsHost
{
    public static class WinINet
    {
        private const int InternetConnectionLan = 0x02;
        private const int InternetConnectionConfigured = 0x40;
        private const int InternetConnectionOffline = 0x20;

        public static bool InternetGetConnectedState(out int flags, int reserved)
        {
            if (Host.IsWindows) return NativeMethods.InternetGetConnectedState(out flags, reserved);
            bool lanUp = NetworkInterface.GetAllNetworkInterfaces().Any(n => n.OperationalStatus == OperationalStatus.Up
                && n.NetworkInterfaceType != NetworkInterfaceType.Loopback && n.NetworkInterfaceType != NetworkInterfaceType.Tunnel);
            flags = lanUp ? InternetConnectionLan | InternetConnectionConfigured : InternetConnectionOffline;
            return lanUp;
        }

        private static class NativeMethods
        {
            [DllImport("wininet.dll")]
            internal static extern bool InternetGetConnectedState(out int flags, int reserved);
        }
    }
}
