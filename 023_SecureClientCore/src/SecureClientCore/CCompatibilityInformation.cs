/*
 * Runs a hardware and software compatibility check against minimum requirements from a replaceable
 * constants source, keeps the XML result, and turns its failed entries into a table for display.
 * The constructor gathers the minimums, asks SystemCompatibilityClass for the result document,
 * then passes it through DebugPrintCompatibilityTestResult. That method sets
 * SystemCompatibilityFailedStatus and may rewrite failed .NET Framework entries as passed.
 * getResultData reads the same document afterwards, so rewritten entries are left out of the
 * table. Each row carries localized text and, when the entry names one, the bytes of an image file
 * from the compatibilityImages folder.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Xml;
using SecureClientCore.Logging;
using AlvoNo;
using SecureClientCore.Utility;

namespace SecureClientCore
{
    // Compatibility Class
    public sealed class CCompatibilityInformation
    {
        private const string LocalizedValueAttr = "localizedValue";
        private const string CaptionNode = "Caption";
        private const string RequiredNode = "Required";
        private const string AvailableNode = "Available";
        private const string ImageNode = "Image";
        private const string TestPassedNode = "TestPassed";
        /// <summary>
        /// Public and static so another constants source can be set before any instance is built;
        /// the constructor reads every minimum through its GetConstants.
        /// </summary>
        public static IConstantsFactory ConstantsFactory = new CConstantsFactory();
        private XmlDataDocument m_SystemCompatibilityTestResult;

        /// <summary>
        /// Default Constructor
        /// </summary>
        public CCompatibilityInformation()
        {
            // Starts false; within this class only DebugPrintCompatibilityTestResult sets it to
            // true.
            SystemCompatibilityFailedStatus = false;

            try
            {
                double requiredProcessorCpuSpeed = ConstantsFactory.GetConstants().SYSTEM_REQUIREMENT_MINIMUM_PROCESSOR_CLOCK_SPEED;
                int requiredProcessorNumberOfCores = ConstantsFactory.GetConstants().SYSTEM_REQUIREMENT_MINIMUM_NUMBER_OF_CORES_IN_THE_PROCESSOR;
                double requiredProcessorRAMSize = ConstantsFactory.GetConstants().SYSTEM_REQUIREMENT_MINIMUM_RAM;
                double requiredGraphicCardRAMSize = ConstantsFactory.GetConstants().SYSTEM_REQUIREMENT_MINIMUM_GRAPHICCARD_RAM;
                double requiredHDDFreeSpaceSize = ConstantsFactory.GetConstants().SYSTEM_REQUIREMENT_MINIMUM_HARDDISK_FREE_SPACE;
                double requiredFlashVersion = ConstantsFactory.GetConstants().SYSTEM_REQUIREMENT_MINIMUM_FLASH_VERSION;
                string requiredResolution = ConstantsFactory.GetConstants().SYSTEM_REQUIREMENT_MINIMUM_RESOLUTION;

                // In unified client mode the .NET version and service pack minimums come from the
                // unified client pair of constants, otherwise from the standard pair; both lines
                // test the same flag, so the two values come from the same pair.
                double requiredDotNetVersion = ConstantsFactory.GetConstants().UNIFIED_CLIENT_MODE ? ConstantsFactory.GetConstants().SYSTEM_REQUIREMENT_MINIMUM_DOTNET_VERSION_UNIFIED_CLIENT : ConstantsFactory.GetConstants().SYSTEM_REQUIREMENT_MINIMUM_DOTNET_VERSION;
                int requiredDotNetServicePack = ConstantsFactory.GetConstants().UNIFIED_CLIENT_MODE ? ConstantsFactory.GetConstants().SYSTEM_REQUIREMENT_MINIMUM_DOTNET_SERVICEPACK_UNIFIED_CLIENT : ConstantsFactory.GetConstants().SYSTEM_REQUIREMENT_MINIMUM_DOTNET_SERVICEPACK;

                // Assigned on the class before the instance below is created and queried.
                SystemCompatibilityClass.DotNetFrameworkVersion4Dot5AndHigherDetails = ConstantsFactory.GetConstants().DOTNET_FRAMEWORK_VERSION_4DOT5_AND_HIGHER_DETAILS;

                SystemCompatibilityClass systemCompatibilityClass = new SystemCompatibilityClass();

                Logger.GetInstance().LogDebugEvent("Compatibility Test was successfully created.", CSecureClientConsts.SYSTEM_LOG_CATEGORY, CSecureClientConsts.EVENT_ID, 33);

                // The arguments are positional and several are doubles, so reordering them still
                // compiles but compares against the wrong minimum; the order is RAM, graphics RAM,
                // free disk, Flash, resolution, .NET version, service pack, CPU speed, cores.
                SystemCompatibilityTestResult =  systemCompatibilityClass.GetSystemCompatibilityData(requiredProcessorRAMSize, requiredGraphicCardRAMSize, requiredHDDFreeSpaceSize, requiredFlashVersion, requiredResolution, requiredDotNetVersion, requiredDotNetServicePack, requiredProcessorCpuSpeed, requiredProcessorNumberOfCores);

                Logger.GetInstance().LogDebugEvent(string.Format("SystemCompatibilityTestResult returned = \r\n{0}", SystemCompatibilityTestResult.OuterXml), CSecureClientConsts.SYSTEM_LOG_CATEGORY, CSecureClientConsts.EVENT_ID, 82);

                // Must follow the assignment above, since it reads and may edit
                // SystemCompatibilityTestResult.
                DebugPrintCompatibilityTestResult(ConstantsFactory.GetConstants().ALLOW_GRAPHICS_CARD_CHECK_TO_IGNORE_UNKNOWN_VALUES);
            }
            catch (Exception ex)
            {
                SecureClientCore.Logging.Logger.GetInstance().LogCriticalError(ex.Message, CSecureClientConsts.SYSTEM_LOG_CATEGORY, CSecureClientConsts.EVENT_ID, 0);
                // Rethrown after logging, so a failed check means no instance is created.
                throw;
            }
        }

        /// <summary>
        /// Scans the second level of the result document for entries whose TestPassed text equals
        /// TEST_FAILED. A failed .NET Framework entry is rewritten as passed unless debugPrintFlag
        /// is false and its Available text contains "1.0" or "1.1"; then it stays failed and sets
        /// SystemCompatibilityFailedStatus. Any other failed entry sets the status. With the flag
        /// false, Available "1.1" keeps the failure, while "4.0" becomes passed.
        /// </summary>
        private void DebugPrintCompatibilityTestResult(bool debugPrintFlag)
        {
            try
            {
                foreach (XmlNode node in SystemCompatibilityTestResult.ChildNodes)
                {
                    foreach (XmlElement child in node.ChildNodes)
                    {
                        if (child[TestPassedNode].InnerText == CSecureClientConsts.TEST_FAILED)
                        {
                            string childNodeName = child.Name.ToLower();
                            switch (childNodeName)
                            {
                                case ".net framework":
                                    {
                                        if (false == debugPrintFlag)
                                        {
                                            if (child[AvailableNode].InnerText.ToLower().Contains("1.0") || child[AvailableNode].InnerText.ToLower().Contains("1.1"))
                                            {
                                                SystemCompatibilityFailedStatus = true;
                                                // This break leaves the switch, skipping the rewrite
                                                // to passed below.
                                                break;
                                            }
                                        }
                                        child[TestPassedNode].InnerText = CSecureClientConsts.TEST_PASSED;
                                        break;
                                    }

                                default:
                                    {
                                        SystemCompatibilityFailedStatus = true;
                                        break;
                                    }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // A child that is not an element or lacks a TestPassed element throws; the error
                // is logged and the scan stops, leaving later entries unchanged.
                Logger.GetInstance().LogException(ex, CSecureClientConsts.DBGPRINT_COMPATIBILITY, string.Format("Custom Ignored Compatibility Exception: \r\n{0}", ex.Message));
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Converst the Compatibility data to a datatable
        /// </summary>
        /// <returns></returns>
        public DataTable getResultData()
        {
            String strSaveFolder;
            DataTable results;
            try
            {
                // The image column holds bytes; the other three take the Caption, Required and
                // Available texts.
                DataTable dataTable = new DataTable("tblCompatibilityResults");

                // The Image element's text is appended to this path, so it is read relative to the
                // application's base directory.
                strSaveFolder = AppDomain.CurrentDomain.BaseDirectory + "compatibilityImages/";

                dataTable.Columns.Add("image", typeof(Byte[]));
                dataTable.Columns.Add(CaptionNode, typeof(string));
                dataTable.Columns.Add(RequiredNode, typeof(string));
                dataTable.Columns.Add(AvailableNode, typeof(string));

                foreach (XmlNode node in SystemCompatibilityTestResult.ChildNodes)
                {
                    foreach (XmlElement childNode in node.ChildNodes)
                    {
                        // Only entries still failed after the constructor's rewrite become rows,
                        // so a table with no rows means every entry passed.
                        if (childNode[TestPassedNode].InnerText == CSecureClientConsts.TEST_FAILED)
                        {
                            DataRow dataRow = dataTable.NewRow();

                            dataRow[CaptionNode] = getLocalizedValue(childNode[CaptionNode]);
                            dataRow[RequiredNode] = getLocalizedValue(childNode[RequiredNode]);
                            dataRow[AvailableNode] = getLocalizedValue(childNode[AvailableNode]);

                            // The cell is null when the entry has no Image element or its file
                            // cannot be read.
                            dataRow["image"] = childNode[ImageNode] != null ? convertImageToBytes(strSaveFolder + childNode[ImageNode].InnerText) : null;

                            dataTable.Rows.Add(dataRow);
                        }
                    }
                }

                results = dataTable;
            }
            catch (Exception ex)
            {
                Logger.GetInstance().LogException(ex, CSecureClientConsts.DBGPRINT_COMPATIBILITY, "Ignored Compatibility Exception");
                Console.WriteLine(ex.Message);
                // Any exception discards the partly built table, so callers get null rather than a
                // partial result.
                results = null;
            }
            return results;
        }

        /// <summary>
        /// Reads the whole file into a byte array; any error, such as a missing file or a length
        /// above int.MaxValue, is logged and gives null.
        /// </summary>
        private byte[] convertImageToBytes(String imagelocation)
        {
            byte[] returnArray;
            try
            {
                FileStream Fs = new FileStream(imagelocation, FileMode.Open);
                BinaryReader Br = new BinaryReader(Fs);
                returnArray = new byte[Fs.Length + 1];
                returnArray = Br.ReadBytes(Convert.ToInt32(Fs.Length));
                Br.Close();
                Fs.Close();
            }
            catch (Exception ex)
            {
                Logger.GetInstance().LogException(ex, CSecureClientConsts.SYSTEM_LOG_CATEGORY, CSecureClientConsts.SYSTEM_MESSSAGE_WITH_NO_EVENT_ID);
                returnArray = null;
            }
            return returnArray;
        }

        /// <summary>
        /// For &lt;Caption localizedValue="A"&gt;B&lt;/Caption&gt; this returns "A"; without the
        /// attribute it returns "B". A null element throws, which getResultData turns into a null
        /// table.
        /// </summary>
        private static String getLocalizedValue(XmlElement element)
        {
            if (element.HasAttribute(LocalizedValueAttr))
            {
                return element.Attributes[LocalizedValueAttr].Value;
            }
            else
            {
                return element.InnerText;
            }
        }

        #region Properties...

        /// <summary>
        /// Set to true by DebugPrintCompatibilityTestResult for each failure it keeps; this class
        /// does not clear it afterwards.
        /// </summary>
        public bool SystemCompatibilityFailedStatus { get; set; }

        public XmlDataDocument SystemCompatibilityTestResult
        {
            get { return m_SystemCompatibilityTestResult; }
            set { m_SystemCompatibilityTestResult = value; }
        }

        /// <summary>
        /// Get the client Information
        /// </summary>
        public string ClientInformation
        {
            // Returns the full result XML as text, including entries rewritten as passed.
            get { return m_SystemCompatibilityTestResult.OuterXml; }
        }

        #endregion Properties...
    }
}
