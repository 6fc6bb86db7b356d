namespace Surpass.Common.Windows.UnmanagedDlls
{
    public interface IUnmanagedDllFactory
    {
        /// <summary>
        /// Gives the wrapper of one Windows library: IUser32, IKernel32 or INtdll.
        /// </summary>
        T GetUnmanagedDll<T>() where T : class;
    }
}
