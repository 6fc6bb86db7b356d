/*
 * Declares what the client does with one locally held exam. This covers setting it up by keycode,
 * and downloading its script, items and style profile. It also covers reading decrypted item
 * files, and logging candidate interactions and server messages. It handles marking, submitting
 * and uploading responses, and managing attached files and monitored processes. Progress, fatal
 * and non-fatal errors, submission completion, and changes in setup, style settings or attachments
 * reach callers through events. Some members take a keycode explicitly, while Keycode, Token and
 * ExamInstanceId are also exposed as settable properties.
 */
using System;
using System.Xml;
using Surpass.Common.Model.UserResponses.Interfaces;
using Surpass.BusinessLogic.QuestionPicker.Framework.Interfaces;
using Surpass.Common.Model.Interfaces;
using SecureClientCore.Utility;
using System.Collections.Generic;
using SecureClientCore.Utility.Items;
using SecureClientCore.Local.Enums;
using System.Xml.Linq;
using SecureClientCore.Local.Models;
using SecureClientCore.StyleProfile;
using HtmlAgilityPack;
using Surpass.BusinessLogic.Marking.SectionMarking.Interfaces;

namespace SecureClientCore.Local
{
    public interface ILocalExam
    {
        /// <summary>
        /// The first five events use delegate types nested in CLocalExamBase and the next two use
        /// types nested in CLocalExam. The last four use the standard EventHandler and
        /// EventHandler&lt;string&gt; types.
        /// </summary>
        event CLocalExamBase.ReportProgressHandler ReportProgress;
        event CLocalExamBase.ReportErrorHandler ReportError;
        event CLocalExamBase.ReportNonFatalErrorHandler ReportNonFatalError;
        event CLocalExamBase.ReportAdminPanelRefreshRequired RaiseAdminPanelRefreshCall;
        event CLocalExamBase.SubmitExamOnThreadCompletedHandler SubmitExamOnThreadCompleted;
        event CLocalExam.ReportSecureFileAttachResponseHandler ReportSecureFileAttachResponse;
        event CLocalExam.ReportOpenAttachmentFailureHandler ReportOpenAttachmentFailure;
        event EventHandler<string> StyleSettingChanged;
        event EventHandler<string> HtmlResilenceAttachedAutoSaved;
        event EventHandler SetupCompleted;
        event EventHandler AttachmentOpen;

        string ExamLanguage { get; set; }

        string Keycode { get; set; }

        int ErrorCodeOnUpload { get; }

        bool ExamDownloadByPrecached { get; set; }

        XmlDocument StructureXml { get; set; }

        string Token { get; set; }

        bool EnableLogging { get; set; }

        bool ExamDurationChanged { get; set; }

        bool IsAdvDownload { get; }

        string CandidateToken { get; set; }

        int ExamInstanceId { get; set; }

        byte[] AttachedDocuments { get; }

        string AttachedDocumentStructureXml { get; }

        string AttachedDocumentsFilter { get; }

        string ExamName { get; }

        string QualificationName { get; }

        string CandidateName { get; }

        string SecureFileAttachOrignalPath { get; set; }

        bool LoadingTool { get; set; }

        string SecureFileAttachLocation { get; }

        string SecureFileAttachPath { get; set; }

        string ExamDeliveryStyleName { get; }

        bool IsMonitoredProcessExam { get; }

        int SecureAssessStyeProfileId { get; set; }

        int ItemBankStyleProfileId { get; set; }

        int ItemBankStyeProfileVersion { get; set; }

        IFileSystemHelper FileSystemHelper { get; set; }

        bool AllowCloseWithoutSubmit { get;}

        SecureClientUISettings SecureClientUISettings { get; set; }

        AttachedFilesStorage AttachedFilesStorage { get; }

        StyleProfileManifest StyleProfileManifest { get; }

        string GetAttachedFilePath(string fileId);

        void SetupLocalFileStore();

        void CleanExamsDirectoryOnstart();

        bool IsExamSubmittedOffline(string keycode);

