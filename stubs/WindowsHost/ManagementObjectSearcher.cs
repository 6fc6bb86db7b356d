// Stand-in for System.Management.ManagementObjectSearcher / ManagementObject (see Host.cs).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace WindowsHost
{
    public class ManagementObject
    {
        private readonly Func<string, object> m_Get;

        internal ManagementObject(Func<string, object> get)
        {
            m_Get = get;
        }

        /// <summary>The property value, or null where this machine has no such figure.</summary>
        public object this[string propertyName]
        {
            get { return m_Get(propertyName); }
        }

        public object GetPropertyValue(string propertyName)
        {
            return m_Get(propertyName);
        }
    }

    public class ManagementObjectSearcher : IDisposable
    {
        private readonly string m_Scope;
        private readonly string m_Query;
        private IDisposable m_Wmi;

        public ManagementObjectSearcher(string scope, string query)
        {
            m_Scope = scope;
            m_Query = query;
        }

        public IEnumerable<ManagementObject> Get()
        {
            return Host.IsWindows ? GetFromWmi() : GetFromThisMachine();
        }

        private IEnumerable<ManagementObject> GetFromWmi()
        {
            var searcher = new System.Management.ManagementObjectSearcher(m_Scope, m_Query);
            m_Wmi = searcher;
            foreach (System.Management.ManagementBaseObject wmiObject in searcher.Get())
            {
                yield return new ManagementObject(name => wmiObject[name]);
            }
        }

        private IEnumerable<ManagementObject> GetFromThisMachine()
        {
            Match from = Regex.Match(m_Query, @"\bFROM\s+(\w+)", RegexOptions.IgnoreCase);
            return FromThisMachine(from.Groups[1].Value);
        }

        /// <summary>The instances of a WMI class, from this machine's own figures.</summary>
        internal static IEnumerable<ManagementObject> FromThisMachine(string className)
        {
            switch (className.ToLowerInvariant())
            {
                case "win32_processor":
                    return Processors();
                case "win32_operatingsystem":
                    return new[] { FromDictionary(OperatingSystem()) };
                case "win32_computersystem":
                    return new[] { FromDictionary(new Dictionary<string, object>
                    {
                        { "TotalPhysicalMemory", MemTotalBytes() }, { "Manufacturer", Dmi("sys_vendor") },
                        { "Model", Dmi("product_name") }, { "SystemFamily", Dmi("product_family") }
                    }) };
                case "win32_bios":
                    // Where the firmware tables (/sys/class/dmi) are not exposed, as in some virtual machines, there is no BIOS to list.
                    string biosVendor = Dmi("bios_vendor");
                    return biosVendor == null ? Enumerable.Empty<ManagementObject>() : new[] { FromDictionary(new Dictionary<string, object>
                    {
                        { "Manufacturer", biosVendor }, { "SMBIOSBIOSVersion", Dmi("bios_version") }, { "SerialNumber", Dmi("product_serial") }
                    }) };
                case "win32_diskdrive":
                    return BlockDevices(name => !name.StartsWith("sr", StringComparison.Ordinal));
                case "win32_cdromdrive":
                    return BlockDevices(name => name.StartsWith("sr", StringComparison.Ordinal));
                default:
                    // e.g. Win32_VideoController: no adapter memory figure is readable here.
                    return Enumerable.Empty<ManagementObject>();
            }
        }

        private static string Dmi(string name)
        {
            return ReadLines("/sys/class/dmi/id/" + name).Select(l => l.Trim()).FirstOrDefault();
        }

        /// <summary>One object per drive of /sys/block whose device names its model (SCSI, ATA, NVMe), named "vendor model" as the drive reports them.</summary>
        private static IEnumerable<ManagementObject> BlockDevices(Func<string, bool> kind)
        {
            if (!Directory.Exists("/sys/block"))
            {
                yield break;
            }
            foreach (string block in Directory.GetDirectories("/sys/block").Where(d => kind(Path.GetFileName(d))))
            {
                string model = ReadLines(Path.Combine(block, "device/model")).Select(l => l.Trim()).FirstOrDefault();
                if (string.IsNullOrEmpty(model))
                {
                    continue;
                }
                string vendor = ReadLines(Path.Combine(block, "device/vendor")).Select(l => l.Trim()).FirstOrDefault(v => !v.StartsWith("0x", StringComparison.Ordinal));
                string name = string.IsNullOrEmpty(vendor) ? model : vendor + " " + model;
                yield return FromDictionary(new Dictionary<string, object> { { "Caption", name }, { "Model", name }, { "Name", name } });
            }
        }

        private static ManagementObject FromDictionary(Dictionary<string, object> values)
        {
            return new ManagementObject(name => values.TryGetValue(name, out object value) ? value : null);
        }

        /// <summary>One object per physical package of /proc/cpuinfo.</summary>
        private static IEnumerable<ManagementObject> Processors()
        {
            var packages = new List<Dictionary<string, string>>();
            Dictionary<string, string> current = null;
            foreach (string line in ReadLines("/proc/cpuinfo"))
            {
                int colon = line.IndexOf(':');
                if (colon < 0)
                {
                    continue;
                }
                string key = line.Substring(0, colon).Trim();
                string value = line.Substring(colon + 1).Trim();
                if (key == "processor")
                {
                    current = new Dictionary<string, string> { { key, value } };
                    packages.Add(current);
                }
                else if (current != null)
                {
                    current[key] = value;
                }
            }

            double? maxKHz = ReadNumber("/sys/devices/system/cpu/cpu0/cpufreq/cpuinfo_max_freq");
            foreach (var package in packages.GroupBy(p => p.TryGetValue("physical id", out string id) ? id : "0"))
            {
                var first = package.First();
                object clock = null;
                if (maxKHz.HasValue)
                {
                    clock = (uint)Math.Round(maxKHz.Value / 1000);
                }
                else if (first.TryGetValue("cpu MHz", out string mhz))
                {
                    clock = (uint)Math.Round(double.Parse(mhz, CultureInfo.InvariantCulture));
                }
                object cores = first.TryGetValue("cpu cores", out string coreCount)
                    ? (uint)int.Parse(coreCount, CultureInfo.InvariantCulture)
                    : (uint)package.Count();
                var values = new Dictionary<string, object> { { "MaxClockSpeed", clock }, { "NumberOfCores", cores } };
                yield return FromDictionary(values);
            }
        }

        private static Dictionary<string, object> OperatingSystem()
        {
            string name = Environment.OSVersion.VersionString;
            foreach (string line in ReadLines("/etc/os-release"))
            {
                if (line.StartsWith("PRETTY_NAME=", StringComparison.Ordinal))
                {
                    name = line.Substring("PRETTY_NAME=".Length).Trim('"');
                }
            }
            return new Dictionary<string, object>
            {
                { "Name", name + "|" + Environment.OSVersion.Version },
                { "ServicePackMajorVersion", (ushort)0 },
                { "ServicePackMinorVersion", (ushort)0 }
            };
        }

        private static object MemTotalBytes()
        {
            foreach (string line in ReadLines("/proc/meminfo"))
            {
                Match memTotal = Regex.Match(line, @"^MemTotal:\s+(\d+)\s*kB");
                if (memTotal.Success)
                {
                    return ulong.Parse(memTotal.Groups[1].Value, CultureInfo.InvariantCulture) * 1024;
                }
            }
            return null;
        }

        private static IEnumerable<string> ReadLines(string path)
        {
            return File.Exists(path) ? File.ReadAllLines(path) : new string[0];
        }

        private static double? ReadNumber(string path)
        {
            return File.Exists(path) && double.TryParse(File.ReadAllText(path).Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out double value)
                ? value
                : (double?)null;
        }

        public void Dispose()
        {
            if (m_Wmi != null)
            {
                m_Wmi.Dispose();
            }
        }
    }
}
