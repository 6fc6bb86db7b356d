/*
 * Handles a local exam's state and access checks: PIN and resume-code validation, reading and
 * storing the exam state code, screen-suppression edits to delivery XML, and writing an uploaded
 * response document out to disk. Most public methods first read the stored state for m_keycode and
 * throw a LocalError CCoreException when it equals the error value; they then return XML reply
 * strings built by m_helperMethods. The methods share two pieces of instance state.
 * m_isSetInBackAfterPaused pairs the hide and show attachment calls, and
 * m_SecureClientStructureXMl is cleared by GetSecureClientLockMode, which changes what
 * IsMonitoredProcessExam sees afterwards.
 */
using SecureClientCore.CommandLineArgs;
using SecureClientCore.Enums;
using SecureClientCore.Local.Enums;
using SecureClientCore.Logging;
using SecureClientCore.Sync.JobRunner;
using SecureClientCore.Utility;
using Surpass.BusinessLogic.QuestionPicker.Branching.Utility;
using Surpass.Common.Errors;
using Surpass.Common.Hashing;
using Surpass.Common.Utility;
using Surpass.ExternalAdaptive.ApiSdk.DataContracts.Simulation;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Security;
using System.Security.Cryptography.X509Certificates;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;

namespace SecureClientCore.Local
{
    public partial class CLocalExam : CLocalExamBase, ILocalExam, IDisposable
    {
        #region Private methods

        /// <summary>
        /// Rewrites a playlist XML string in place through the ref parameter, using the suppression
        /// flags on xArgs. Each step looks under the first BTE/Overall/Suite/Item whose type is 1,
        /// and the string is re-serialised at the end even when nothing changed. The last-section
        /// step runs before the outro step. If the Outro item is the last child, suppressing the
        /// last section removes it, and the outro lookup then finds nothing.
        /// </summary>
        private void AmendIntroandOutroInPlaylist(BatteryKeycode xArgs, ref string xmlString)
        {
            XDocument xdoc = XDocument.Parse(xmlString);
            XElement overall = xdoc.XPathSelectElement("BTE/Overall/Suite/Item[@type='1']");
            if (overall != null)
            {
                // The flag is a nullable-style comparison, so only an explicit true acts. The
                // Intro item is kept and marked with include set to 1 rather than removed.
                if (xArgs.SuppressIntroSection == true)
                {
                    XElement introSection = overall.XPathSelectElement("Items/Item[@id='Intro']");
                    if (introSection != null)
                    {
                        introSection.SetAttributeValue("include", 1);
                    }
                }
            }
            if (xArgs.SuppressLastSection == true)
            {
                // The overall != null test on the next line is evaluated first, so the null result
                // of this null-conditional call is never counted.
                var items = overall?.XPathSelectElements("Items/Item");
                // Removal needs at least two items. For example, with Intro, Section1 and Section2
                // the last one in document order (Section2) is removed, whatever its id, and two
                // remain. A single item is never removed.
                if (overall != null && items.Count() > 1)
                {
                    XElement lastBattery = items.LastOrDefault();
                    // The query is re-evaluated here and returns the same element held in
                    // lastBattery, which is now detached from the document.
                    items.LastOrDefault().Remove();

                    if (lastBattery != null)
                    {
                        // Only attributes that already exist are reset to 0, so no new attributes
                        // are added to the removed element.
                        if (lastBattery.Attribute("required") != null)
                        {
                            lastBattery.SetAttributeValue("required", 0);
                        }
                        if (lastBattery.Attribute("attemptsCompleted") != null)
                        {
                            lastBattery.SetAttributeValue("attemptsCompleted", 0);
                        }
                        if (lastBattery.Attribute("cumulativeDeliveryTime") != null)
                        {
                            lastBattery.SetAttributeValue("cumulativeDeliveryTime", 0);
                        }
                    }
                }
            }
            if (overall != null && (xArgs.SuppressOutroSection == true))
            {
                XElement OutroSection = overall.XPathSelectElement("Items/Item[@id='Outro']");
                if (OutroSection != null)
                {
                    OutroSection.Remove();
                }
            }
            xmlString = xdoc.ToString();
        }
        #endregion Private methods

        #region Methods

        public void SetDeliveryPlatform(string keycode)
        {
            m_data.SetExamDeliveryPlatform(m_keycode, GetDeliveryMode());
        }

