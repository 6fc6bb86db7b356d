/*
 * Decides whether one piece of hardware information matches the identifying values of one chosen
 * virtual machine type. The constructor fixes the machine type and the information object, and
 * each private property returns the text expected for that type, or null when it has none.
 * GetPropertyMatch reads the information's category, casts the object to that category's
 * interface, and tests the properties in a fixed order; the first match is logged through Return
 * and reported. Every comparison is a case-sensitive substring search across an array of values.
 * Manufacturer entries that IsMicrosoftSurface rejects are skipped.
 */
using SecureClientCore.Utility;
using System;
using System.Linq;

namespace ZALNOLIA.Surpass.SecureClient.VirtualMachineDetection
{
    public class VMInformer: IVMInformer
    {
        /// <summary>
        /// Compared by value in IsMicrosoftSurface, so the manufacturer exception applies only when
        /// ComputerSystemManufacturer returns this exact constant.
        /// </summary>
        private const string MicrosoftCorporation = "Microsoft Corporation";
        private const string SurfaceSystemFamily = "Surface";

        /// <summary>
        /// Set once in the constructor and read by every expected-value property, so one instance
        /// only ever tests for a single machine type.
        /// </summary>
        private readonly EVirtualMachine _virtualMachine;
        /// <summary>
        /// Its GetInformationType result chooses the interface GetPropertyMatch casts this object
        /// to, so the two must agree or the cast throws InvalidCastException.
        /// </summary>
        private readonly IInformation _information;
        private readonly global::SecureClient.Common.ILogger _logger;

        public VMInformer(EVirtualMachine virtualMachine, IInformation information, global::SecureClient.Common.ILogger logger)
        {
            _virtualMachine = virtualMachine;
            _information = information;
            _logger = logger;
        }

        /// <summary>
        /// Expected-value property pattern: a switch on _virtualMachine gives the substring to
        /// search for, and any other machine type falls through to null, which GetPropertyMatch
        /// reads as "skip this check".
        /// </summary>
        private string BiosManufacturer
        {
            get
            {
                switch (_virtualMachine)
                {
                    case EVirtualMachine.OracleVirtualBox:
                        return "Xen";
                }
                return null;
            }
        }

        private string BiosSerialNumber
        {
            get
            {
                switch (_virtualMachine)
                {
                    case EVirtualMachine.VMWare:
                        return "VMware";
                }
                return null;
            }
        }

        private string BiosSMBIOSBIOSVersion
        {
            get
            {
                switch (_virtualMachine)
                {
                    case EVirtualMachine.MicrosoftHyperV:
                        return "BVRT - 1000000B";
                    case EVirtualMachine.OracleVirtualBox:
                        return "VirtualBox";
                }
                return null;
            }
        }

        private string BiosVersion
        {
            get
            {
                switch (_virtualMachine)
                {
                    case EVirtualMachine.MicrosoftHyperV:
                        return "Microsoft Hv";
                    case EVirtualMachine.Citrix:
                        return "MSFT";
                    case EVirtualMachine.OracleVirtualBox:
                        return "VBOX";
                }
                return null;
            }
        }

        private string CdromDriveCaption
        {
            get
            {
                switch (_virtualMachine)
                {
                    case EVirtualMachine.Citrix:
                        return "Citrix PV SCSI Disk SCSI CdRom Device";
                    case EVirtualMachine.MicrosoftHyperV:
                        return "Microsoft Virtual DVD-ROM SCSI CdRom Device";
                    case EVirtualMachine.OracleVirtualBox:
                        return "VBOX CD-ROM SCSI CdRom Device";
                    case EVirtualMachine.VMWare:
                        return "NECVMWar VMware IDE CD-ROM SCSI CdRom Device";
                }
                return null;
            }
        }

        /// <summary>
        /// Each device ID here is the prefix of the matching CdromDrivePNPDeviceID value, which
        /// adds an instance suffix after a backslash.
        /// </summary>
        private string CdromDriveDeviceID
        {
            get
            {
                switch (_virtualMachine)
                {
                    case EVirtualMachine.Citrix:
                        return "SCSI\\CDROM&VEN_XENSRC&PROD_PVCDROM";
                    case EVirtualMachine.MicrosoftHyperV:
                        return "SCSI\\CDROM&VEN_MSFT&PROD_VIRTUAL_DVD-ROM";
                    case EVirtualMachine.OracleVirtualBox:
                        return "SCSI\\CDROM&VEN_VBOX&PROD_CD-ROM";
                    case EVirtualMachine.VMWare:
                        return "SCSI\\CDROM&VEN_NECVMWAR&PROD_VMWARE_IDE_CDR10";
                }
                return null;
            }
        }

