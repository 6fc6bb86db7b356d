using System;
using System.Collections.Generic;
using System.Linq;
using SecureClientCore.Logging;
using ZALNOLIA.Surpass.SecureClient.VirtualMachineDetection;
using Xunit;

namespace SecureClient.Tests
{
    /// <summary>
    /// The BYOD start's virtual-machine check (Program.IsRunningInVirtualMachine): the detector reads the WMI classes'
    /// figures and refuses a machine whose figures name a virtual machine.
    /// </summary>
    public class VirtualMachineDetectionTests
    {
        [Fact]
        public void Figures_naming_a_virtual_machine_refuse_the_start_and_a_physical_machines_figures_pass()
        {
            var physical = new Machine
            {
                { Queries.ComputerSystem, new Dictionary<string, object> { { "Manufacturer", "Dell Inc." }, { "Model", "Latitude 7420" }, { "SystemFamily", "Latitude" } } },
                { Queries.DiskDrive, new Dictionary<string, object> { { "Caption", "Samsung SSD 970" }, { "Model", "Samsung SSD 970" } } }
            };
            IDetectionResult passed = Detect(physical);
            Assert.False(passed.IsRunningInVirtualMachine);
            Assert.Equal(EVirtualMachine.None, passed.VirtualMachine);

            var vmware = new Machine
            {
                { Queries.ComputerSystem, new Dictionary<string, object> { { "Manufacturer", "VMware, Inc." }, { "Model", "VMware7,1" } } }
            };
            IDetectionResult refused = Detect(vmware);
            Assert.True(refused.IsRunningInVirtualMachine);
            Assert.Equal(EVirtualMachine.VMWare, refused.VirtualMachine);
            Assert.Equal(EPropertyMatch.ComputerSystemManufacturer, refused.PropertyMatch);
        }

        [Fact]
        public void A_figure_that_cannot_be_read_counts_as_absent_and_the_others_still_decide()
        {
            var machine = new Machine
            {
                { Queries.BIOS, new Dictionary<string, object> { { "SerialNumber", new InvalidOperationException("not readable") }, { "SMBIOSBIOSVersion", "VirtualBox" } } }
            };

            IDetectionResult result = Detect(machine);

            Assert.True(result.IsRunningInVirtualMachine);
            Assert.Equal(EVirtualMachine.OracleVirtualBox, result.VirtualMachine);
            Assert.Equal(EPropertyMatch.BIOSSMBIOSBIOSVersion, result.PropertyMatch);
        }

        private static IDetectionResult Detect(Machine machine)
        {
            return new Detector(new BIOSInformation(machine), new CDROMDriveInformation(machine), new ComputerSystemInformation(machine),
                new DiskDriveInformation(machine), new DetectionResultFactory(), new VMInformerFactory(), Logger.GetInstance()).GetDetectionResult();
        }

        /// <summary>A machine's WMI classes: one instance per class given; a property value that is an exception can't be read.</summary>
        private sealed class Machine : Dictionary<string, Dictionary<string, object>>, IManagementClassFactory
        {
            public IManagementClass Create(string managementClassName)
            {
                return new Class(TryGetValue(managementClassName, out var values) ? new[] { values } : new Dictionary<string, object>[0]);
            }

            private sealed class Class : IManagementClass, IManagementObject
            {
                private readonly Dictionary<string, object>[] _instances;
                private Dictionary<string, object> _values;

                public Class(Dictionary<string, object>[] instances)
                {
                    _instances = instances;
                }

                public IManagementObject[] GetInstances()
                {
                    return _instances.Select(v => (IManagementObject)new Class(_instances) { _values = v }).ToArray();
                }

                public object GetPropertyValue(string property)
                {
                    _values.TryGetValue(property, out object value);
                    if (value is Exception exception)
                    {
                        throw exception;
                    }
                    return value;
                }
            }
        }
    }
}
