// Stand-in for System.Management.ManagementClass (GetInstances), written from the secure client's
// virtual-machine detection (see Host.cs). On Windows it hands on to WMI; elsewhere it lists the class's
// instances from this machine's own figures (/sys/class/dmi, /sys/block, /proc), as ManagementObjectSearcher does.
using System.Collections.Generic;
using System.Linq;

namespace WindowsHost
{
    public class ManagementClass
    {
        private readonly string m_ClassName;

        public ManagementClass(string className)
        {
            m_ClassName = className;
        }

        public List<ManagementObject> GetInstances()
        {
            if (!Host.IsWindows)
            {
                return ManagementObjectSearcher.FromThisMachine(m_ClassName).ToList();
            }
            using (var wmiClass = new System.Management.ManagementClass(m_ClassName))
            {
                return wmiClass.GetInstances().Cast<System.Management.ManagementObject>()
                    .Select(wmiObject => new ManagementObject(name => wmiObject.GetPropertyValue(name))).ToList();
            }
        }
    }
}
