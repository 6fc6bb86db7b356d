/*
 * Decides whether the process runs inside a virtual machine by reading hardware descriptions and
 * passing them to an informer for each virtual machine kind. Each Information subclass gets its
 * instances of one management class in the base constructor. Its own constructor then sizes string
 * arrays to that count, and Process fills them by index through TryGetProperty, which turns any
 * failed read into null. Detector goes through the information types in enum order and, for each,
 * tries every virtual machine kind until an informer reports a property match. The match becomes a
 * DetectionResult, and an app setting can force that result's IsRunningInVirtualMachine to false.
 */
using System.Configuration;
using SecureClient.Common;
using SecureClientCore.Utility;

namespace ZALNOLIA.Surpass.SecureClient.VirtualMachineDetection
{
    #region BIOS

    /// <summary>
    /// Process runs from the constructor, so the arrays are a snapshot of the BIOS data taken when
    /// the object is built.
    /// </summary>
    public class BIOSInformation : Information, IBIOSInformation
    {
        public BIOSInformation(IManagementClassFactory managementClassFactory) : base(managementClassFactory.Create(Queries.BIOS))
        {
            // The base constructor has already filled Instances, so its length is known here. The
            // arrays must exist before Process writes into them by index: three instances give
            // arrays of length three, with slot i for instance i.
            Manufacturer = new string[Instances.Length];
            SMBIOSBIOSVersion = new string[Instances.Length];
            SerialNumber = new string[Instances.Length];
            Version = new string[Instances.Length];
            Process();
        }

        public string[] Manufacturer { get; private set; }
        public string[] SerialNumber { get; private set; }
        public string[] SMBIOSBIOSVersion { get; private set; }
        public string[] Version { get; private set; }

        public override EInformationType GetInformationType() => EInformationType.BIOS;

        /// <summary>
        /// Each value keeps its instance's position, so the four arrays line up: SerialNumber[i]
        /// and Version[i] describe the same instance. A failed read leaves null in that slot and
        /// does not stop the loop.
        /// </summary>
        protected override void Process()
        {
            var instances = Instances;

            for (var i = 0;i < instances.Length;i++)
            {
                var ri = i;
                var instance = instances[i];
                var serialNumber = instance.TryGetProperty(Properties.BIOS.SerialNumber);
                var smsBiosVersion = instance.TryGetProperty(Properties.BIOS.SMBIOSBIOSVersion);
                var biosVersionProperty = instance.TryGetProperty(Properties.BIOS.BIOSVersion);
                var versionProperty = instance.TryGetProperty(Properties.BIOS.Version);
                SerialNumber[ri] = serialNumber;
                SMBIOSBIOSVersion[ri] = smsBiosVersion;
                Manufacturer[ri] = biosVersionProperty;
                Version[ri] = versionProperty;
            }
        }
    }

    #endregion

    #region CDROM

    /// <summary>
    /// Works the same way as the BIOS reader, over the CD-ROM query. No drives give four empty
    /// arrays, not null ones.
    /// </summary>
    public class CDROMDriveInformation : Information, ICDROMDriveInformation
    {
        public CDROMDriveInformation(IManagementClassFactory managementClassFactory) : base(managementClassFactory.Create(Queries.CDROM))
        {
            Caption = new string[Instances.Length];
            DeviceID = new string[Instances.Length];
            Name = new string[Instances.Length];
            PNPDeviceID = new string[Instances.Length];       
            Process();
        }

        public string[] Caption { get; private set; }
        public string[] DeviceID { get; private set; }
        public string[] Name { get; private set; }
        public string[] PNPDeviceID { get; private set; }

        public override EInformationType GetInformationType() => EInformationType.CDROMDrive;

        protected override void Process()
        {
            var instances = Instances;

            for (var i = 0;i < instances.Length;i++)
            {
                var ri = i;
                var instance = instances[i];
                var caption = instance.TryGetProperty(Properties.CDROM.Caption);
                var deviceIdProperty = instance.TryGetProperty(Properties.CDROM.DeviceID);
                var nameProperty = instance.TryGetProperty(Properties.CDROM.Name);
                var pnpIDProperty = instance.TryGetProperty(Properties.CDROM.PNPDeviceID);
                Caption[ri] = caption;
                DeviceID[ri] = deviceIdProperty;
                Name[ri] = nameProperty;
                PNPDeviceID[ri] = pnpIDProperty;
            }
        }
    }