        /// <summary>
        /// Validates a PIN against the stored exam data, with lockout counting handled by
        /// BruteForcePrevention. The outcome goes into pinValid, and the XML reply embeds a state
        /// code between ValidatePinSuccess and ValidatePinSuccess2.
        /// </summary>
        public string ValidatePin(string pinNumber, out bool pinValid)
        {
            var state = m_data.GetExamState(m_keycode);
            switch (state)
            {
                case (int)EXamState.Error:
                    {
                        throw new CCoreException(EErrorCodes.LocalError);
                    }
            }
            // The lockout check comes before the PIN is compared, so attempts made while locked
            // out are never checked and never counted as further failures.
            if (SecureClientCore.Utility.BruteForcePrevention.IsLockedOut(AuthType.Pin) == true)
            {
                pinValid = false;
                int LockedOutTimeDurationInt;
                LockedOutTimeDurationInt = SecureClientCore.Utility.BruteForcePrevention.LockedOutDuration(AuthType.Pin);
                string strPinAuthenticationLog = (string.Format(LogMessages.PinIncorrectBruteForce, pinNumber, LockedOutTimeDurationInt));
                SetupServerMessageLogsEvent(strPinAuthenticationLog, EExamLogEventTypeArgs.ErrorEvent);
                // The lockout duration fills both placeholders of the message.
                string bruteForcePreventionMessage = (string.Format(Messages.ErrorBruteForcePreventionPIN, LockedOutTimeDurationInt, LockedOutTimeDurationInt));
                return m_helperMethods.BuildFullReturn(bruteForcePreventionMessage, ((int)ESecureClientErrorResult.BruteForceError));
            }
            pinValid = m_data.ValidatePin(m_keycode, pinNumber);
            if (pinValid == false)
            {
                // Each wrong PIN is recorded toward a lockout. The reply then carries the
                // unchanged stored state, and the exam state is not advanced.
                SecureClientCore.Utility.BruteForcePrevention.HandleFailedLogin(AuthType.Pin);
                string strPinAuthenticationLog = (string.Format(LogMessages.PinAuthentication, pinNumber, Messages.StatusErrorRetrySuc));
                SetupServerMessageLogsEvent(strPinAuthenticationLog, EExamLogEventTypeArgs.ErrorEvent);
                return m_helperMethods.BuildFullReturn(Messages.ValidatePinSuccess + state + Messages.ValidatePinSuccess2, ((int)ESecureClientErrorResult.Success));
            }
            else
            {
                SecureClientCore.Utility.BruteForcePrevention.HandleSuccessfulLogin(AuthType.Pin);
            }
            // The exam is moved to InProgress only after a correct PIN, and the same value is
            // echoed in the reply.
            m_data.SetExamState(m_keycode, (int)EXamState.InProgress);
            string strPINauthenticationSuccessLog = (string.Format(LogMessages.PinAuthentication, pinNumber, Messages.StatusSuccess));
            SetupServerMessageLogsEvent(strPINauthenticationSuccessLog, EExamLogEventTypeArgs.ErrorEvent);
            return m_helperMethods.BuildFullReturn(Messages.ValidatePinSuccess + (int)EXamState.InProgress + Messages.ValidatePinSuccess2, ((int)ESecureClientErrorResult.Success));
        }

        /// <summary>
        /// Builds a state reply around the stored state code. The last argument to BuildFullReturn
        /// is true only when online is false, and only then is subscriptionStatus set to the
        /// offline-keycode message.
        /// </summary>
        public string GetExamState(bool online = true)
        {
            var state = m_data.GetExamState(m_keycode);
            switch (state)
            {
                case (int)XmlResultCode.Error:
                    {
                        throw new CCoreException(EErrorCodes.LocalError);
                    }
            }
            var subscriptionStatus = string.Empty;
            if (online == false)
            {
                subscriptionStatus = Messages.StatusOfflineKeycode;
            }
            return m_helperMethods.BuildFullReturn("<xml>" +
                "<dataResult replyCode=\"" + state +
                "\" subscriptionStatus=\"" +
               subscriptionStatus + "\" keyCode=\"" + state + "\">"
                + "</dataResult><appDetails version=\"10.0457\" dateTime=\"20090724234733\" /></xml>", (int)ESecureClientErrorResult.Success, (online == true ? 1 : 0) == 0);
        }

        public void HideOpenedAttachmentsAfterExamPaused()
        {
            // The flag makes repeated hide calls no-ops until
            // ShowOpenedAttachmentsAfterExamResumed resets it, so attachments are hidden once per
            // pause.
            if (m_isSetInBackAfterPaused == true)
            {
                return;
            }
            m_isSetInBackAfterPaused = true;
            // HideAttachments is scheduled through RunFunctionInAMoment with a delay argument of
            // 50 and is not called directly.
            CHelperMethods.RunFunctionInAMoment(HideAttachments, 50);
        }

