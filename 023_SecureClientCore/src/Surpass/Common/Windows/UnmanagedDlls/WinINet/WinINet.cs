namespace Surpass.Common.Windows.UnmanagedDlls.WinINet
{
    /// <summary>
    /// wininet.dll, through the host (WindowsHost.WinINet).
    /// </summary>
    public class WinINet : IWinINet
    {
        public bool InternetGetConnectedState(out int flags, int reserved)
        {
            return WindowsHost.WinINet.InternetGetConnectedState(out flags, reserved);
        }
    }
}
