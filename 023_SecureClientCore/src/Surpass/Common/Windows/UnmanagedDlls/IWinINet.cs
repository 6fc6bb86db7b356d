namespace Surpass.Common.Windows.UnmanagedDlls
{
    public interface IWinINet
    {
        bool InternetGetConnectedState(out int flags, int reserved);
    }
}