        /// <summary>
        /// This function (only if it has been called before
        /// by HideOnedAttachmentAfterExamPaused).
        /// </summary>
        public void ShowOpenedAttachmentsAfterExamResumed()
        {
            if (m_isSetInBackAfterPaused == false)
            {
                return;
            }
            m_isSetInBackAfterPaused = false;
            CHelperMethods.RunFunctionInAMoment(ShowAttachments, 50);
        }

        /// <summary>
        /// Checks a resume code by recomputing it from the exam PIN and the stored pause date.
        /// There is no try block, so a missing table row, a missing Pause node or an unparsable
        /// date raises its exception to the caller.
        /// </summary>
        public string ValidateResumeCode(string resumeCode, out bool resumeCodeValid)
        {
            var state = m_data.GetExamState(m_keycode);
            switch (state)
            {
                case (int)XmlResultCode.Error:
                    {
                        throw new CCoreException(EErrorCodes.LocalError);
                    }
            }
            DataSet dsExamsData;
            m_data.GetExamsXml(m_keycode, out dsExamsData);
            var examPin = string.Empty;
            var pauseDate = DateTime.Now;
            System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
            // Only the first row of the first table is read, and its XmlStoreage column must hold
            // XML with a Batteries/Pause element.
            xmlDoc.LoadXml(dsExamsData.Tables[0].Rows[0]["XmlStoreage"].ToString());
            examPin = m_data.GetExamPin(m_keycode);
            pauseDate = DateTime.Parse(xmlDoc.SelectSingleNode("./Batteries/Pause").InnerText);
            // Only the calendar date of the pause is hashed, so any pause time on the same day
            // yields the same expected code. The comparison is an exact, case-sensitive string
            // match.
            resumeCodeValid = m_resumeCodeHashGenerator.GenerateHash(examPin, pauseDate.Date) == resumeCode;
            if (resumeCodeValid == false)
            {
                return m_helperMethods.BuildFullReturn("<xml>" +
                "<dataResult replyCode=\"" + state +
                "\"/></xml>", ((int)ESecureClientErrorResult.ResumeCodeError));
            }
            // The reply reports InProgress, but the stored exam state is not changed here.
            return m_helperMethods.BuildFullReturn("<xml>" +
                "<dataResult replyCode=\"" + ((int)EXamState.InProgress) +
                "\"/></xml>", ((int)ESecureClientErrorResult.Success));
        }

        /// <summary>
        /// Decides from a server reply whether the exam may carry on. It reads the replyCode
        /// attribute of the first dataResult under the xml root.
        /// </summary>
        public bool ValidExamCurrentState(string resultData)
        {
            bool result;
            XmlDocument xmlDoc = new XmlDocument();
            try
            {
                xmlDoc.LoadXml(resultData);
                XmlNode nodeReplyCode = xmlDoc.SelectSingleNode("./xml/dataResult[position()=1]/@replyCode");
                if (nodeReplyCode == null)
                {
                    m_logger.LogCriticalError(Messages.LogReplyCodeNotSet + xmlDoc.OuterXml.ToString(), LogMessages.ValidateExamCurrentState, LogCategory.ValidExamCurrentState, 112);
                    throw new CCoreException(EErrorCodes.ValidateExamCurrentStateFailure);
                }
                int replyCode = -1;
                int.TryParse(nodeReplyCode.InnerText, out replyCode);
                if (replyCode == -1)
                {
                    m_logger.LogCriticalError(Messages.LogReplyCodeNotFormatedCorrectly + xmlDoc.OuterXml.ToString(), LogMessages.ValidateExamCurrentState, LogCategory.ValidExamCurrentState, 113);
                    throw new CCoreException(EErrorCodes.ValidateExamCurrentStateFailure);
                }
                // Reply code 120 is the only refusal. It reports a ConnectionNotAvailable login
                // failure through OnReportProgress and returns false. Any other code returns true
                // at once.
                if (replyCode == 120)
                {
                    OnReportProgress(BuildFullReturnsLoginFailure(new CCoreException(EErrorCodes.ConnectionNotAvailable)));
                    result = false;
                }
                else
                {
                    result = true;
                    return result;
                }
            }
            catch (XmlException ex)
            {
                m_logger.LogCriticalError(ex.Message, LogMessages.ValidateExamCurrentState, LogCategory.ValidExamCurrentState, 114);
                throw new CCoreException(ex.InnerException, EErrorCodes.ValidateExamCurrentStateFailure);
            }
            catch (Exception ex)
            {
                m_logger.LogCriticalError(ex.Message, LogMessages.ValidateExamCurrentState, LogCategory.ValidExamCurrentState, 115);
                throw new CCoreException(EErrorCodes.ValidateExamCurrentStateFailure);
            }
            return result;
        }

