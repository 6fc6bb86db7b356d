using System;
using System.Data;
using System.IO;
using System.Xml;
using SecureClientCore.Utility;

namespace SecureClientCore.Local
{
    /// <summary>
    /// Members the other pieces of CLocalExam call: event backing, texts, codes and small helpers.
    /// </summary>
    public partial class CLocalExam
    {
        /// <summary>
        /// Backing delegate of StyleSettingChanged.
        /// </summary>
        private EventHandler<string> m_styleSettingChanged;

        private bool m_examIsDemoMode;

        private bool m_examIsAutoLaunched;

        // Error results are <return><full><data>code</data><data>[time</data><data>]message</data></full></return>.
        private readonly string m_returnStringMiddle = "</data><data>";

        private readonly string m_returnStringEnd2 = "</data><data>";

        private readonly string m_datetimeFormatWithMilliseconds = "yyyy-MM-dd HH:mm:ss.fff";

        private void NotifyExamLanguageChanged(string language)
        {
            m_logger.LogDebugEvent("Exam language changed to " + language, GetType().Name, nameof(ExamLanguage), 0);
        }

        /// <summary>
        /// An attachment process started or ended: the owner brings the attachment windows forward (AttachmentOpen).
        /// </summary>
        private void NotifyProcessChanged()
        {
            AttachmentOpen?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// In HTML resilience mode a saved attachment is reported to the page by its file id.
        /// </summary>
        private void UpdateHtmlResilienceAttachment(string fileId)
        {
            HtmlResilenceAttachedAutoSaved?.Invoke(this, fileId);
        }

        private int GetExamCacheMode()
        {
            return m_examCacheMode;
        }

        /// <summary>
        /// The exam language: the named attribute (or child element) of the node the path selects; the language
        /// held so far when the document has none.
        /// </summary>
        private string GetExamLanguage(XmlDocument doc, string languageNodeXPath, string languageName)
        {
            XmlNode languageNode = doc?.SelectSingleNode(languageNodeXPath);
            if (languageNode == null)
            {
                return ExamLanguage;
            }

            string language = languageNode.Attributes?[languageName]?.Value ?? languageNode.SelectSingleNode(languageName)?.InnerText;
            return string.IsNullOrEmpty(language) ? ExamLanguage : language;
        }

        /// <summary>
        /// The stored structure holds what SetUpExam reads from it next: the candidate's forename and the close flag.
        /// </summary>
        private bool IsStructureXmlValid(XmlDocument structureXml)
        {
            return structureXml?.DocumentElement != null
                && structureXml.SelectSingleNode(m_constants.SERVER_FORENAME_LITERAL) != null
                && structureXml.SelectSingleNode(@"/ExamScript/AllowCloseSecureClientWithoutWarning") != null;
        }

        /// <summary>
        /// Applies the exam's style profile (its UI settings) when one was downloaded for it.
        /// </summary>
        private void SetTheme()
        {
            if (string.IsNullOrEmpty(Keycode) || SecureAssessStyeProfileId == 0)
            {
                return;
            }

            try
            {
                if (File.Exists(GetStyleProfilePath(Keycode, SecureAssessStyeProfileId) + "Manifest_StyleProfile.xml"))
                {
                    GetStyleProfileManifestXML(Keycode, SecureAssessStyeProfileId);
                }
            }
            catch (Exception e)
            {
                // as GetContentManifestXmlPath: the exam goes on with the settings it has
                m_logger.LogError($"Error when applying the style profile - {e.Message}", GetType().Name, nameof(SetTheme), 1103);
            }
        }

        /// <summary>
        /// Keeps the page's navigation (surpass/navigation) in the structure in place of the one stored before,
        /// so a resumed exam returns to where the candidate was.
        /// </summary>
        private void setUserNavigationData(XmlDocument navDoc, XmlDocument structureDoc)
        {
            XmlNode navigation = navDoc.SelectSingleNode("//surpass/navigation");
            XmlNode surpass = structureDoc.SelectSingleNode("/surpass");
            if (navigation == null || surpass == null)
            {
                return;
            }

            XmlNode imported = structureDoc.ImportNode(navigation, true);
            XmlNode stored = surpass.SelectSingleNode("navigation");
            if (stored != null)
            {
                surpass.ReplaceChild(imported, stored);
            }
            else
            {
                surpass.AppendChild(imported);
            }
        }

        /// <summary>
        /// The script handed to the page (with its branching item chosen) becomes the exam's structure in memory.
        /// </summary>
        private void ProcessExamScript(string examScriptXml)
        {
            var script = new XmlDocument();
            script.LoadXml(examScriptXml);
            m_StructureXml = script;
        }

        private string BuildFullReturnsLoginFailure(CCoreException exception)
        {
            return m_helperMethods.BuildFullReturn(exception.Message, exception.ErrorCode);
        }

        private int GetDocId(int docId, string itemId, int examSessionId)
        {
            return GetDocumentId(docId, itemId, examSessionId);
        }

        /// <summary>
        /// The local id of the item's document: the id passed, or (when none is passed) the newest of the item's
        /// documents; 0 when the item has none.
        /// </summary>
        private int GetDocumentId(int docId, string itemId, int examSessionId)
        {
            if (docId > 0)
            {
                return docId;
            }

            m_data.GetDocumentListForItem(itemId, examSessionId, out DataSet documents);
            if (documents == null || documents.Tables.Count == 0 || documents.Tables[0].Rows.Count == 0)
            {
                return 0;
            }

            DataTable table = documents.Tables[0];
            int newest = 0;
            foreach (DataRow row in table.Rows)
            {
                int.TryParse(Convert.ToString(row["Id"]), out int id);
                newest = Math.Max(newest, id);
            }

            return newest;
        }

        /// <summary>
        /// Log texts of the desktop process events.
        /// </summary>
        private static class DebugInformation
        {
            public const string CLocalExam_LocalExamLogWriter_0 = "CLocalExam";
            public const string CLocalExam_LocalExamLogWriter_1 = "CleanPreviouslyRunningProcess";
            public const string CLocalExam_DesktopProcessStopped_Performed_On_BTLSPM = "ProcessStopped";
            public const string CLocalExam_OnProcessCreation_Performed_On_BTLSPM = "ProcessStarted";
            public const string CLocalExam_MonitoredProcessTypeToLogEvent_Conversion_Failed = "The monitored process type {0} has no closing log event";
            public const string CLocalExam_MonitoredProcessTypeToLogEvent_ProcessStart_Conversion_Failed = "The monitored process type {0} has no starting log event";
        }

        private static class StyeProfileDeliveMethodNickName
        {
            public const string SecureAssess = "SecureAssess";
        }

        private enum EExamAlreadyDownloaded
        {
            No = 0,
            Yes = 1
        }

        /// <summary>
        /// The local row's ExamStatus of an exam downloaded in advance (primed), delivered for its score only.
        /// </summary>
        private enum EExamStatus
        {
            PRIMED_SCOREONLY = 1
        }

        private enum EventId
        {
            EXAMID_Logger = 1106
        }

        /// <summary>
        /// Result codes of the PIN, resume code and uploaded document replies (0 = success).
        /// </summary>
        private enum ESecureClientErrorResult
        {
            Success = 0,
            BruteForceError = 1,
            ResumeCodeError = 2,
            ItemResponseProcessingError = 3,
            SortFileError = 4,
            FolderCreateFail = 5
        }

        /// <summary>
        /// Local exam states: -1 is what the store answers for a keycode it does not hold; a validated PIN puts the
        /// exam in progress (delivered to the candidate).
        /// </summary>
        private enum EXamState
        {
            Error = -1,
            InProgress = (int)EExamStates.Exam_Delivered_To_Candidate
        }

        private enum XmlResultCode
        {
            Error = (int)EXamState.Error
        }

        private static class Messages
        {
            public const string ValidatePinSuccess = "<xml><dataResult replyCode=\"";
            public const string ValidatePinSuccess2 = "\"/></xml>";
            public const string ErrorBruteForcePreventionPIN = "Secure client locked for {0} second as too many bad attempts have been detected on this machine, secure client would be locked again for {1} seconds, if another bad pin attempt is detected";
            public const string StatusErrorRetrySuc = "Invalid Pin";
            public const string StatusSuccess = "Success";
            public const string StatusOfflineKeycode = "offline";
            public const string LogReplyCodeNotSet = "The reply code is not set: ";
            public const string LogReplyCodeNotFormatedCorrectly = "The reply code is not a number: ";
            public const string ItemResponseProcessingError = "There are no uploaded documents for the item";
            public const string ResultSuccess = "File found";
            public const string SortfileSuccessMsg = "<filePath>";
            public const string XmlEnd = "</filePath>";
            public const string SortfileEmptyError = "The uploaded document could not be found";
            public const string NoUploadedDocExists = "No uploaded document exists";
        }

        private static class LogMessages
        {
            public const string PinIncorrectBruteForce = "Pin {0} rejected: secure client locked for {1} seconds as too many bad attempts have been detected on this machine";
            public const string PinAuthentication = "Pin {0} validation: {1}";
            public const string ValidateExamCurrentState = "ValidateExamCurrentState";
            public const string ModifyPausedTimings = "UpdateExamTimingData";
            public const string SortfilePathError = "GetDownloadAssetPath";
        }

        private static class LogCategory
        {
            public const string ValidExamCurrentState = "ExamState";
            public const string Timings = "Timings";
            public const string ExamDocuments = "ExamDocuments";
        }
    }
}