    #endregion

    #region CS

    /// <summary>
    /// Reads the computer system instances into three parallel arrays indexed like Instances.
    /// </summary>
    public class ComputerSystemInformation : Information, IComputerSystemInformation
    {
        public ComputerSystemInformation(IManagementClassFactory managementClassFactory) : base(managementClassFactory.Create(Queries.ComputerSystem))
        {
            Manufacturer = new string[Instances.Length];
            Model = new string[Instances.Length];
            SystemFamily = new string[Instances.Length];
            Process();
        }

        public string[] Manufacturer { get; private set; }
        public string[] Model { get; private set; }
        public string[] SystemFamily { get; private set; }

        public override EInformationType GetInformationType() => EInformationType.ComputerSystem;

        protected override void Process()
        {
            var instances = Instances;

            for (var i = 0;i < instances.Length;i++)
            {
                var ri = i;
                var instance = instances[i];
                var modelProperty = instance.TryGetProperty(Properties.CS.Model);
                var manufacturerProperty = instance.TryGetProperty(Properties.CS.Manufacturer);
                var systemFamilyProperty = instance.TryGetProperty(Properties.CS.SystemFamily);
                Model[ri] = modelProperty;
                Manufacturer[ri] = manufacturerProperty;
                SystemFamily[ri] = systemFamilyProperty;
            }
        }
    }

    #endregion

    /// <summary>
    /// Pairs a virtual machine kind with the strength of the property match that found it.
    /// </summary>
    public class DetectionResult : IDetectionResult
    {
        private static readonly IConstantsFactory ConstantsFactory = new CConstantsFactory();

        /// <summary>
        /// Both values must be None or both must be set. (None, None) means nothing was found. (X,
        /// some match) means a hit. (X, None) or (None, some match) throws.
        /// </summary>
        public DetectionResult(EVirtualMachine virtualMachine, EPropertyMatch propertyMatch)
        {
            if (virtualMachine == EVirtualMachine.None && propertyMatch != EPropertyMatch.None || virtualMachine != EVirtualMachine.None && propertyMatch == EPropertyMatch.None)
            {
                throw new System.ArgumentException(VirtualMachineDetectionAppResources.DetectionErrorMessage);
            }

            VirtualMachine = virtualMachine;
            PropertyMatch = propertyMatch;
        }

        /// <summary>
        /// The public setters are not checked, so the pairing rule holds only for values passed
        /// through the constructor.
        /// </summary>
        public EVirtualMachine VirtualMachine { get; set; }
        public EPropertyMatch PropertyMatch { get; set; }
        
        /// <summary>
        /// Reads the configuration on every access, so a change to the loaded app settings changes
        /// the answer without building a new result.
        /// </summary>
        public bool IsRunningInVirtualMachine
        {
            get
            {
                var vmTestingSetting =
                    ConfigurationManager.AppSettings[ConstantsFactory.GetConstants().VIRTUALISATION_SETTING_APP_SETTING];

                // When the setting is missing, or holds anything other than the constant secure
                // string, the stored values decide. For example, (X, some match above None) gives
                // true. An exact match of the setting gives false for every result.
                if (vmTestingSetting == null || !vmTestingSetting.Equals(ConstantsFactory.GetConstants().VIRTUALISATION_SETTING_SECURE_STRING))
                    return VirtualMachine != EVirtualMachine.None && PropertyMatch > EPropertyMatch.None;
                else
                    return false;
            }
        }
    }

    [System.Diagnostics.CodeAnalysis.SuppressMessage("Usage", "CC0031:Check for null before calling a delegate", Justification = "<Pending>")]
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    public class DetectionResultFactory : IDetectionResultFactory
    {
        /// <summary>
        /// Lets Detector build results through an interface so the construction can be replaced.
        /// </summary>
        public IDetectionResult Create(EVirtualMachine virtualMachine, EPropertyMatch propertyMatch)
        {
            return new DetectionResult(virtualMachine, propertyMatch);
        }
    }

    /// <summary>
    /// Holds one reader per information type. The readers are built, and their queries run, before
    /// Detector receives them, so detection works on data captured at that point.
    /// </summary>
    public class Detector : IDetector
    {
        private readonly IBIOSInformation _biosInformation;
        private readonly ICDROMDriveInformation _cdromDriveInformation;
        private readonly IComputerSystemInformation _computerSystemInformation;
        private readonly IDiskDriveInformation _diskDriveInformation;
        private readonly IDetectionResultFactory _detectionResultFactory;
        private readonly IVMInformerFactory _vmInformerFactory;
        private readonly ILogger _logger;