        /// <summary>
        /// Stores the replyCode attribute of the first dataResult as the exam state, with no range
        /// check. For example, the reply &lt;xml&gt;&lt;dataResult replyCode="5"/&gt;&lt;/xml&gt;
        /// sets the state to 5. Errors are logged and rethrown as ValidateExamCurrentStateFailure,
        /// in the same way as ValidExamCurrentState.
        /// </summary>
        public void UpdateExamState(string resultData)
        {
            XmlDocument xmlDoc = new XmlDocument();
            try
            {
                xmlDoc.LoadXml(resultData);
                XmlNode nodeReplyCode = xmlDoc.SelectSingleNode("./xml/dataResult[position()=1]/@replyCode");
                if (nodeReplyCode == null)
                {
                    m_logger.LogCriticalError(Messages.LogReplyCodeNotSet + xmlDoc.OuterXml.ToString(), LogMessages.ValidateExamCurrentState, LogCategory.ValidExamCurrentState, 116);
                    throw new CCoreException(EErrorCodes.ValidateExamCurrentStateFailure);
                }
                int replyCode = -1;
                int.TryParse(nodeReplyCode.InnerText, out replyCode);
                if (replyCode == -1)
                {
                    m_logger.LogCriticalError(Messages.LogReplyCodeNotFormatedCorrectly + xmlDoc.OuterXml.ToString(), LogMessages.ValidateExamCurrentState, LogCategory.ValidExamCurrentState, 117);
                    throw new CCoreException(EErrorCodes.ValidateExamCurrentStateFailure);
                }
                m_data.SetExamState(m_keycode, replyCode);
            }
            catch (XmlException ex)
            {
                m_logger.LogCriticalError(ex.Message, LogMessages.ValidateExamCurrentState, LogCategory.ValidExamCurrentState, 118);
                throw new CCoreException(ex.InnerException, EErrorCodes.ValidateExamCurrentStateFailure);
            }
            catch (Exception ex)
            {
                m_logger.LogCriticalError(ex.Message, LogMessages.ValidateExamCurrentState, LogCategory.ValidExamCurrentState, 119);
                throw new CCoreException(EErrorCodes.ValidateExamCurrentStateFailure);
            }
        }

        /// <summary>
        /// This function processes timing data
        /// is later redirected to actual
        /// implementation inside
        /// TimeExtensionManager.
        /// </summary>
        public void UpdateExamTimingData(string keycode, string resultData)
        {
            // The reply is parsed here only so that TimeExtensionManager receives an XmlDocument.
            // Parse and processing failures are both rethrown as ModifyPausedTimingsFailure.
            XmlDocument xmlDoc = new XmlDocument();
            try
            {
                xmlDoc.LoadXml(resultData);
                TimeExtensionManager.ProcessExamTimingData(keycode, xmlDoc, false);
            }
            catch (XmlException ex)
            {
                m_logger.LogCriticalError(ex.Message, LogMessages.ModifyPausedTimings, LogCategory.Timings, 120);
                throw new CCoreException(ex.InnerException, EErrorCodes.ModifyPausedTimingsFailure);
            }
            catch (Exception ex)
            {
                m_logger.LogCriticalError(ex.Message, LogMessages.ModifyPausedTimings, LogCategory.Timings, 121);
                throw new CCoreException(EErrorCodes.ModifyPausedTimingsFailure);
            }
        }

        /// <summary>
        /// Suppresses screens data.
        /// </summary>
        public string UpdateXmlWithSuppressScreenData(XmlDocument xmlDoc, bool suppressCandidateDetails, bool suppressNDA)
        {
            // The passed document is changed in place and then serialised. Each lookup uses "//"
            // and so takes the first matching node anywhere in the document; a missing node is
            // skipped silently.
            if (suppressNDA)
            {
                XmlNode carryOnNode = xmlDoc.SelectSingleNode("//appDetails/nda");
                if (carryOnNode != null)
                {
                    carryOnNode.InnerText = "carryon";
                }
            }
            if (suppressCandidateDetails)
            {
                XmlNode profileNode = xmlDoc.SelectSingleNode("//appDetails/profile");
                if (profileNode != null)
                {
                    profileNode.AppendNewAttribute("", "_");
                }
            }
            return xmlDoc.OuterXml;
        }

