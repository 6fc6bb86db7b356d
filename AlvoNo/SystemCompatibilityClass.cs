/*
 * Runs a fixed set of hardware and software checks and builds an XML document with one child
 * element per check under a root "Data" element. GetSystemCompatibilityData receives each minimum
 * requirement and hands it to a private method. That method measures the local machine through
 * WMI, the screen, the drives, the .NET helper or the system info library. It then writes Caption,
 * Required, Available and TestPassed children through AppendNewNodes. Each caption, required and
 * available text is written twice: once as fixed en-GB text from LocalizationHelper and once from
 * the Messages resource properties.
 */
using System;
using System.Xml;
using WindowsHost;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using System.Linq;
using AlvoNo.Utility;
using System.Collections.Generic;

namespace AlvoNo
{
    public static class LocalizationHelper
    {
        /// <summary>
        /// Looks up the resource key in the en-GB culture rather than the current one, so the first
        /// value given to each node is the same on every machine whatever its language settings.
        /// </summary>
        public static string GetDefaultLocalization(string localizationKey)
        {
            return AlvoNo.Localization.Resources.Messages.ResourceManager.GetString(localizationKey, new CultureInfo("en-GB"));
        }
    }
    /// <summary>
    ///  Main class of this application
    ///  Collects system informaiton and stores it in the XML following specific convention
    /// </summary>
    public class SystemCompatibilityClass
    {
        private const string SecureClientCentralProductCode = "{F3DAF0EF-3F48-43C8-8D5B-1308FDDFA69C}";
        /// <summary>
        /// Supplies the installed .NET release key and the pre-4.5 version. It is set once by a
        /// constructor and read only by the .NET check.
        /// </summary>
        private IDotNetFrameworkHelper _dotNetFrameworkHelper;

        /// <summary>
        /// Used for serializing every result node and for reading the installed Flash Player
        /// version.
        /// </summary>
        private readonly SystemInfoLibraryClass _systemInfoLibraryClass = new SystemInfoLibraryClass("E:\\Projects\\trunk\\DotNET\\AlvoNo\\TestHarness\\application.information");
        /// <summary>
        /// Used for the physical memory reading and for the byte-to-MB and MHz-to-GHz conversion
        /// factors used by the RAM, disk, video and processor checks.
        /// </summary>
        private readonly SystemInfoLibraryClass _systemInfoClass = new SystemInfoLibraryClass("E:\\Projects\\trunk\\DotNET\\AlvoNo\\TestHarness\\application.information");
        public SystemCompatibilityClass()
        {
            // The parameterless constructor binds the concrete wrapper, so the .NET check always
            // queries the real machine.
            _dotNetFrameworkHelper = new DotNetFrameworkHelperWrapper();
        }

        /// <summary>
        /// Lets a caller supply its own helper, so the .NET check can run against any
        /// implementation of the interface.
        /// </summary>
        public SystemCompatibilityClass(IDotNetFrameworkHelper dotNetFrameworkHelper)
        {
            _dotNetFrameworkHelper = dotNetFrameworkHelper;
        }

        /// <summary>
        /// Static, so one value is shared by every instance and must be assigned before
        /// GetSystemCompatibilityData runs. The expected form is comma-separated
        /// "releaseKey:version" pairs, for example "500:4.8,100:4.5". If it is null or empty, no
        /// installed version is looked up and the .NET check reports not available.
        /// </summary>
        public static string DotNetFrameworkVersion4Dot5AndHigherDetails { get; set; }

