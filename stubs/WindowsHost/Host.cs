// Stand-in for the Windows host's WMI (System.Management) and registry (Microsoft.Win32.Registry),
// written from the callers in AlvoNo. On Windows under the .NET Framework it hands every call
// on to the real WMI and registry. Under Mono or on another OS, where WMI throws
// NotImplementedException and the registry holds none of Windows' keys, it answers the few
// queries the callers make from this machine's own figures (/proc, /etc/os-release, the runtime's
// framework folders), and answers nothing where no such figure exists.
using System;

namespace WindowsHost
{
    public static class Host
    {
        /// <summary>True where the real WMI and registry can run: Windows without Mono.</summary>
        public static bool IsWindows
        {
            get { return Environment.OSVersion.Platform == PlatformID.Win32NT && Type.GetType("Mono.Runtime") == null; }
        }
    }
}