        public bool GetSecureClientLockMode()
        {
            // When no structure XML is cached the result defaults to locked.
            bool lockMode = true;
            var readFromXml = m_SecureClientStructureXMl;
            if (readFromXml == null)
            {
                return lockMode;
            }
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(readFromXml);
            XmlNode lockModeNode = xmlDoc.SelectSingleNode("");
            if (lockModeNode != null)
            {
                lockMode = lockModeNode.InnerText == "";
            }
            XmlNode unlockNode = xmlDoc.SelectSingleNode("");
            if (unlockNode != null && unlockNode.InnerText == "")
            {
                lockMode = false;
            }
            // Clearing the cached XML means later calls return the default, and
            // IsMonitoredProcessExam returns false after this method has run.
            m_SecureClientStructureXMl = null;
            return lockMode;
        }

        #endregion Methods

        #region Properties/verify if Mocking station

        /// <summary>
        /// True only when the cached structure XML has a DetectProcess element whose text is
        /// exactly "Yes". The match is case-sensitive, and the first such element in document order
        /// is used.
        /// </summary>
        public bool IsMonitoredProcessExam
        {
            get
            {
                var readFromXml = m_SecureClientStructureXMl;
                if (readFromXml == null)
                {
                    return false;
                }
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.LoadXml(readFromXml);
                XmlNode node = xmlDoc.SelectSingleNode("//DetectProcess");
                if (node != null && node.InnerText == "Yes")
                {
                    return true;
                }
                return false;
            }
        }

        public int UploadDirtyResponses
        {
            get { return m_uploadDirtyResponses; }
            set { m_uploadDirtyResponses = value; }
        }

        #endregion Properties/verify if Mocking station

        #region Question Download

        /// <summary>
        /// Writes the stored upload for an item to a new folder under m_ItemsRoot and returns that
        /// file path inside a success reply. Any exception, including a failed write, is logged and
        /// turned into a FolderCreateFail reply.
        /// </summary>
        public string GetDownloadAssetPath(string itemId, int examSessionId, int docId)
        {
            string xmlData = string.Empty;
            try
            {
                // docId is replaced by the value GetDocId resolves, and that value is used for
                // both the count and the fetch.
                docId = GetDocId(docId, itemId, examSessionId);

                byte[] fileObject = null;

                //Check how many file attachments exist as a subset of this item
                Int32 itemResponseUploadCount;
                m_data.GetNumberofUploadedItems(docId, itemId, examSessionId, out itemResponseUploadCount);
                // There are no uploads
                if (itemResponseUploadCount <= 0)
                {
                    return m_helperMethods.BuildFullReturn(Messages.ItemResponseProcessingError, ((int)ESecureClientErrorResult.ItemResponseProcessingError));
                }
                var method = m_data.GetUploadedDocument(itemId, examSessionId, docId, ref fileObject);
                if (method == Messages.ResultSuccess)
                {
                    var m_ExamFileName = GenerateRandomPath();
                    // Paths are joined by plain string concatenation, so m_ItemsRoot and the
                    // generated name must carry their own separators.
                    var m_TempPath = m_ItemsRoot + m_ExamFileName;
                    m_storage.CreateDirectoryWithLogging(m_TempPath);
                    // The file name is the item id followed by a dot, with no extension appended.
                    var m_ExamFilePath = m_TempPath + itemId + ".";
                    File.WriteAllBytes(m_ExamFilePath, fileObject);
                    xmlData = m_helperMethods.BuildSuccessfulResult(Messages.SortfileSuccessMsg + m_ExamFilePath + Messages.XmlEnd);
                    return xmlData;
                }
                return m_helperMethods.BuildFullReturn(Messages.SortfileEmptyError, ((int)ESecureClientErrorResult.SortFileError));
            }
            catch (Exception ex)
            {
                Logger.GetInstance().LogException(ex, LogMessages.SortfilePathError, LogCategory.ExamDocuments, 105);
                xmlData = m_helperMethods.BuildFullReturn(Messages.NoUploadedDocExists, ((int)ESecureClientErrorResult.FolderCreateFail));
                return xmlData;
            }
        }

        #endregion Question Download
    }
}
