using Microsoft.Win32;

namespace SecureClientCore.RegistryAbstraction
{
    /// <summary>
    /// A registry key; a missing sub key opens as null.
    /// </summary>
    public class RegistryKeyWrapper : IRegistryKey
    {
        private readonly RegistryKey _key;

        public RegistryKeyWrapper(RegistryKey key)
        {
            _key = key;
        }

        public IRegistryKey OpenSubKey(string path)
        {
            var subKey = _key.OpenSubKey(path);
            return subKey == null ? null : new RegistryKeyWrapper(subKey);
        }

        public object GetValue(string name)
        {
            return _key.GetValue(name);
        }

        public void Dispose()
        {
            _key.Dispose();
        }
    }
}
