/*
 * Holds one registered browser: its key's default value as FullPath and an Application name
 * derived from that path by base-class helpers.
 */
using Microsoft.Win32;

namespace ProcessInvigilation
{
    public class RegistryEntity : RegistryEntryBase
    {
        public RegistryEntity(RegistryKey key)
        {
            this.FullPath = GetRegistryDefaultValue(key);
            this.Application = GetProcessName(this.FullPath);
        }

        public string FullPath { get; set; }

        public string Application { get; set; }
    }
}
