/*
 * Builds a list of browsers registered under HKLM\SOFTWARE\Clients\StartMenuInternet, one entry
 * per subkey, and answers whether a process name matches any of them. If that key is absent the
 * list stays empty and Exists returns false for every name.
 */
using Microsoft.Win32;
using System;

namespace ProcessInvigilation
{
    using System.Collections.Generic;
    using System.Globalization;

    public class RegistryEntities
    {
        private readonly List<RegistryEntity> _contextList = new List<RegistryEntity>();

        public RegistryEntities()
        {
            this.AppendBrowsers();
        }

        public List<RegistryEntity> Browsers => this._contextList;

        public bool Exists(string nameToLookFor)
        {
            foreach (var reg in this._contextList)
            {
                // Case-insensitive substring test: an application "abc" matches processes named
                // "abc" and "ABCHelper".
                if (nameToLookFor.ToLower(CultureInfo.CurrentCulture).
                        Contains(reg.Application.ToLower(CultureInfo.CurrentCulture)))
                {
                    return true;
                }
            }

            return false;
        }

        private void AppendBrowsers()
        {
            RegistryKey key = Microsoft.Win32.Registry.LocalMachine;

            key = key.OpenSubKey("SOFTWARE\\Clients\\StartMenuInternet");

            if (key == null)
            {
                return;
            }

            Array.ForEach(key.GetSubKeyNames(), subKeyName =>
            {
                // Each subkey is disposed after its entry is built, so RegistryEntity reads all it
                // needs in its constructor.
                using (var browserKey = key.OpenSubKey(subKeyName))
                {
                    this._contextList.Add(new RegistryEntity(browserKey));
                }
            });
        }
    }
}
