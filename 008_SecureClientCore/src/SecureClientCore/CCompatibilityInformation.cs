/*
 * Reads minimum hardware and software requirements from the constants supplied by the shared
 * ConstantsFactory, runs SystemCompatibilityClass against them and keeps the XML result document
 * it returns. The constructor does all of this in order: it assigns the document first, then walks
 * it to set one failed flag, then logs the serialised XML. Both that walk and getResultData visit
 * the element children of each top-level node of the document. getResultData turns passed checks
 * into a DataTable for display. The constructor logs and rethrows any error, while the other
 * methods log and swallow theirs.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Xml;
using AlvoNo;
using Surpass.Common.Utility.Xml;
using SecureClientCore.Logging;
using SecureClientCore.Utility;

namespace SecureClientCore
{
    public sealed class CCompatibilityInformation
    {
        /// <summary>
        /// Public and static, so replacing it changes the constants used by every instance
        /// constructed afterwards.
        /// </summary>
        public static IConstantsFactory ConstantsFactory = new CConstantsFactory();

        public CCompatibilityInformation()
        {
            // The flag starts false and only the status walk below can turn it true.
            SystemCompatibilityFailedStatus = false;
            try
            {
                var cryptography = ConstantsFactory.GetConstants();
                var minRam = cryptography.SYSTEM_REQUIREMENT_MINIMUM_RAM;
                var minGraphicsCardRam = cryptography.SYSTEM_REQUIREMENT_MINIMUM_GRAPHICCARD_RAM;
                var minFreeStorage = cryptography.SYSTEM_REQUIREMENT_MINIMUM_HARDDISK_FREE_SPACE;
                var minFlashVersion = cryptography.SYSTEM_REQUIREMENT_MINIMUM_FLASH_VERSION;
                var minResolution = cryptography.SYSTEM_REQUIREMENT_MINIMUM_RESOLUTION;
                // In unified client mode the .NET version and service pack minimums come from the
                // unified-client constants instead of the standard ones.
                var minDotNet = cryptography.UNIFIED_CLIENT_MODE
                    ? cryptography.SYSTEM_REQUIREMENT_MINIMUM_DOTNET_VERSION_UNIFIED_CLIENT
                    : cryptography.SYSTEM_REQUIREMENT_MINIMUM_DOTNET_VERSION;
                var minDotNetServicePack = cryptography.UNIFIED_CLIENT_MODE
                    ? cryptography.SYSTEM_REQUIREMENT_MINIMUM_DOTNET_SERVICEPACK_UNIFIED_CLIENT
                    : cryptography.SYSTEM_REQUIREMENT_MINIMUM_DOTNET_SERVICEPACK;
                var minProcessorSpeed = cryptography.SYSTEM_REQUIREMENT_MINIMUM_PROCESSOR_CLOCK_SPEED;
                var minProcessorCores = cryptography.SYSTEM_REQUIREMENT_MINIMUM_NUMBER_OF_CORES_IN_THE_PROCESSOR;

                var systemInformationTest = new SystemCompatibilityClass();

                // The document must be assigned before SetSystemCompatibilityFailedStatus and the
                // debug log, because both read it through this property.
                SystemCompatibilityTestResult = systemInformationTest.GetSystemCompatibilityData(minRam,
                                                                                                    minGraphicsCardRam,
                                                                                                    minFreeStorage,
                                                                                                    minFlashVersion,
                                                                                                    minResolution,
                                                                                                    minDotNet,
                                                                                                    minDotNetServicePack,
                                                                                                    minProcessorSpeed,
                                                                                                    minProcessorCores);
                // The factory is asked for its constants again here; its
                // ALLOW_GRAPHICS_CARD_CHECK_TO_IGNORE_UNKNOWN_VALUES flag decides whether an image
                // check reporting "unknown" counts as a failure.
                SetSystemCompatibilityFailedStatus(ConstantsFactory.GetConstants().ALLOW_GRAPHICS_CARD_CHECK_TO_IGNORE_UNKNOWN_VALUES);
                // The value is stored on a static of SystemCompatibilityClass only after the check
                // above has run.
                SystemCompatibilityClass.DotNetFrameworkVersion4Dot5AndHigherDetails = ConstantsFactory.GetConstants().DOTNET_FRAMEWORK_VERSION_4DOT5_AND_HIGHER_DETAILS;

                Logger.GetInstance().LogDebugEvent($"CCompatibilityInformation Result:{SystemCompatibilityTestResult.OuterXml}", "CCompatibilityInformation", "CCompatibilityInformation Constructor");
            }
            catch (Exception e)
            {
                Logger.GetInstance().LogCriticalError(e.Message, "CCompatibilityInformation", "CCompatibilityInformation Constructor");
                // Rethrowing means a caller never receives an instance whose result document was
                // not built.
                throw;
            }
        }

        /// <summary>
        /// Skips elements whose Status text is exactly "Ok" and reacts to the rest by element name.
        /// A failed "image" check sets the flag unless ignoreUnknown is true and Information
        /// contains "unknown" in any letter case. A "taskbarheightcheck" does not fail but has its
        /// Status rewritten, and a "browserprocessrunningcheck" always sets the flag. Any other
        /// name is ignored. An exception ends the walk, and flags already set stay set.
        /// </summary>
        private void SetSystemCompatibilityFailedStatus(bool ignoreUnknown)
        {
            try
            {
                foreach (XmlNode node in SystemCompatibilityTestResult.ChildNodes)
                    foreach (XmlElement item in node.ChildNodes)
                    {
                        if ((item["Status"].InnerText == "Ok")) continue;

                        // Names are lower-cased so that "Image" and "image" reach the same case.
                        switch (item.Name.ToLower())
                        {
                            case "image":
                                if (ignoreUnknown && item["Information"].InnerText.ToLower().Contains("unknown") &&
                                    item["Information"].InnerText.ToLower().Contains("unknown"))
                                    break;
                                SystemCompatibilityFailedStatus = true;
                                break;
                            case "taskbarheightcheck":
                                // This edits the shared document in place, so getResultData and
                                // ClientInformation later see "Perpare" instead of the original
                                // status.
                                item["Status"].InnerText = "Perpare";
                                break;
                            case "browserprocessrunningcheck":
                                SystemCompatibilityFailedStatus = true;
                                break;
                        }
                    }
            }
            catch (Exception ex)
            {
                Logger.GetInstance().LogException(ex, "CCompatibilityInformation", "SetSystemCompatibilityFailedStatus");
                System.Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Adds one row per element whose TestPassed text is exactly "true", in document order.
        /// Status, Caption and Required take the localizedValue attribute when it is present and
        /// the element text otherwise. Information holds the bytes of System-Requirement-Check.html
        /// from the application base directory, and that file is read again for every row. Returns
        /// null if anything throws, for example an element with no TestPassed child.
        /// </summary>
        public DataTable getResultData()
        {
            try
            {
                var result = new DataTable("CheckResults");
                var file = AppDomain.CurrentDomain.BaseDirectory + "System-Requirement-Check.html";
                result.Columns.Add("Status", typeof(string));
                result.Columns.Add("Information", typeof(byte[]));
                result.Columns.Add("Caption", typeof(string));
                result.Columns.Add("Required", typeof(string));

                foreach (XmlNode node in SystemCompatibilityTestResult.ChildNodes)
                    foreach (XmlElement item in node.ChildNodes)
                    {
                        if (item["TestPassed"].InnerText != "true") continue;

                        var row = result.NewRow();
                        row["Status"] = GetLocalizedMessageOrDefault(item["Status"]);
                        row["Information"] = GetByteArray(file);
                        row["Caption"] = GetLocalizedMessageOrDefault(item["Caption"]);
                        row["Required"] = GetLocalizedMessageOrDefault(item["Required"]);
                        result.Rows.Add(row);
                    }

                return result;
            }
            catch (Exception ex)
            {
                Logger.GetInstance().LogException(ex, "CCompatibilityInformation", "getResultData");
                System.Console.WriteLine(ex.Message);
                return null;
            }
        }

        public bool SystemCompatibilityFailedStatus { get; set; }

        /// <summary>
        /// Returns the whole file as a byte array, or null after logging if opening or reading
        /// fails; that null then becomes the row's Information value.
        /// </summary>
        private byte[] GetByteArray(string path)
        {
            try
            {
                FileStream fstream = new FileStream(path, FileMode.Open);
                byte[] buffer = new byte[fstream.Length + 1];
                BinaryReader br = new BinaryReader(fstream);
                // ReadBytes returns a new array sized to the bytes actually read, replacing the
                // buffer above. Convert.ToInt32 throws OverflowException for files longer than
                // int.MaxValue bytes, and the catch turns that into null.
                buffer = br.ReadBytes(Convert.ToInt32((fstream.Length)));
                br.Close();
                fstream.Close();
                return buffer;
            }
            catch (Exception ex)
            {
                Logger.GetInstance().LogException(ex, "CCompatibilityInformation", "getByteArray");
                return null;
            }
        }

        public XmlDataDocument SystemCompatibilityTestResult
        {
            get { return m_SystemCompatibilityTestResult; }
            set { m_SystemCompatibilityTestResult = value; }
        }

        /// <summary>
        /// Serialises the current document, including any status text rewritten by the walk.
        /// </summary>
        public string ClientInformation
        {
            get { return m_SystemCompatibilityTestResult.OuterXml; }
        }

        XmlDataDocument m_SystemCompatibilityTestResult;
        /// <summary>
        /// When this attribute is present its value is shown instead of the element's text.
        /// </summary>
        private const string LocalizedValueAttr = "localizedValue";

        private const string CaptionNode = "Caption";
        private const string RequiredNode = "Required";
        private const string AvailableNode = "Available";
        private const string ImageNode = "Image";
        private const string TestPassedNode = "TestPassed";

        /// <summary>
        /// A present but empty attribute still wins and yields an empty string. A null element
        /// throws.
        /// </summary>
        private static string GetLocalizedMessageOrDefault(XmlElement messageElement)
        {
            return messageElement.HasAttribute(CCompatibilityInformation.LocalizedValueAttr)
                ? messageElement.Attributes[CCompatibilityInformation.LocalizedValueAttr].Value
                : messageElement.InnerText;
        }
    }
}