        /// <summary>
        /// This five-argument overload returns nothing, and SetUpExam(keycode) returns a string. A
        /// two-argument call such as SetUpExam(keycode, token) binds to the pre-cache overload
        /// further down, with secureClientAdminToken left null.
        /// </summary>
        void SetUpExam(string username, string validateKeyCodeXml, string keycode, int examInstanceIdInt, string returnFromCandidateDetailsConfirm);

        string SetUpExam(string keycode);

        string GetResultForExam(bool ignoreHumanMarked);

        string GetExamSummaryFeedbackResultForHTMLExamInstance(bool ignoreHumanMarked);

        string GetResultForSection(int sectionId);

        /// <summary>
        /// Takes the section id as a string, while GetResultForSection, GetExamSection,
        /// GetCandidateResponses and GetMarkedSectionOutcome take an int.
        /// </summary>
        string GetSectionPercentage(string sectionId);

        string SubmitExam();

        void DeleteExam(); //Needed to remove local instance of ExamKeyCode so that we can download it again if wanted.

        string GetFakeSubmitExamReturn(bool isOffline = false);

        string GetItemResponse(string itemId, int itemVersion, string hash);

        void SetExamUserNavigationAndItemResponses(string responseArgs, string processMonitorXml);

        /// <summary>
        /// Takes the raw response text together with a communication type, and isUserNavigation
        /// defaults to false. The four-argument overload below instead receives the item id, event
        /// type and data XML already separated.
        /// </summary>
        void SetCandidateInteractionResponseInLogs(string responseArgs, EFlashCommunicationTypes communicationType, bool isUserNavigation = false);

        void SetCandidateInteractionResponseInLogs(string itemId, EExamLogEventTypeArgs eventType, string dataXml, EFlashCommunicationTypes communicationType);

        /// <summary>
        /// Bulk form of the logging overloads above, taking already-built
        /// CandidateInteractionLogsEntry objects instead of raw text.
        /// </summary>
        void BulkSetCandidateInteractionResponseInLogs(List<CandidateInteractionLogsEntry> logEntries);

        /// <summary>
        /// Returns ten attributes of one item node, every one as a string through an out parameter.
        /// Callers that need numbers or flags must parse them.
        /// </summary>
        void GetItemAttributeData(XmlNode myItemNode, out string myItemIdString, out string myUserAttemptedString, out string myViewingTimeString, out string myUserMarkString, out string myFlaggedString, out string myItemVersionString, out string myUserCompletedString, out string myMediaPlaysString, out string sessionIndexString, out string callIndexString);

        string GetExamScript(CommandLineArgs.BatteryKeycode currentKeycodeParams);

        int ConfirmCandidateDetailsOffline();

        string GetExamState(bool online = true);

        /// <summary>
        /// Validity comes back in the out flag, separately from the returned string.
        /// ValidateResumeCode below has the same shape.
        /// </summary>
        string ValidatePin(string pinNumber, out bool pinValid);

        string ValidateResumeCode(string resumeCode, out bool resumeCodeValid);

        void DownloadExam(string username, bool isPrecacheMode, bool htmlDelivery);

        void ReportDownloadProgress(long total, long current);

        void NotifySubmitExamCompleted(bool withError);

        bool ValidExamCurrentState(string resultData);

        void UpdateExamState(string resultData);

        void UpdateExamTimingData(string keycode, string resultData);

        string UpdateXmlWithSuppressScreenData(XmlDocument xmlDocument, bool suppressCandidateDetails, bool suppressNDA);

        bool GetSecureClientLockMode();

        string GetDownloadAssetPath(string itemId, int examSessionId, int docId);

        /// <summary>
        /// Item version is an int here, while GetItemContentPath and the GetDecrypted… readers take
        /// the version as a string.
        /// </summary>
        string PrepareItem(string itemId, int itemVersion, bool isTool, bool dontCleanDirectory);

        void DeleteItems();

        EExamLocalDataState CheckExamIsAdvOrHasLocalDataWhenOnline(string keycode);

        string GetExamInstanceStatusFromLocal(string keycode);

        /// <summary>
        /// This function is used when we have the ExamInstance with Pre-cache mode
        /// </summary>
        void SetUpExam(string keycode, string token, string secureClientAdminToken = null);

