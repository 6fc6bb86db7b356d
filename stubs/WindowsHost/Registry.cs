// Stand-in for Microsoft.Win32.Registry / RegistryKey (see Host.cs). Off Windows only the .NET
// Framework setup keys (NDP) are answered, from the framework profiles this machine's runtime
// installs beside its own mscorlib (e.g. /usr/lib/mono/4.8-api); any other key is absent.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace WindowsHost
{
    public static class Registry
    {
        public static readonly RegistryKey LocalMachine = new RegistryKey(null, string.Empty);
    }

    public class RegistryKey : IDisposable
    {
        private const string NdpPath = @"SOFTWARE\Microsoft\NET Framework Setup\NDP";

        /// <summary>Release values of the v4\Full key for each 4.5-and-later framework version.</summary>
        private static readonly Dictionary<Version, int> ReleaseKeys = new Dictionary<Version, int>
        {
            { new Version(4, 5), 378389 }, { new Version(4, 5, 1), 378675 }, { new Version(4, 5, 2), 379893 },
            { new Version(4, 6), 393295 }, { new Version(4, 6, 1), 394254 }, { new Version(4, 6, 2), 394802 },
            { new Version(4, 7), 460798 }, { new Version(4, 7, 1), 461308 }, { new Version(4, 7, 2), 461808 },
            { new Version(4, 8), 528040 }
        };

        private readonly Microsoft.Win32.RegistryKey m_Key;
        private readonly string m_Path;

        internal RegistryKey(Microsoft.Win32.RegistryKey key, string path)
        {
            m_Key = key;
            m_Path = path;
        }

        public RegistryKey OpenSubKey(string name)
        {
            string path = string.IsNullOrEmpty(m_Path) ? name : m_Path + "\\" + name;
            if (Host.IsWindows)
            {
                Microsoft.Win32.RegistryKey parent = m_Key ?? Microsoft.Win32.Registry.LocalMachine;
                Microsoft.Win32.RegistryKey key = parent.OpenSubKey(name);
                return key == null ? null : new RegistryKey(key, path);
            }
            bool known = string.Equals(path, NdpPath, StringComparison.OrdinalIgnoreCase)
                || NdpSubKeyNames().Any(sub => string.Equals(path, NdpPath + "\\" + sub, StringComparison.OrdinalIgnoreCase))
                || (string.Equals(path, NdpPath + @"\v4\Full", StringComparison.OrdinalIgnoreCase) && InstalledVersions().Any(v => ReleaseKeys.ContainsKey(v)));
            return known ? new RegistryKey(null, path) : null;
        }

        public object GetValue(string name)
        {
            if (m_Key != null)
            {
                return m_Key.GetValue(name);
            }
            if (string.Equals(m_Path, NdpPath + @"\v4\Full", StringComparison.OrdinalIgnoreCase) && name == "Release")
            {
                return ReleaseKeys.Where(k => InstalledVersions().Contains(k.Key)).OrderBy(k => k.Key).Select(k => (object)k.Value).LastOrDefault();
            }
            return null;
        }

        public string[] GetSubKeyNames()
        {
            if (m_Key != null)
            {
                return m_Key.GetSubKeyNames();
            }
            return string.Equals(m_Path, NdpPath, StringComparison.OrdinalIgnoreCase) ? NdpSubKeyNames() : new string[0];
        }

        /// <summary>"v2.0", "v3.5", "v4", "v4.0" ...: one per installed profile below 4.5, and "v4" when any 4.x is.</summary>
        private static string[] NdpSubKeyNames()
        {
            var versions = InstalledVersions();
            var names = versions.Where(v => v < new Version(4, 5)).Select(v => "v" + v.ToString(2)).ToList();
            if (versions.Any(v => v.Major == 4))
            {
                names.Add("v4");
            }
            return names.Distinct().OrderBy(n => n, StringComparer.Ordinal).ToArray();
        }

        /// <summary>Framework profiles installed beside the running runtime's class library.</summary>
        private static List<Version> InstalledVersions()
        {
            var versions = new List<Version>();
            string libraryRoot = Path.GetDirectoryName(Path.GetDirectoryName(typeof(object).Assembly.Location));
            if (libraryRoot == null || !Directory.Exists(libraryRoot))
            {
                return versions;
            }
            foreach (string directory in Directory.GetDirectories(libraryRoot, "*-api"))
            {
                string name = Path.GetFileName(directory);
                if (Version.TryParse(name.Substring(0, name.Length - "-api".Length), out Version version))
                {
                    versions.Add(version);
                }
            }
            versions.Sort();
            return versions;
        }

        public void Dispose()
        {
            if (m_Key != null)
            {
                m_Key.Dispose();
            }
        }
    }
}