        public Detector(IBIOSInformation biosInformation,
                        ICDROMDriveInformation cdromInformation,
                        IComputerSystemInformation computerSystemInformation,
                        IDiskDriveInformation diskDriveInformation,
                        IDetectionResultFactory detectionResultFactory,
                        IVMInformerFactory vmInformerFactory,
                        ILogger logger)
        {
            _biosInformation = biosInformation;
            _cdromDriveInformation = cdromInformation;
            _computerSystemInformation = computerSystemInformation;
            _diskDriveInformation = diskDriveInformation;
            _detectionResultFactory = detectionResultFactory;
            _vmInformerFactory = vmInformerFactory;
            _logger = logger;
        }

        public IDetectionResult GetDetectionResult()
        {
            IDetectionResult result = null;

            // Casts each index 0..n-1 to EInformationType. This assumes the enum's values run
            // contiguously from 0. A gap or a member with no case below reaches the default branch
            // and throws.
            for (int i = 0; i < System.Enum.GetNames(typeof(EInformationType)).Length; i++)
            {
                result = DeriveDetectionResult((EInformationType)i);

                // The first type whose result is flagged as a virtual machine ends the search, and
                // the later types are not examined.
                if (result.IsRunningInVirtualMachine)
                    return result;
            }

            // Reached when no type was flagged. Holds the last type's result, or null if
            // EInformationType has no names.
            return result;
        }

        /// <summary>
        /// Selects the reader for the type, then asks each virtual machine kind's informer about
        /// it. The first informer reporting any match decides the result.
        /// </summary>
        private IDetectionResult DeriveDetectionResult(EInformationType infoType)
        {
            IInformation information;

            switch (infoType)
            {
                case EInformationType.BIOS:
                    information = _biosInformation;
                    break;
                case EInformationType.CDROMDrive:
                    information = _cdromDriveInformation;
                    break;
                case EInformationType.ComputerSystem:
                    information = _computerSystemInformation;
                    break;
                case EInformationType.DiskDrive:
                    information = _diskDriveInformation;
                    break;
                default:
                    throw new System.ArgumentException(VirtualMachineDetectionAppResources.UnrecognisedInfoTypeMessage);
            }

            // Starting at 1 leaves the member with value 0 untried. Each step casts the index to
            // EVirtualMachine, so this too assumes contiguous values. A new informer is created
            // for every kind on every call.
            for (int j = 1; j < System.Enum.GetNames(typeof(EVirtualMachine)).Length; j++)
            {
                var informer = _vmInformerFactory.Create((EVirtualMachine)j, information, _logger);
                EPropertyMatch propertyMatch = informer.GetPropertyMatch();

                // A non-None match always comes with a non-None kind here, which satisfies
                // DetectionResult's constructor rule.
                if (propertyMatch != EPropertyMatch.None)
                {
                    var result = _detectionResultFactory.Create((EVirtualMachine)j, propertyMatch);
                    // Logs only when the result counts as a virtual machine. A match suppressed by
                    // the app setting is not logged.
                    if (result.IsRunningInVirtualMachine)
                    {
                        string eventName = string.Concat("Virtual Machine Detected:", ((EVirtualMachine)j).ToString());
                        _logger.LogError(eventName, "Secure Client");
                    }
                    // The match is returned even when the setting makes it read false. That ends
                    // the search for this type, and GetDetectionResult then moves on to the next
                    // type.
                    return result;
                }
            }

            // No informer matched. (None, None) is the only pairing the constructor accepts for
            // this case.
            return _detectionResultFactory.Create(EVirtualMachine.None, EPropertyMatch.None);
        }
    }

    #region Disk Drive

    /// <summary>
    /// Reads the disk drive instances into three parallel arrays indexed like Instances.
    /// </summary>
    public class DiskDriveInformation : Information, IDiskDriveInformation
    {
        public DiskDriveInformation(IManagementClassFactory managementClassFactory) : base(managementClassFactory.Create(Queries.DiskDrive))
        {
            Caption = new string[Instances.Length];
            Model = new string[Instances.Length];
            PNPDeviceID = new string[Instances.Length];
            Process();
        }