        /// <summary>
        /// Combines results of all tests into single XML document that is used in external application
        /// </summary>
        /// <returns>XML document with all tests resutls</returns>
        public XmlDataDocument GetSystemCompatibilityData(double ram, double videoRam, double freeDiskSpace, double flashVersion, string screenResolution, double dotNetVersion, int dotNetSpVersion, double clockSpeed, int numberOfCores)
        {
            // Every check receives the same root node and appends to its owner document, so this
            // document is the only result. The checks run in sequence, and their order here sets
            // the order of the child elements.
            XmlDataDocument systemCompatibleData = new XmlDataDocument();
            XmlNode systemDataRootNode = systemCompatibleData.CreateNode(XmlNodeType.Element, "Data", string.Empty);

            //Add Root node Data in XML document
            systemCompatibleData.AppendChild(systemDataRootNode);

            //Add Processor node in the XML document
            GetProcessorInfo(systemDataRootNode, clockSpeed, numberOfCores);

            //APP-2019 System RAM
            GetInstalledMemorySize(systemDataRootNode, ram);

            //APP-2019 Video Ram
            GetVideoMemoryInfo(systemDataRootNode, videoRam);

            //APP-2019 FreeDiscSpace
            GetDiskFreeSpace(systemDataRootNode, freeDiskSpace);

            //APP-2019 Operating System Info           
            GetOperatingSystemInfo(systemDataRootNode);

            //APP-2019 Dot Net Version 
            GetDotNetVersionInfo(systemDataRootNode, dotNetVersion, dotNetSpVersion);

            //APP-2019 Flash Version
            GetFlashVersion(systemDataRootNode, flashVersion);

            //APP-2019 Screen Resolution
            GetScreenResolution(systemDataRootNode, screenResolution);

            // Each check appends its element before doing any work that can throw, and then
            // swallows its own exceptions. A failed check therefore still leaves its element here,
            // though it may have no children.
            return systemCompatibleData;
        }

        /// <summary>
        /// Always appends exactly four children in the order Caption, Required, Available,
        /// TestPassed. It reads localizedValues at indexes 0 to 2, so callers must pass an array of
        /// at least three elements, and null entries are passed straight through.
        /// </summary>
        private void AppendNewNodes(XmlNode myRoot, string caption, string required, string available, bool testPassed, string[] localizedValues)
        {
            // The children must be created by the document that owns myRoot, or AppendChild would
            // reject them.
            XmlDocument doc = myRoot.OwnerDocument;
            // These are always in this orders in final application, culture doesn't change
            myRoot.AppendChild(this._systemInfoLibraryClass.SerializeValueToNode(doc, "Caption", caption, localizedValues[0]));
            myRoot.AppendChild(this._systemInfoLibraryClass.SerializeValueToNode(doc, "Required", required, localizedValues[1]));
            myRoot.AppendChild(this._systemInfoLibraryClass.SerializeValueToNode(doc, "Available", available, localizedValues[2]));
            // Encodes the result as "1" or "0" and passes no localized text, because the flag
            // needs none.
            myRoot.AppendChild(this._systemInfoLibraryClass.SerializeValueToNode(doc, "TestPassed", testPassed ? "1" : "0", null)); // TestPassed is always the same
        }

        /// <summary>
        /// Returns the version from the first pair, in the dictionary's enumeration order, whose
        /// key is at most the installed release key. It returns null if none match. For example,
        /// with pairs 500:4.8 then 100:4.5 and an installed key of 250, the 500 entry is skipped
        /// and 4.5 is returned. The entries therefore need to be ordered from highest key to lowest
        /// for the closest match to win.
        /// </summary>
        private Version GetDotNetVersion4Dot5AndHigher(Dictionary<int, string> releaseKeyVersionDictionary)
        {
            var installedDotNetReleaseKey = _dotNetFrameworkHelper.GetDotNetInstalledVersionReleaseKey4Dot5AndAbove();

            foreach (var releaseKeyVersion in releaseKeyVersionDictionary)
            {
                // A greater-or-equal comparison means an installed key newer than every listed key
                // still matches the first entry.
                if (installedDotNetReleaseKey >= Convert.ToInt32(releaseKeyVersion.Key))
                {
                    return new Version(releaseKeyVersion.Value);
                }
            }
            return null;
        }