        private string CdromDriveName
        {
            get
            {
                switch (_virtualMachine)
                {
                    case EVirtualMachine.Citrix:
                        return "CITRIX PVCDROM";
                    case EVirtualMachine.MicrosoftHyperV:
                        return "Msft Virtual DVD-ROM";
                    case EVirtualMachine.OracleVirtualBox:
                        return "VBOX CD-ROM";
                    case EVirtualMachine.VMWare:
                        return "NECVMWar VMware IDE CDR10";
                }
                return null;
            }
        }

        private string CdromDrivePNPDeviceID
        {
            get
            {
                switch (_virtualMachine)
                {
                    case EVirtualMachine.Citrix:
                        return "SCSI\\CDROM&VEN_XENSRC&PROD_PVCDROM\\0001";
                    case EVirtualMachine.MicrosoftHyperV:
                        return "SCSI\\CDROM&VEN_MSFT&PROD_VIRTUAL_DVD-ROM\\0000";
                    case EVirtualMachine.OracleVirtualBox:
                        return "SCSI\\CDROM&VEN_VBOX&PROD_CD-ROM\\0000";
                    case EVirtualMachine.VMWare:
                        return "SCSI\\CDROM&VEN_NECVMWAR&PROD_VMWARE_IDE_CDR10\\4&2066246B&0&000000";
                }
                return null;
            }
        }

        /// <summary>
        /// The only property with an entry for every machine type used in this file;
        /// GetPropertyMatch checks it through the overload that can reject individual manufacturer
        /// entries.
        /// </summary>
        private string ComputerSystemManufacturer
        {
            get
            {
                switch (_virtualMachine)
                {
                    case EVirtualMachine.Citrix:
                        return "Xen";
                    case EVirtualMachine.VMWare:
                        return "VMware";
                    case EVirtualMachine.OracleVirtualBox:
                        return "Oracle Corporation";
                    case EVirtualMachine.MicrosoftHyperV:
                        return MicrosoftCorporation;
                }

                return null;
            }
        }

        private string ComputerSystemModel
        {
            get
            {
                switch (_virtualMachine)
                {
                    case EVirtualMachine.Citrix:
                        return "HVM domU";
                    case EVirtualMachine.VMWare:
                        return "Virtual Machine";
                    case EVirtualMachine.OracleVirtualBox:
                        return "VirtualBox";
                }
                return null;
            }
        }

        /// <summary>
        /// Like the other properties, returns a value for only one machine type; every other type
        /// gets null and skips the SystemFamily check.
        /// </summary>
        private string ComputerSystemSystemFamily
        {
            get
            {
                switch (_virtualMachine)
                {
                    case EVirtualMachine.OracleVirtualBox:
                        return SurfaceSystemFamily;
                }
                return null;
            }
        }

        /// <summary>
        /// Caption and model give the same text for three machine types and differ only for the
        /// fourth, so either property can match first.
        /// </summary>
        private string DiskDriveCaption
        {
            get
            {
                switch (_virtualMachine)
                {
                    case EVirtualMachine.Citrix:
                        return "Citrix PV SCSI Disk";
                    case EVirtualMachine.MicrosoftHyperV:
                        return "Msft Virtual Disk";
                    case EVirtualMachine.OracleVirtualBox:
                        return "VBOX HARDDISK";
                    case EVirtualMachine.VMWare:
                        return "VMware, VMware Virtual S SCSI Disk Device";
                }
                return null;
            }
        }

        private string DiskDriveModel
        {
            get
            {
                switch (_virtualMachine)
                {
                    case EVirtualMachine.Citrix:
                        return "Citrix PV SCSI Disk";
                    case EVirtualMachine.MicrosoftHyperV:
                        return "Msft Virtual Disk";
                    case EVirtualMachine.OracleVirtualBox:
                        return "VBOX HARDDISK";
                    case EVirtualMachine.VMWare:
                        return "VMware Virtual S SCSI Disk Device";
                }
                return null;
            }
        }

