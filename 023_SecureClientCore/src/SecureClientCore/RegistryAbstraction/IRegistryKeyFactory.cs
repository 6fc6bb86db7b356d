/*
 * Opens a base registry key for a given hive and view.
 */
using Microsoft.Win32;

namespace SecureClientCore.RegistryAbstraction
{
    public interface IRegistryKeyFactory
    {
        IRegistryKey OpenBaseKey(RegistryHive registryhive, RegistryView registryView);
    }
}