        /// <summary>
        /// Add DotNet Version Info
        /// </summary>
        /// <param name="myRoot"></param>
        private void GetDotNetVersionInfo(XmlNode myRoot, double dotNetVersion, int dotNetSPVersion)
        {
            // The dotNet element is appended first, so a failure caught below leaves an empty
            // dotNet element in the document.
            try
            {
                XmlNode dotNetNode = myRoot.OwnerDocument.CreateNode(XmlNodeType.Element, "dotNet", string.Empty);
                myRoot.AppendChild(dotNetNode);

                // Builds a three-part required version. The number is forced to one decimal with
                // the invariant culture and the service pack is added as the build. For example,
                // 4.5 with service pack 2 becomes "4.5.2", and 4.72 would be rounded to "4.7".
                // Because of this, Build on the required version is never -1.
                Version dotNetVersionRequired = new Version(dotNetVersion.ToString("0.0", CultureInfo.InvariantCulture) + "." + dotNetSPVersion.ToString(CultureInfo.InvariantCulture));
                bool testPassed = false;
                Version installedVersion = null;

                // The pre-4.5 lookup is inside this branch, so it is only tried when the
                // release-key list is configured.
                if (!string.IsNullOrEmpty(DotNetFrameworkVersion4Dot5AndHigherDetails))
                {
                    // Splits on commas and then on colons, taking the first part as an int key and
                    // the last as the version text. A duplicate key, or a key that is not an
                    // integer, throws here and is caught by the outer catch, leaving the dotNet
                    // element empty.
                    var releaseKeyVersionDictionary = DotNetFrameworkVersion4Dot5AndHigherDetails.Split(',').ToDictionary(k => Convert.ToInt32(k.Split(':').First(), NumberFormatInfo.InvariantInfo), v => v.Split(':').Last());
                    installedVersion = GetDotNetVersion4Dot5AndHigher(releaseKeyVersionDictionary);

                    if (installedVersion == null)
                    {
                        // Falls back to the pre-4.5 version when no release key matched.
                        installedVersion = this._dotNetFrameworkHelper.GetDotNetVersionLowerThen4Dot5();
                    }
                    if (installedVersion != null)
                    {
                        // Passes when the installed version is equal to or newer than the required
                        // one. Version comparison treats an undefined build (-1) as lower than any
                        // defined build, so 4.5 is older than 4.5.0.
                        testPassed = !(installedVersion.CompareTo(dotNetVersionRequired) < 0);

                        // An installed version parsed from two parts has Build -1, so it is shown
                        // as 0. For example, 4.5 is displayed with service pack 0.
                        string[] localizationArray = new[] {
                        Localization.Resources.Messages.NetFramework,
                        string.Format(CultureInfo.InvariantCulture, Localization.Resources.Messages.NetVersionSpFormat,
                            dotNetVersionRequired.Major, dotNetVersionRequired.Minor, dotNetVersionRequired.Build == -1 ? 0 : dotNetVersionRequired.Build),
                        string.Format(CultureInfo.InvariantCulture, Localization.Resources.Messages.NetVersionSpFormat,
                            installedVersion.Major, installedVersion.Minor, installedVersion.Build == -1 ? 0 : installedVersion.Build)
                    };

                        AppendNewNodes(dotNetNode, LocalizationHelper.GetDefaultLocalization("NetFramework"),
                            string.Format(CultureInfo.InvariantCulture, LocalizationHelper.GetDefaultLocalization("NetVersionSpFormat"),
                            dotNetVersionRequired.Major, dotNetVersionRequired.Minor, dotNetVersionRequired.Build == -1 ? 0 : dotNetVersionRequired.Build),
                             string.Format(CultureInfo.InvariantCulture, LocalizationHelper.GetDefaultLocalization("NetVersionSpFormat"),
                            installedVersion.Major, installedVersion.Minor, installedVersion.Build == -1 ? 0 : installedVersion.Build), testPassed, localizationArray);
                    }
                }

                // Covers both an empty release-key list and a failed lookup. Available is reported
                // as not available and testPassed stays false.
                if (installedVersion == null)
                {
                    string[] localizationArray = new[] {
			      	    Localization.Resources.Messages.NetFramework,
                        string.Format(CultureInfo.InvariantCulture, Localization.Resources.Messages.NetVersionSpFormat, dotNetVersionRequired.Major, dotNetVersionRequired.Minor, dotNetVersionRequired.Build),
                        Localization.Resources.Messages.NotAvailable
                    };

                    AppendNewNodes(dotNetNode, LocalizationHelper.GetDefaultLocalization("NetFramework"),
                       string.Format(CultureInfo.InvariantCulture, LocalizationHelper.GetDefaultLocalization("NetVersionSpFormat"), dotNetVersionRequired.Major, dotNetVersionRequired.Minor, dotNetVersionRequired.Build), LocalizationHelper.GetDefaultLocalization("NotAvailable"), testPassed, localizationArray);
                }

            }
            catch
            {

            }
        }
        /// <summary>
        /// Add Operating System Info
        /// </summary>
        /// <param name="myRoot"></param>
        private void GetOperatingSystemInfo(XmlNode myRoot)
        {
            // The operatingSystem element is appended before the WMI query, so a query or
            // conversion failure leaves it empty.
            try
            {
                //Create operating system node and add to Data node
                XmlDocument doc = myRoot.OwnerDocument;
                bool testPassed = false;
                XmlNode operatingSystemNode = doc.CreateNode(XmlNodeType.Element, "operatingSystem", string.Empty);
                myRoot.AppendChild(operatingSystemNode);

                OperatingSystem os = Environment.OSVersion;

                // Queries WMI for the operating system's name and service pack numbers.
                using (ManagementObjectSearcher objOS = new ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM Win32_OperatingSystem"))
                {
                    string installedName = string.Empty;
                    int spMajorVersion = 0;
                    int spMinorVersion = 0;
                    string sp = string.Empty;

                    // The variables are overwritten on every pass, so if several objects are
                    // returned, the last one's values are reported.
                    foreach (ManagementObject os1 in objOS.Get())
                    {
                        // Keeps only the text before the first '|' in the WMI Name value.
                        installedName = os1["Name"].ToString().Split('|')[0];
                        spMajorVersion = Convert.ToInt32(os1["ServicePackMajorVersion"].ToString(), CultureInfo.InvariantCulture);
                        spMinorVersion = Convert.ToInt32(os1["ServicePackMinorVersion"].ToString(), CultureInfo.InvariantCulture);
                        // Produces text such as "2.0" for service pack 2 with minor version 0.
                        sp = (spMajorVersion + "." + spMinorVersion);
                    }

                    // Any platform other than Win32NT leaves testPassed false.
                    if (os.Platform.ToString() == "Win32NT")
                    {
                        // Major 5 passes only for minor 0 with service pack 4 or later, or minor 1
                        // with service pack 2 or later. Any other minor version under 5 stays
                        // false. Majors 6, 10, 11 and anything above 11 pass, and every other
                        // major fails.
                        switch (os.Version.Major)
                        {
                            case 5:
                                if (os.Version.Minor == 0)
                                    testPassed = spMajorVersion >= 4 ? true : false;
                                if (os.Version.Minor == 1)
                                    testPassed = spMajorVersion >= 2 ? true : false;
                                break;
                            case 6:
                                testPassed = true;
                                break;
                            case 10:
                                testPassed = true;
                                break;
                            case 11:
                                testPassed = true;
                                break;
                            default:
                                if (os.Version.Major > 11)
                                    testPassed = true;
                                else
                                    testPassed = false;
                                break;
                        }
                    }

                    // Only the Available text varies by machine. The caption and the supported-OS
                    // text are fixed resources.
                    string[] localizationArray = new[] {
						Localization.Resources.Messages.OperatingSystem,
						Localization.Resources.Messages.SupportedOSs,
						string.Format(CultureInfo.InvariantCulture, Localization.Resources.Messages.OsVersionSpFormat, installedName, sp)
                    };

                    AppendNewNodes(operatingSystemNode, LocalizationHelper.GetDefaultLocalization("OperatingSystem"), LocalizationHelper.GetDefaultLocalization("SupportedOSs"),
                        string.Format(CultureInfo.InvariantCulture, LocalizationHelper.GetDefaultLocalization("OsVersionSpFormat"), installedName, sp), testPassed, localizationArray);
                }
            }
            catch
            {

            }
        }
        /// <summary>
        /// Add Installed Memory Size.
        /// </summary>
        /// <param name="myRoot"></param>
        private void GetInstalledMemorySize(XmlNode myRoot, double ram)
        {
            try
            {
                // Root childnode for installed memory in the XML document
                XmlNode systemRamNode = myRoot.OwnerDocument.CreateNode(XmlNodeType.Element, "systemRAM", string.Empty);
                // Both the required and installed values are in MB, as the " MB" suffixes below
                // show.
                myRoot.AppendChild(systemRamNode);

                bool testPassed = false;
                // Divides the physical memory in bytes by the library's conversion factor and
                // rounds to two decimals before comparing.
                double installedRAM = Math.Round(_systemInfoClass.GetInstalledPhysicalMemory() / _systemInfoClass.ByteToMBConvertionFactor, 2);
                testPassed = installedRAM >= ram;

                // Only the caption is localized. Null entries leave the Required and Available
                // values unlocalized.
                string[] localizationArray = new[] {
					Localization.Resources.Messages.RAM,
					null,
					null
				};

                AppendNewNodes(systemRamNode, LocalizationHelper.GetDefaultLocalization("RAM"), ram + " MB", installedRAM + " MB", testPassed, localizationArray);
            }
            catch
            {

            }
        }
        /// <summary>
        /// Add Screen Resolution Info
        /// </summary>
        /// <param name="myRoot"></param>
        private void GetScreenResolution(XmlNode myRoot, string screenResolution)
        {
            try
            {
                //Screen resolution data node
                XmlNode screenResolutionNode = myRoot.OwnerDocument.CreateNode(XmlNodeType.Element, "screenResolution", string.Empty);
                myRoot.AppendChild(screenResolutionNode);

                // Measures only the primary screen, using its full bounds.
                int height = Screen.PrimaryScreen.Bounds.Height;
                int width = Screen.PrimaryScreen.Bounds.Width;
                bool testPassed = false;

                // The requirement is split on an uppercase 'X', as in "1024X768". Any other
                // separator gives a single part, and indexing the second part throws. The
                // exception is caught, leaving the screenResolution element empty.
                string[] minimumScreenSizes = screenResolution.Split('X');

                // Width and height must both meet their minimum, so a 1280x720 screen fails a
                // 1024X768 requirement on height.
                testPassed = (width >= int.Parse(minimumScreenSizes[0], CultureInfo.InvariantCulture) && height >= int.Parse(minimumScreenSizes[1], CultureInfo.InvariantCulture));

                string[] localizationArray = new[] {
					Localization.Resources.Messages.ScreenResolution,
					null,
					string.Format(CultureInfo.InvariantCulture, Localization.Resources.Messages.ScreenResolutionFormat, width, height)
				};

                AppendNewNodes(screenResolutionNode, LocalizationHelper.GetDefaultLocalization("ScreenResolution"), screenResolution, string.Format(CultureInfo.InvariantCulture, LocalizationHelper.GetDefaultLocalization("ScreenResolutionFormat"), width, height), testPassed, localizationArray);
            }
            catch
            {

            }
        }
        /// <summary>
        /// Add Installed Flash Version
        /// </summary>
        /// <param name="myRoot"></param>
        private void GetFlashVersion(XmlNode myRoot, double flashVersion)
        {
            try
            {
                XmlNode flashNode = myRoot.OwnerDocument.CreateNode(XmlNodeType.Element, "flashVersion", string.Empty);
                myRoot.AppendChild(flashNode);

                bool testPassed = false;
                // The installed version is read from the system info library, and a value of 0 is
                // treated below as not installed.
                double installedFlashVersion = _systemInfoLibraryClass.GetAvailableFlashPlayerVersion();
                testPassed = installedFlashVersion >= flashVersion;
                string available = installedFlashVersion.ToString(CultureInfo.InvariantCulture);
                string localizedAvailable = null;
                // When no version is found, Available becomes a message built from the required
                // version instead of "0". The check fails whenever the required version is above
                // 0.
                if (installedFlashVersion == 0)
                {
                    available = string.Format(CultureInfo.InvariantCulture, LocalizationHelper.GetDefaultLocalization("NotInstalledOrOlderThanFersionFormat"), flashVersion);
                    localizedAvailable = string.Format(CultureInfo.InvariantCulture, Localization.Resources.Messages.NotInstalledOrOlderThanFersionFormat, flashVersion);
                }

                string[] localizationArray = new[] {
					Localization.Resources.Messages.FlashVersion,
					null,
					localizedAvailable
				};
                AppendNewNodes(flashNode, Localization.Resources.Messages.FlashVersion, flashVersion.ToString(CultureInfo.InvariantCulture), available,
                    testPassed, localizationArray);

            }
            catch
            {
            }
        }

        /// <summary>
        /// Add FreeDiscSpace
        /// </summary>
        /// <param name="myRoot"></param>
        private void GetDiskFreeSpace(XmlNode myRoot, double freeDiskSpace)
        {
            try
            {
                // The requirement and the measured value are both compared in MB.
                XmlNode freeDiskSpaceNode = myRoot.OwnerDocument.CreateNode(XmlNodeType.Element, "freeDiskSpace", string.Empty);
                myRoot.AppendChild(freeDiskSpaceNode);
                bool testPassed = false;

                double freeSpace = 0;

                // Returns 0 when the application's drive is not found, which fails any positive
                // requirement.
                freeSpace = GetFreeDiscSpaceOnInstalledDisc();
                
                testPassed = freeSpace >= freeDiskSpace;
                string[] localizationArray = new[] {
					Localization.Resources.Messages.FreeDiskSpace,
					null,
					null
				};

                // The measured value is rounded to whole MB for display only. The comparison above
                // uses the two-decimal value.
                AppendNewNodes(freeDiskSpaceNode, LocalizationHelper.GetDefaultLocalization("FreeDiskSpace"), freeDiskSpace + " MB", Math.Round(freeSpace, 0) + " MB", testPassed, localizationArray);
            }
            catch
            {

            }
        }

        /// <summary>
        /// Finds the drive whose name equals the root of the application's base directory, for
        /// example "C:\" for an application under C:\. It returns that drive's space in MB rounded
        /// to two decimals, or 0 on no match or any exception.
        /// </summary>
        public double GetFreeDiscSpaceOnInstalledDisc()
        {
            double freeSpace = 0;

            try
            {
                DriveInfo[] allDrives = DriveInfo.GetDrives();
                // DriveInfo.Name includes the trailing separator, which matches the format
                // Path.GetPathRoot returns for a local drive path.
                string rootPath = Path.GetPathRoot(AppDomain.CurrentDomain.BaseDirectory);

                foreach (DriveInfo d in allDrives)
                {
                    if (d.Name == rootPath)
                    {
                        // Removable drives report their total size rather than their free space.
                        if (d.DriveType == DriveType.Removable)
                        {
                            freeSpace = Math.Round(Convert.ToDouble(d.TotalSize) / _systemInfoClass.ByteToMBConvertionFactor, 2);
                        }
                        else
                        {
                            freeSpace = Math.Round(Convert.ToDouble(d.TotalFreeSpace) / _systemInfoClass.ByteToMBConvertionFactor, 2);
                        }
                    }
                }
            }
            catch
            {
            }
            return freeSpace;
        }

        /// <summary>
        /// Add Installed Video Memory Information
        /// </summary>
        /// <param name="myRoot"></param>
        private void GetVideoMemoryInfo(XmlNode myRoot, double videoRam)
        {
            try
            {
                // The graphicsCardRAM element is appended before the WMI query, so a failed query
                // leaves it empty.
                XmlDocument doc = myRoot.OwnerDocument;
                double maxVideoMemoryInstalled = 0;
                XmlNode graphicsCardNode = doc.CreateNode(XmlNodeType.Element, "graphicsCardRAM", string.Empty);
                myRoot.AppendChild(graphicsCardNode);

                // Queries WMI for every video controller, and the largest adapter memory is taken
                // as the machine's value.
                using (ManagementObjectSearcher objVideo = new ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM Win32_VideoController"))
                {
                    //Get max video memory installed
                    foreach (ManagementObject videoObject in objVideo.Get())
                    {
                        if (maxVideoMemoryInstalled <= Math.Round(Convert.ToDouble(videoObject["AdapterRAM"], CultureInfo.InvariantCulture) / _systemInfoClass.ByteToMBConvertionFactor))
                            maxVideoMemoryInstalled = Math.Round(Convert.ToDouble(videoObject["AdapterRAM"], CultureInfo.InvariantCulture) / _systemInfoClass.ByteToMBConvertionFactor);
                    }

                    bool testPassed = false;
                    string installedMemory = Localization.Resources.Messages.InformationNotAvailable;

                    // A maximum of 0 means no size was reported. In that case the check is passed
                    // and Available shows the information-not-available text from the Messages
                    // resources.
                    if (maxVideoMemoryInstalled != 0)
                    {
                        testPassed = maxVideoMemoryInstalled >= videoRam;
                        installedMemory = maxVideoMemoryInstalled + " MB";
                    }
                    else
                        testPassed = true;

                    string[] localizationArray = new[] {
						Localization.Resources.Messages.GraphicsCardMemory,
						null,
						null
					};

                    AppendNewNodes(graphicsCardNode, LocalizationHelper.GetDefaultLocalization("GraphicsCardMemory"), videoRam + " MB", installedMemory, testPassed, localizationArray);
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Gets Processor Information
        /// </summary>
        /// <param name="myRoot"></param>
        private void GetProcessorInfo(XmlNode myRoot, double minimumClockSpeed, int minimumCores)
        {
            try
            {
                // The clock speed is accumulated in GHz using the library's MHz-to-GHz factor. The
                // core count is compared as a whole number.
                double maxClockSpeed = 0;
                int maxNumberOfCore = 0;

                //Create processor node and add to Data node
                XmlNode processorNode = myRoot.OwnerDocument.CreateNode(XmlNodeType.Element, "processor", string.Empty);
                myRoot.AppendChild(processorNode);

                // Queries WMI for each processor object.
                using (ManagementObjectSearcher mosProcessor = new ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM Win32_Processor"))
                {
                    foreach (ManagementObject moProcessor in mosProcessor.Get())
                    {

                        //Get maximum clock speed
                        maxClockSpeed += (Convert.ToDouble(moProcessor["MaxClockSpeed"], CultureInfo.InvariantCulture) / _systemInfoClass.MHZToGHZConvertionFactor);

                        maxNumberOfCore = 1;
                        //Get maximum number of core of processor present on machine
                        try
                        {
                            // Conversion failures are caught here, so a bad NumberOfCores value
                            // leaves the current core count unchanged instead of aborting the
                            // check.
                            int numOfCore = Convert.ToInt32(moProcessor["NumberOfCores"], CultureInfo.InvariantCulture);
                            if (numOfCore > maxNumberOfCore) maxNumberOfCore = numOfCore;
                        }
                        catch { }
                    }

                    //Compare information with passed parameters
                    bool testPassed = (maxClockSpeed >= minimumClockSpeed && maxNumberOfCore >= minimumCores);

                    string requiredCpuLocalized, requiredCpuNotLocalized, availableCpuLocalized, availableCpuNotLocalized;

                    // The required-text format depends on the requested core count, so a
                    // single-core requirement uses the single-core format.
                    if (minimumCores > 1)
                    {
                        requiredCpuLocalized = string.Format(CultureInfo.InvariantCulture, LocalizationHelper.GetDefaultLocalization("RequiredCpu_MultiCore_Format"), minimumClockSpeed, minimumCores);
                        requiredCpuNotLocalized = string.Format(CultureInfo.InvariantCulture, Localization.Resources.Messages.RequiredCpu_MultiCore_Format, minimumClockSpeed, minimumCores);
                    }
                    else
                    {
                        requiredCpuLocalized = string.Format(CultureInfo.InvariantCulture, LocalizationHelper.GetDefaultLocalization("RequiredCpu_SingleCore_Format"), minimumClockSpeed, minimumCores);
                        requiredCpuNotLocalized = string.Format(CultureInfo.InvariantCulture, Localization.Resources.Messages.RequiredCpu_SingleCore_Format, minimumClockSpeed, minimumCores);
                    }

                    availableCpuLocalized = null;
                    availableCpuNotLocalized = null;

                    // The available-text format depends on the measured core count, independently
                    // of the requirement.
                    if (maxNumberOfCore > 1)
                    {
                        availableCpuLocalized = string.Format(CultureInfo.InvariantCulture, LocalizationHelper.GetDefaultLocalization("AvailableCpu_MultiCore_Format"), maxClockSpeed);
                        availableCpuNotLocalized = string.Format(CultureInfo.InvariantCulture, Localization.Resources.Messages.AvailableCpu_MultiCore_Format, maxClockSpeed);
                    }
                    else
                    {
                        availableCpuLocalized = string.Format(CultureInfo.InvariantCulture, LocalizationHelper.GetDefaultLocalization("AvailableCpu_SingleCore_Format"), maxClockSpeed);
                        availableCpuNotLocalized = string.Format(CultureInfo.InvariantCulture, Localization.Resources.Messages.AvailableCpu_SingleCore_Format, maxClockSpeed);
                    }

                    // Unlike the other checks, all three localized values are filled in, because
                    // the required and available texts are formatted from resources.
                    string[] localizationArray = new[] {
						Localization.Resources.Messages.Processor,
                        requiredCpuNotLocalized,
                        availableCpuNotLocalized
					};

                    AppendNewNodes(processorNode, LocalizationHelper.GetDefaultLocalization("Processor"), requiredCpuLocalized, availableCpuLocalized,
                        testPassed, localizationArray);
                }
            }
            catch { }
        }

    }
}