        private string DiskDrivePNPDeviceID
        {
            get
            {
                switch (_virtualMachine)
                {
                    case EVirtualMachine.Citrix:
                        return "SCSI\\Disk&Ven_XenSRC&Prod_PVDISK\\000000";
                    case EVirtualMachine.MicrosoftHyperV:
                        return "SCSI\\Disk&VEN_MSFT&PROD_VIRTUAL_DISK\\000000";
                    case EVirtualMachine.OracleVirtualBox:
                        return "SCSI\\Disk&Ven_VBOX&Prod_HARDDISK\\000000";
                    case EVirtualMachine.VMWare:
                        return "SCSI\\Disk&Ven_VMware_&Prod_VMware_Virtual_S\\000000";
                }
                return null;
            }
        }

        /// <summary>
        /// Returns the first property whose expected value appears in the information, or
        /// EPropertyMatch.None. Order matters: for a BIOS object whose SerialNumber and Version
        /// both match, only BIOSSerialNumber is reported and logged.
        /// </summary>
        public EPropertyMatch GetPropertyMatch()
        {
            // The category is read here and read again before each later block, so exactly one
            // block runs if the object reports a single consistent category.
            var InformationType = _information.GetInformationType();
            if (InformationType == EInformationType.BIOS)
            {
                var biosInformation = (IBIOSInformation)_information;

                // The null check comes first because string.Contains throws on a null argument,
                // and the properties return null for machine types they do not cover.
                if (BiosManufacturer != null && Contains(biosInformation.Manufacturer, BiosManufacturer))

                {
                    return Return(EPropertyMatch.BIOSManufacturer, BiosManufacturer);
                }
                if (BiosSerialNumber != null && Contains(biosInformation.SerialNumber, BiosSerialNumber))
                {
                    return Return(EPropertyMatch.BIOSSerialNumber, BiosSerialNumber);
                }
                if (BiosSMBIOSBIOSVersion != null && Contains(biosInformation.SMBIOSBIOSVersion, BiosSMBIOSBIOSVersion))
                {
                    return Return(EPropertyMatch.BIOSSMBIOSBIOSVersion, BiosSMBIOSBIOSVersion);
                }
                if (BiosVersion != null && Contains(biosInformation.Version, BiosVersion))
                {
                    return Return(EPropertyMatch.BIOSVersion, BiosVersion);
                }

            }
            // When a BIOS object matches nothing, the remaining category tests fail and control
            // reaches the final None.
            if (_information.GetInformationType() == EInformationType.CDROMDrive)
            {
                var cdromDriveInformation = (ICDROMDriveInformation)_information;

                if (CdromDriveCaption != null && Contains(cdromDriveInformation.Caption, CdromDriveCaption))
                {
                    return Return(EPropertyMatch.CDROMDriveCaption, CdromDriveCaption);
                }
                if (CdromDriveDeviceID != null && Contains(cdromDriveInformation.DeviceID, CdromDriveDeviceID))
                {
                    return Return(EPropertyMatch.CDROMDriveDeviceID, CdromDriveDeviceID);
                }
                if (CdromDriveName != null && Contains(cdromDriveInformation.Name, CdromDriveName))
                {
                    return Return(EPropertyMatch.CDROMDriveName, CdromDriveName);
                }
                if (CdromDrivePNPDeviceID != null && Contains(cdromDriveInformation.PNPDeviceID, CdromDrivePNPDeviceID))
                {
                    return Return(EPropertyMatch.CDROMDrivePNPDeviceID, CdromDrivePNPDeviceID);
                }
            }
            if (_information.GetInformationType() == EInformationType.ComputerSystem)
            {
                var computerSystemInformation = (IComputerSystemInformation)_information;

                // Uses the IComputerSystemInformation overload, not the string-array one, so
                // manufacturer entries can be excluded according to SystemFamily.
                if (ComputerSystemManufacturer != null && Contains(computerSystemInformation, ComputerSystemManufacturer))
                {
                    return Return(EPropertyMatch.ComputerSystemManufacturer, ComputerSystemManufacturer);
                }
                if (ComputerSystemModel != null && Contains(computerSystemInformation.Model, ComputerSystemModel))
                {
                    return Return(EPropertyMatch.ComputerSystemModel, ComputerSystemModel);
                }

                if (ComputerSystemSystemFamily != null && Contains(computerSystemInformation.SystemFamily, ComputerSystemSystemFamily))
                {
                    return Return(EPropertyMatch.ComputerSystemSystemFamily, ComputerSystemSystemFamily);
                }

            }


            if (_information.GetInformationType() == EInformationType.DiskDrive)
            {
                var diskDriveInformation = (IDiskDriveInformation)_information;

                if (DiskDriveCaption != null && Contains(diskDriveInformation.Caption, DiskDriveCaption))
                {
                    return Return(EPropertyMatch.DiskDriveCaption, DiskDriveCaption);
                }
                if (DiskDriveModel != null && Contains(diskDriveInformation.Model, DiskDriveModel))
                {
                    return Return(EPropertyMatch.DiskDriveModel, DiskDriveModel);
                }
                if (DiskDrivePNPDeviceID != null && Contains(diskDriveInformation.PNPDeviceID, DiskDrivePNPDeviceID))
                {
                    return Return(EPropertyMatch.DiskDrivePNPDeviceID, DiskDrivePNPDeviceID);
                }
            }

            // Reached when the category is none of the four tested, or when no expected value was
            // found.
            return EPropertyMatch.None;
        }

