namespace Surpass.Common.Windows.UnmanagedDlls
{
    public interface IUnmanagedDllFactory
    {
        /// <summary>
        /// Gives the wrapper of one Windows library: IUser32, IKernel32, INtdll or IWinINet.
        /// </summary>
        T GetUnmanagedDll<T>() where T : class;
    }
}
