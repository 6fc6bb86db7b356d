/*
 * Disposable registry key abstraction that opens subkeys and reads named values.
 */
using System;

namespace SecureClientCore.RegistryAbstraction
{
    public interface IRegistryKey: IDisposable
    {
        IRegistryKey OpenSubKey(string path);

        object GetValue(string name);
    }
}