        /// <summary>
        /// Scans Manufacturer for an entry containing propertyValue, but skips an entry when
        /// IsMicrosoftSurface flags it through the SystemFamily value at the same index.
        /// Manufacturer and SystemFamily are therefore treated as parallel arrays.
        /// </summary>
        private bool Contains(IComputerSystemInformation informationContainer, string propertyValue)
        {
            // Manufacturer must be non-null; the loop needs its Length.
            for (int index = 0; index < informationContainer.Manufacturer.Length; index++)
            {
                string[] manufacturers = informationContainer.Manufacturer;
                var manufacturer = manufacturers[index];
                if (manufacturer != null)
                {
                    // Ordinal, case-sensitive substring test, so "VMware" matches "VMware, Inc."
                    // but not "VMWARE".
                    if (!manufacturer.Contains(propertyValue))
                        continue;
                    // Example: Manufacturer {"A", MicrosoftCorporation} with SystemFamily {"B",
                    // "Parallels x"}. Index 1 contains the expected value but is skipped, so the
                    // method returns false.
                    if (IsMicrosoftSurface(propertyValue, informationContainer.SystemFamily, index))
                        continue;

                    return true;
                }

            }
            return false;
        }

        /// <summary>
        /// Returns true when any non-null entry contains propertyValue; an empty array gives false.
        /// The array itself must be non-null for the foreach to run.
        /// </summary>
        private bool Contains(string[] informationPropertyValues, string propertyValue)
        {
            foreach (var informationPropertyValue in informationPropertyValues)
            {
                if ((informationPropertyValue != null) && informationPropertyValue.Contains(propertyValue))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Logs which machine type was detected, by which property and expected value, then returns
        /// propertyMatch unchanged so callers can write "return Return(...)".
        /// </summary>
        private EPropertyMatch Return(EPropertyMatch propertyMatch, string propertyValue)
        {
            var message = "Reason: " + _virtualMachine.ToString() + " VM Detected by property " + propertyMatch.ToString() + " with value " + propertyValue + ".";
            // Passes fixed source and category strings and a fixed event number with the message.
            _logger.LogDebugEvent( message, "SecureClient", "VirtualMachineDetection", 298);
            return propertyMatch;
        }

        /// <summary>
        /// Returns true only when propertyValue equals MicrosoftCorporation and the system family
        /// at the same index contains the "Parallels" text. A true result makes the caller ignore
        /// that manufacturer entry.
        /// </summary>
        private bool IsMicrosoftSurface(string propertyValue, string[] systemFamilyValues, int systemFamilyIndex)
        {
            const string virtualMachineParallels = "Parallels";
            if (propertyValue == MicrosoftCorporation)
            {
                // A failed TryGetValue lookup means no system family exists for this index, so the
                // entry is not excluded.
                if (!systemFamilyValues.TryGetValue(systemFamilyIndex, out var systemFamilyValue))
                    return false;
                if ((systemFamilyValue != null) &&
                    systemFamilyValue.Contains(virtualMachineParallels))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
