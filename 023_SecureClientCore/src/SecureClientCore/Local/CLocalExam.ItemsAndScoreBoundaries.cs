namespace SecureClientCore.Local
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Net.NetworkInformation;
    using System.Security;
    using System.Text;
    using System.Xml;
    using TelreVik;
    using Data;
    using HtmlAgilityPack;
    using Logging;
    using SecureClientCore.Attachments;
    using Utility;
    using File = System.IO.File;
    using SecureClient.Common.Localization;
    using static SecureClientCore.Local.LocalizedStrings;
    using System.Threading;
    using System.Globalization;
    using System.Linq;
    using IxviVex;
    using Local.gradeBoundaries;
    using SecureClientCore.Sync;
    using System.Collections;
    using System.Xml.Linq;
    using System.Xml.XPath;
    using AlvoNo;
    using System.Windows.Forms;
    using Surpass.ExternalAdaptive.ApiSdk.DataContracts.Simulation;
    using Surpass.Common.DesktopManagement;
    using Surpass.Common.Utility;
    using SecureClientCore.Local.scoreBoundaries;
    using SecureClient.AdminConsole.Responses;

    /// <summary>
    /// The CLocalExam manages a collection of Items and tools.
    /// </summary>
    public partial class CLocalExam : CLocalExamBase, ILocalExam, IDisposable
    {
        #region Fields

        /// <summary>
        /// lock object to prevent concurrency issue
        /// </summary>
        private static readonly object lockRoot = new object();

        #endregion

        #region IDisposable Implementation

        /// <summary>
        /// Release resources whoever use this object and try to get Finalizer called.
        /// </summary>
        /// <param name="disposing">Determines whether or not other Dispose() method is called.</param>
        protected override void Dispose(bool disposing)
        {
            if (!_isDisposed)
            {

                if (disposing)
                {                    
                    // Release any managed resources
                    m_attachmentController.ReportOpenAttachmentFailure -= this.m_attachmentController_ReportOpenAttachmentFailure;
                    m_attachmentController.ProcessListChanged -= this.m_attachmentController_ProcessListChanged;
                    m_desktopProcessManager.ProcessStarted -= this.DesktopProcess_Started;
                    m_attachmentController.ProcessExited -= m_attachmentController_ProcessExited;
                    m_desktopProcessManager.ProcessStopped -= this.DesktopProcess_Stopped;
                }

                _isDisposed = true;
            }

            base.Dispose(disposing);
        }

        #endregion

        #region Public Delegates

        /// <summary>
        /// A delegate that handles reporting attachment failures
        /// </summary>
        /// <param name="error">The error code</param>
        /// <param name="failureReason">The reason for the failure</param>
        public delegate void ReportOpenAttachmentFailureHandler(EErrorCodes error, string failureReason);

        /// <summary>
        /// A delegate that handles reporting secure attachment responses
        /// </summary>
        /// <param name="userResonse">The response from the user</param>
        public delegate void ReportSecureFileAttachResponseHandler(string userResonse);

        #endregion

        #region Public Methods

        /// <summary>
        /// Writes the running attachment processes to the process log and removes the log folder when no attachment is running.
        /// </summary>
        private void cleanTempFiles()
        {
            try
            {
                string strStart = "======================= " + TranslateString("1103") + " ============================";
                StringBuilder sb = new StringBuilder(strStart);
                int runningAttachmentCount = 0;
                foreach (var attachment in m_attachmentController.RunningAttachments)
                {
                    sb.AppendFormat("\r\nItem Path: {0} Process Id: {1}", attachment.FilePath, attachment.Process.Id);
                    runningAttachmentCount++;
                }
                sb.Append("\r\n---------- End of the file -----------");
                string log = sb.ToString();

                if (m_storage.DirectoryExists(m_processesLogPath))
                {
                    File.WriteAllText(m_processesLogPath + @"\Processes.log", log);
                }
                else
                {
                    m_storage.CreateDirectoryWithLogging(m_processesLogPath);
                    File.WriteAllText(m_processesLogPath + @"\Processes.log", log);
                }

                if (runningAttachmentCount == 0)
                {
                    Directory.Delete(m_processesLogPath, true);
                }
            }
            catch (Exception ex)
            {
                Logger.GetInstance().LogException(ex, TranslateString("1181"), "Error while  creating Processes.log ", 1136);
            }
        }

        /// <summary>
        /// Gets whether the delivery mode being used by the current exam matches the delivery mode of the client.
        /// </summary>
        /// <param name="keycoode"></param>
        /// <returns></returns>
        public bool IsDeliveryPlatformMatch(string keycoode)
        {
            // make sure it's a fixed or engineering mode exam
            bool isDeliveryPlatformMatch = false;
            int examState = m_data.GetExamState(keycoode);

            if (examState == ExamState.ENGINEERING_MODE || examState == ExamState.FIXED_MODE)
            {
                // check that the client delivery mode matches the exam delivery mode
                if (m_data.GetExamDeliveryPlatform(keycoode) == GetDeliveryMode())
                {
                    isDeliveryPlatformMatch = true;
                }
            }

            return isDeliveryPlatformMatch;
        }

        /// <summary>
        /// Gets the delivery mode of the client.
        /// </summary>
        /// <returns></returns>
        private int GetDeliveryMode()
        {
            return !m_commandLineArgs.IsHtmlResilence ? DeliveryModes.Foundation : DeliveryModes.HtmlResilience;
        }

        /// <summary>
        /// Gets the style profile report url from the supplied token.
        /// </summary>
        public string GetStyleProfileReportUrl(string token, int examInstance, string hash)
        {
            string url = string.Empty;

            // if it's not a marked exam instance then get the url
            if (!m_data.CheckForHumanMarkedExam(this.Keycode))
            {
                url = this.m_styleProfile.GetStyleProfileReportUrl(token, this.Keycode, examInstance, hash);
            }
            else
            {
                // throw an exception as this method shouldn't be called on a marked exam
                throw new CCoreException(EErrorCodes.MarkedExamStyleProfile);
            }

            return url;
        }

        /// <summary>
        /// Prepares the item with the given id for display within the browser.
        /// This involves preparing the correct directories, unpackaging the item, loading the script files and css files.
        /// </summary>
        /// <param name="itemId">Id of the item</param>
        /// <param name="itemVersion">version of the item to load</param>
        /// <param name="isTool">isTool?</param>
        /// <param name="wipingFiles">wipingFiles?</param>
        /// <returns>The initial path of the item.</returns>
        public string PrepareItem(string itemId, int itemVersion, bool isTool, bool wipingFiles)
        {
            XmlNode item = this.m_StructureXml.SelectSingleNode(TranslateString("1176") + itemId + "']");
            int parentGroupedItemId = 0;
            if (item != null)
            {
                //Check if the item is child of grouped item, fetch the ID of parent grouped item
                if (item.Attributes[TranslateString("1175")] != null)
                {
                    parentGroupedItemId = Convert.ToInt32(item.Attributes[TranslateString("1175")].Value);
                }
            }

            if (wipingFiles)
            {
                if (!isTool)
                {
                    m_storage.CleanItemDirectory(m_ItemsRoot);
                    m_groupedItemReferences = new List<GroupedItemReference>();
                }
            }

            bool isGroupItem = parentGroupedItemId > 0;
            if (!isGroupItem || wipingFiles)
            {
                m_secureFileAttachLocation = m_keycodeRoot + @"\" + itemId + @"\v" + itemVersion + @"\";
                m_storage.CreateDirectoryWithLogging(m_secureFileAttachLocation);
            }

            string initialPath = m_ItemsRoot + this.GenerateRandomPath();
            m_storage.CreateDirectoryWithLogging(initialPath);

            if (isGroupItem)
            {
                // Add the item's reference
                m_groupedItemReferences.Add(new GroupedItemReference(itemId, itemVersion, initialPath));

                // Loading a grouped item
                m_loadingGroupedItems = true;
            }
            else if (!isTool)
            {
                // Loading an item that is not part of a group
                m_loadingGroupedItems = false;
            }

            if (isTool)
            {
                // Loading a Tool
                m_loadingTool = true;
            }
            else
            {
                m_savedSecureFileAttachLocation = m_secureFileAttachLocation;
            }

            byte[] xmlData = m_data.RetrieveItem(itemId, itemVersion, Keycode.GetLastTwoChars());
            if (xmlData == null)
            {
                //Error that can not retrieve item...
                m_logger.LogCriticalError(TranslateString("1177") + itemId + TranslateString("1174"), TranslateString("1128"), TranslateString("1118"), 1138);
                //Items were not found in the registry
                throw new CCoreException(EErrorCodes.ErrorItemsNotFound);
            }

            var dpApiEncryption = new Surpass.Common.Encryption.DpApiEncryption();
            SecureString encryptionKey = null;

            var encryptedContent = m_data.GetItemContentAdvancedEncryption(itemId, itemVersion, Keycode.GetLastTwoChars());
            if (encryptedContent)
            {
                encryptionKey = this.GetItemEncryptionKey(itemId, itemVersion);
            }
            else
            {
                encryptionKey = dpApiEncryption.ToSecureString(m_encryptionConstants.GetStandardEncryptionKey());
            }

            var isAdvancedEncryption = encryptedContent;
            var isStandardEncryption = !encryptedContent;
            var isHtmlExam = this.GetDeliveryMode() == DeliveryModes.HtmlResilience;
            var packager = new ExamItemPackager(m_storage, m_logger, m_standardEncryption, m_Encryptor, m_constants, m_encryptionConstants, m_commandLineArgs.ByodEnabled);

            packager.Unpackage(itemId, itemVersion, xmlData, m_ItemsRoot, initialPath, encryptedContent, isAdvancedEncryption, isStandardEncryption, isHtmlExam, encryptionKey);

            if (isTool)
            {
                m_lastToolPath = initialPath;
            }
            else
            {
                m_lastItemPath = initialPath;
            }

            return m_helperMethods.BuildSuccessfulResult(initialPath);
        }

        /// <summary>
        /// Get the sections in document order that have a marked outcome attribute whose value is not empty.
        /// </summary>
        /// <param name="xmlStructure"></param>
        /// <returns></returns>
        public IEnumerable<XElement> GetSectionsWithMarkedOutcome(XDocument xmlStructure)
        {
            return xmlStructure.Descendants(XName.Get(TranslateString("1173"))).Where(section => section.Attribute(XName.Get(TranslateString("1172"))) != null && (string)section.Attribute(XName.Get(TranslateString("1172"))) != string.Empty);
        }

        /// <summary>
        /// Gets the encryption key of an item
        /// </summary>
        /// <param name="itemId"></param>
        /// <param name="itemVersion"></param>
        /// <returns></returns>
        protected SecureString GetItemEncryptionKey(string itemId, int itemVersion)
        {
            SecureString encryptionKey;
            SecureString encryptedKey = null;
            var dpApiEncryption = new Surpass.Common.Encryption.DpApiEncryption();

            encryptionKey = null;
            encryptedKey = m_data.GetEncryptedItemEncryptionKey(itemId, itemVersion, Keycode.GetLastTwoChars());

            if (encryptedKey == null)
            {
                encryptionKey = dpApiEncryption.ToSecureString(m_encryptionConstants.GetAdvancedEncryptionKey());
            }
            else
            {
                encryptionKey = m_advancedEncryptionKeyProvider.RestoreKey(encryptedKey);
            }
            return encryptionKey;
        }

        /// <summary>
        /// Sets the language of the thread as the first operation, assuming the language exists and is valid.
        /// </summary>
        public void UpdateThreadLanguage()
        {
            this.ChangeCulture(this.ExamLanguage);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Updates the current culture of the active thread. This causes a change in the language of the display (when using TranslateString(...))
        /// </summary>
        /// <param name="languageCode">iso3 code</param>
        private void ChangeCulture(string languageCode)
        {
            CultureInfo culture = global::SecureClient.Common.Localization.LocalizationHelper.GetCulture(languageCode);

            Thread.CurrentThread.CurrentCulture = culture;
            Thread.CurrentThread.CurrentUICulture = culture;
            CultureInfo.DefaultThreadCurrentUICulture = culture;
            CultureInfo.DefaultThreadCurrentCulture = culture;
        }

        /// <summary>
        /// Reads a value from the document list of an item, or returns the supplied default when the item has no document list.
        /// </summary>
        /// <param name="defaultValue">value returned when no document list exists</param>
        /// <param name="itemId">id of the item</param>
        /// <param name="itemVersion">version of the item</param>
        /// <returns>the value read from the document list</returns>
        private int GetDocumentListValue(int defaultValue, string itemId, int itemVersion)
        {
            System.Data.DataSet documentList;
            m_data.GetDocumentListForItem(itemId, itemVersion, out documentList);

            if (documentList == null)
            {
                return defaultValue;
            }

            System.Data.DataTableReader reader = documentList.CreateDataReader();
            reader.Read();
            return Convert.ToInt32(reader["Value"], CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Returns the value of the element as a number.
        /// </summary>
        /// <param name="element">the element to read</param>
        /// <returns>the numeric value</returns>
        private double GetElementValueAsDouble(XElement element)
        {
            return GetSignatureD(element.Value);
        }

        /// <summary>
        /// Hides the active attachments.
        /// </summary>
        private void HideAttachments()
        {
            m_attachmentController.HideActiveAttachments();
        }

        /// <summary>
        /// Shows all attachments that are not minimised.
        /// </summary>
        private void ShowAttachments()
        {
            m_attachmentController.ShowAllNotMinimizedAttachments();
        }

        #endregion

        #region Method for getting script element text value
        /// <summary>
        /// Returns the first child element text value of created node/element pointer
        /// </summary>
        /// <param name="doc">XmlDocument Element type from Answer XML response/document</param>
        /// <param name="elementBase">root node element path</param>
        /// <param name="elementDefaultReturnString">default text value to return if node/element not found</param>
        /// <returns></returns>
        private string getScriptElementTextValue(XmlDocument doc, String elementBase, String elementDefaultReturnString)
        {
            XmlNode answer = doc.SelectSingleNode(elementBase);

            if (answer != null)
            {
                return answer.InnerText;
            }
            return elementDefaultReturnString;
        }
        #endregion
    }

    namespace scoreBoundaries
    {
        using SecureClientCore.Local.gradeBoundaries;
        using SecureClientCore.Utility;

        using System;
        using System.Collections;
        using System.Xml;
        using Localization = Localization;
        using Logging;

        internal class ScoreBoundaries
        {
            private readonly ArrayList _scoreBoundaries;
            private readonly CScoreBoundary _minimumBoundary;

            public ScoreBoundaries(XmlNodeList scoreBoundaries)
            {
                _scoreBoundaries = new ArrayList();

                CScoreBoundary scoreBoundary = null;

                foreach (XmlNode scoreBoundaryNode in scoreBoundaries)
                {
                    scoreBoundary = new CScoreBoundary(scoreBoundaryNode);

                    switch (scoreBoundary.Modifier == TranslateString("1789"))
                    {
                        case false:
                            _scoreBoundaries.Add(scoreBoundary);
                            break;
                        default:
                            _minimumBoundary = scoreBoundary;
                            break;
                    }
                }
            }

            public ArrayList Boundaries => _scoreBoundaries;
            public CScoreBoundary MinimumScoreBoundary => _minimumBoundary;

        }

        public class ScoreBoundariesController
        {
            private readonly bool _showScoreBoundaries;
            private readonly ScoreBoundaries _scoreBoundariesHigher;
            private readonly ScoreBoundaries _scoreBoundariesLower;

            public static IConstantsFactory ConstantsFactory = new CConstantsFactory();

            public ScoreBoundariesController(XmlNode scoreBoundaries)
            {
                try
                {
                    _showScoreBoundaries = (scoreBoundaries.Attributes[TranslateString("1788")].Value == TranslateString("1787"));

                    XmlNodeList scoreBoundariesHigher = scoreBoundaries.SelectNodes(TranslateString("1786"));

                    this._scoreBoundariesHigher = new ScoreBoundaries(scoreBoundariesHigher);

                    XmlNodeList scoreBoundariesLower = scoreBoundaries.SelectNodes(TranslateString("1785"));

                    this._scoreBoundariesLower = new ScoreBoundaries(scoreBoundariesLower);

                }
                catch (Exception ex)
                {
                    Logger.GetInstance().LogException(ex, TranslateString("1782"), TranslateString("1732"), (int) CCodes.SCBCCS001);

                }//end catch

            }

            public bool ShowScoreBoundaries => _showScoreBoundaries;

            /// <summary>
            /// A method that returns a score within a pre-configured range.
            /// </summary>
            /// <param name="learningOutcomeUsermark">The user's score</param>
            /// <param name="learningOutcomeTotalMark">The max score</param>
            /// <returns>The user's score within the preconfigured range</returns>
            public string GetScoreForLearningOutcome(decimal learningOutcomeUsermark, decimal learningOutcomeTotalMark)
            {
                string boundaryName = string.Empty;
                decimal boundary;

                try
                {
                    try
                    {
                        // get the percentage
                        boundary = learningOutcomeUsermark / learningOutcomeTotalMark * 100;
                    }
                    catch (Exception ex)
                    {
                        Logger.GetInstance().LogException(ex, TranslateString("1107"), "Unable to get item boundry", 168);
                        return boundaryName;
                    }

                    bool isHigherBoundary = learningOutcomeTotalMark >= (decimal)ConstantsFactory.GetConstants().LEARNING_OUTCOME_MINIMUM_TOTALMARK_FOR_HIGHER_SCORE_BOUNDARIES ? true : false;

                    var scoreBoundaries = this._scoreBoundariesLower;
                    if (isHigherBoundary)
                        scoreBoundaries = this._scoreBoundariesHigher;


                    var selectedBoundary = scoreBoundaries.MinimumScoreBoundary;

                    foreach (CScoreBoundary scoreBoundary in scoreBoundaries.Boundaries)
                    {
                        if (boundary >= scoreBoundary.GradeBoundaryValue)
                        {
                            selectedBoundary = scoreBoundary;
                        }
                    }

                    boundaryName = selectedBoundary.GradeName;
                }
                catch (Exception ex)
                {
                    Logger.GetInstance().LogException(ex, TranslateString("1107"), "Unable to get item boundry", 357);
                }

                return boundaryName;
            }

        }

        internal class CScoreBoundary : GradeBoundary
        {
            private readonly bool m_higherBoundarySet;

            public CScoreBoundary(XmlNode scoreBoundary) : base(scoreBoundary)
            {
                m_higherBoundarySet = (scoreBoundary.Attributes[TranslateString("1781")].Value == TranslateString("1780"));
            }

            public bool HigherBoundarySet => m_higherBoundarySet;

        }

    }//end namespace

}
