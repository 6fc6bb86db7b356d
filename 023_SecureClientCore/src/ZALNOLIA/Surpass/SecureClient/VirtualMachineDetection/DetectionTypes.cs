using SecureClient.Common;

namespace ZALNOLIA.Surpass.SecureClient.VirtualMachineDetection
{
    /// <summary>The WMI classes read to tell whether the machine is a virtual one.</summary>
    public enum EInformationType
    {
        BIOS,
        CDROMDrive,
        ComputerSystem,
        DiskDrive
    }

    public enum EVirtualMachine
    {
        None,
        Citrix,
        MicrosoftHyperV,
        OracleVirtualBox,
        VMWare
    }

    /// <summary>Which property gave a virtual machine away (None: no match).</summary>
    public enum EPropertyMatch
    {
        None,
        BIOSManufacturer,
        BIOSSerialNumber,
        BIOSSMBIOSBIOSVersion,
        BIOSVersion,
        CDROMDriveCaption,
        CDROMDriveDeviceID,
        CDROMDriveName,
        CDROMDrivePNPDeviceID,
        ComputerSystemManufacturer,
        ComputerSystemModel,
        ComputerSystemSystemFamily,
        DiskDriveCaption,
        DiskDriveModel,
        DiskDrivePNPDeviceID
    }

    public interface IDetector
    {
        IDetectionResult GetDetectionResult();
    }

    public interface IDetectionResult
    {
        EVirtualMachine VirtualMachine { get; set; }
        EPropertyMatch PropertyMatch { get; set; }
        bool IsRunningInVirtualMachine { get; }
    }

    public interface IDetectionResultFactory
    {
        IDetectionResult Create(EVirtualMachine virtualMachine, EPropertyMatch propertyMatch);
    }

    public interface IInformation
    {
        EInformationType GetInformationType();
    }

    public interface IBIOSInformation : IInformation
    {
        string[] Manufacturer { get; }
        string[] SerialNumber { get; }
        string[] SMBIOSBIOSVersion { get; }
        string[] Version { get; }
    }

    public interface ICDROMDriveInformation : IInformation
    {
        string[] Caption { get; }
        string[] DeviceID { get; }
        string[] Name { get; }
        string[] PNPDeviceID { get; }
    }

    public interface IComputerSystemInformation : IInformation
    {
        string[] Manufacturer { get; }
        string[] Model { get; }
        string[] SystemFamily { get; }
    }

    public interface IDiskDriveInformation : IInformation
    {
        string[] Caption { get; }
        string[] Model { get; }
        string[] PNPDeviceID { get; }
    }

    public interface IManagementClass
    {
        IManagementObject[] GetInstances();
    }

    public interface IManagementClassFactory
    {
        IManagementClass Create(string managementClassName);
    }

    public interface IManagementObject
    {
        object GetPropertyValue(string property);
    }

    public interface IVMInformer
    {
        EPropertyMatch GetPropertyMatch();
    }

    public interface IVMInformerFactory
    {
        IVMInformer Create(EVirtualMachine virtualMachine, IInformation information, ILogger logger);
    }

    /// <summary>The WMI class names queried.</summary>
    public static class Queries
    {
        public const string BIOS = "Win32_BIOS";
        public const string CDROM = "Win32_CDROMDrive";
        public const string ComputerSystem = "Win32_ComputerSystem";
        public const string DiskDrive = "Win32_DiskDrive";
    }

    /// <summary>The WMI property names read from each class.</summary>
    public static class Properties
    {
        public static class BIOS
        {
            public const string SerialNumber = "SerialNumber";
            public const string SMBIOSBIOSVersion = "SMBIOSBIOSVersion";
            public const string BIOSVersion = "BIOSVersion";
            public const string Version = "Version";
        }

        public static class CDROM
        {
            public const string Caption = "Caption";
            public const string DeviceID = "DeviceID";
            public const string Name = "Name";
            public const string PNPDeviceID = "PNPDeviceID";
        }

        public static class CS
        {
            public const string Manufacturer = "Manufacturer";
            public const string Model = "Model";
            public const string SystemFamily = "SystemFamily";
        }

        public static class DiskDrive
        {
            public const string Caption = "Caption";
            public const string Model = "Model";
            public const string PNPDeviceID = "PNPDeviceID";
        }
    }

    public static class VirtualMachineDetectionAppResources
    {
        public const string DetectionErrorMessage = "Virtual machine detection failed: a virtual machine and its property match must be given together.";
        public const string UnrecognisedInfoTypeMessage = "Unrecognised information type for virtual machine detection.";
    }
}
