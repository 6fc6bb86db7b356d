using Microsoft.Win32;

namespace SecureClientCore.RegistryAbstraction
{
    /// <summary>
    /// Opens the Windows registry's base keys.
    /// </summary>
    public class RegistryKeyFactory : IRegistryKeyFactory
    {
        public IRegistryKey OpenBaseKey(RegistryHive registryhive, RegistryView registryView)
        {
            return new RegistryKeyWrapper(RegistryKey.OpenBaseKey(registryhive, registryView));
        }
    }
}