        bool SetUpTokenAndExamInstanceForThisExam(string keycode, string token);

        /// <summary>
        /// Takes the exam instance id as a string, unlike the int ExamInstanceId property and the
        /// int argument of the five-argument SetUpExam.
        /// </summary>
        string SetUpExamForAdvDownload(string keycode, string token, string examInstanceId, string clientInformation);

        bool StartAdvancedDownloadExam();

        void ModifyDurationOnServerForUploadingByAdminConsole();

        /// <summary>
        /// The token is optional and defaults to null. The admin-console variant above takes no
        /// parameters at all.
        /// </summary>
        void ModifyDurationOnServerForAutoUploading(string token = null);

        string StoreFailedUploadForExamSession();

        string InsertAsset(int docId,
                           string itemId,
                           int examSessionId,
                           string assetName,
                           byte[] asset,
                           int conversionUsed);

        string GetHash(string stringToHash);

        void BuildAttachedDocumentsZip();

        void SetupAttachFile(string fileId, string extension, bool reviewMode);

        bool CheckAnyProcessRunning();

        /// <summary>
        /// Receives the running-process state as an argument rather than as a property, so a caller
        /// can pass the result of CheckAnyProcessRunning. timeUp defaults to false.
        /// </summary>
        string BuildPreNavigateReturn(bool processesRunning, bool timeUp = false);

        void KillProcess(int processId);

        void CleanPreviouslyRunningProcess(string key = null);

        /// <summary>
        /// Declared directly rather than by inheriting IDisposable. A using statement therefore
        /// cannot take an ILocalExam variable, so Dispose must be called explicitly.
        /// </summary>
        void Dispose();

        void SetDeletionDate();

        bool GetIsSourceMaterialBrowserNavigationShownFromStyleProfile(string keyCode, int styleProfileId);

        string GetStyleProfileManifestXML(string keyCode, int styleProfileId);

        string GetContentManifestXmlPath();

        void MarkHtmlExam(string keyCode);

        void SetStyleProfileSetting(StyleProfileSettings styleProfileSettings);

        void SetupServerMessageLogsEvent(string reposneXML, EExamLogEventTypeArgs type);

        void SetUpUserInteractionLogEvent(string reposneXML, EExamLogEventTypeArgs type);

        void SyncSecureClientLogsToCentral();

        string GetStyleProfileReportUrl(string token, int examInstance, string hash);

        IExamSection GetExamSection(int sectionId);

        IItemResponse GetAllCandidateResponses();

        IItemResponse GetCandidateResponses(int sectionId);

        void RemoveCurrentTestFiles();

        void ImmediateDeleteExamItems();

        void SaveSecureFileAttach(string fullFilePath, bool isSaveOnFileOpen = false, bool makeReport = false);

        byte[] GetBytesFileAttach(string fileId);

        string GetItemContentPath(string itemId, string itemVersion, bool forceNewPath = false);

        bool IsDeliveryPlatformMatch(string keycoode);

        void SetDeliveryPlatform(string keycode);

        /// <summary>
        /// These three readers share one signature (item id, version as a string, item path) and
        /// return raw bytes. GetDecryptedPageXML returns a string instead and takes no path.
        /// </summary>
        byte[] GetDecryptedItemXmlFromFileSystem(string itemId, string versionNumber, string itemPath);

        byte[] GetDecryptedItemContentFromFileSystem(string itemId, string versionNumber, string itemPath);

        void PrepareFileAttachItems(string keycode);

        string GetDecryptedPageXML(string itemId, string versionNumber);

        byte[] GetDecryptedItemHtmlFromFileSystem(string itemId, string versionNumber, string itemPath);

        void UpdateThreadLanguage();

        string GetHtmlPackageFilePath(string itemId, int itemVersion);

        SectionMarkResult GetMarkedSectionOutcome(int sectionId);

        IEnumerable<XElement> GetSectionsWithMarkedOutcome(XDocument xmlStructure);

        void HideOpenedAttachmentsAfterExamPaused();

        void ShowOpenedAttachmentsAfterExamResumed();

        int GetAwaitingUploadExamCount();

        int UploadDirtyResponses { get; set; }
    }
}