        public string[] Caption { get; private set; }
        public string[] Model { get; private set; }
        public string[] PNPDeviceID { get; private set; }

        public override EInformationType GetInformationType() => EInformationType.DiskDrive;

        protected override void Process()
        {
            var instances = Instances;

            for (var i = 0;i < instances.Length;i++)
            {
                var ri = i;
                var instance = instances[i];
                var caption = instance.TryGetProperty(Properties.DiskDrive.Caption);
                var modelProperty = instance.TryGetProperty(Properties.DiskDrive.Model);
                var pnpDeviceIdProperty = instance.TryGetProperty(Properties.DiskDrive.PNPDeviceID);
                Caption[ri] = caption;
                Model[ri] = modelProperty;
                PNPDeviceID[ri] = pnpDeviceIdProperty;
            }
        }
    }

    #endregion

    public static class Extensions
    {
        /// <summary>
        /// Returns the property as text, or null after logging if the read or the conversion
        /// throws. A property whose value is null also ends up here, because calling ToString on
        /// null throws.
        /// </summary>
        public static string TryGetProperty(this IManagementObject managementObject, string property)
        {
            try
            {
                return managementObject.GetPropertyValue(property).ToString();
            }
            // If for some reason any of the properties could not be queried, the exception is logged and
            // swallowed to protect the application from crashing.
            catch (System.Exception ex)
            {
                // The logger is looked up only on failure, through the static instance, because
                // this extension method has no injected logger.
                ILogger logger = SecureClientCore.Logging.Logger.GetInstance();
                logger.LogException(ex, VirtualMachineDetectionAppResources.DetectionErrorMessage, "GenericConfigurationDataMapper.cs");

                return null;
            }
        }
    }

    /// <summary>
    /// Base for the hardware readers. Its constructor queries the management class once, before the
    /// derived constructor body runs.
    /// </summary>
    public abstract class Information : IInformation
    {
        /// <summary>
        /// Each subclass sizes its arrays from this field and reads it in Process.
        /// </summary>
        protected IManagementObject[] Instances;
        private readonly IManagementClass _managementClass;

        protected Information(IManagementClass managementClass)
        {
            _managementClass = managementClass;
            // Called once per object. Later changes in the underlying instances are not reflected.
            Instances = _managementClass.GetInstances();
        }

        public abstract EInformationType GetInformationType();
        protected abstract void Process();
    }

    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    public class ManagementClass : IManagementClass
    {
        private readonly WindowsHost.ManagementClass _managementClass;

        /// <summary>
        /// Wraps the host management class named by the given string, so callers depend only on
        /// IManagementClass.
        /// </summary>
        public ManagementClass(string managementClassName)
        {
            _managementClass = new WindowsHost.ManagementClass(managementClassName);
        }

        /// <summary>
        /// Each call runs the host query again and wraps each returned object in its own adapter.
        /// </summary>
        public IManagementObject[] GetInstances()
        {
            var managementObjectCollection = _managementClass.GetInstances();
            // The array is sized from the collection's Count. The counter starts at -1 so that the
            // increment before each store puts the first object at index 0.
            var managementObjects = new ManagementObject[managementObjectCollection.Count];
            var count = -1;

            foreach (WindowsHost.ManagementObject managementObject in managementObjectCollection)
            {
                count++;
                managementObjects[count] = new ManagementObject(managementObject);
            }

            return managementObjects;
        }
    }

    [System.Diagnostics.CodeAnalysis.SuppressMessage("Usage", "CC0031:Check for null before calling a delegate", Justification = "<Pending>")]
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    public class ManagementClassFactory : IManagementClassFactory
    {
        /// <summary>
        /// Gives a new wrapper for each call. Information subclasses call this once, with their own
        /// query string.
        /// </summary>
        public IManagementClass Create(string managementClassName)
        {
            return new ManagementClass(managementClassName);
        }
    }

    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    public class ManagementObject : IManagementObject
    {
        private readonly WindowsHost.ManagementObject _managementObject;

        public ManagementObject(WindowsHost.ManagementObject managementObject)
        {
            _managementObject = managementObject;
        }

        /// <summary>
        /// Passes the host's value straight through, null included. Turning it into text is left to
        /// TryGetProperty.
        /// </summary>
        public object GetPropertyValue(string property)
        {
            return _managementObject.GetPropertyValue(property);
        }
    }
}
