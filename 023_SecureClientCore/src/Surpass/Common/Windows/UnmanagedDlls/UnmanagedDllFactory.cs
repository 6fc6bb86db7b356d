using System;
using System.Collections.Generic;

namespace Surpass.Common.Windows.UnmanagedDlls
{
    public class UnmanagedDllFactory : IUnmanagedDllFactory
    {
        private static readonly Dictionary<Type, Func<object>> DllCreators = new Dictionary<Type, Func<object>>
        {
            { typeof(IUser32), () => new User32.User32() },
            { typeof(IKernel32), () => new Kernel32.Kernel32() },
            { typeof(INtdll), () => new Ntdll.Ntdll() },
            { typeof(IWinINet), () => new WinINet.WinINet() }
        };

        public T GetUnmanagedDll<T>() where T : class
        {
            Func<object> creator;
            if (!DllCreators.TryGetValue(typeof(T), out creator))
            {
                throw new NotSupportedException("No unmanaged library wrapper for " + typeof(T).Name);
            }

            return (T)creator();
        }
    }
}
