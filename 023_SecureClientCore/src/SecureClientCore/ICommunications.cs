/*
 * Declares the contract of the candidate-side communications object, which is disposable and
 * offers most operations in two forms: a void method that returns nothing to its caller, and a
 * method suffixed Sync that returns its result as a string. A caller that needs the result of a
 * void form must get it some other way, such as the ReturnData event declared here. The interface
 * also exposes settable shared state (LocalExam, SyncController, AssessmentDeliveryPath and
 * several flags), plus events that ask the host to switch drivers, quit or open windows.
 */
using System;
using Easy.MessageHub;
using SecureClientCore.CommandLineArgs;
using SecureClientCore.Local;
using SecureClientCore.Local.Enums;
using SecureClientCore.Sync;
using SecureClientCore.Utility;

namespace SecureClientCore
{
    /// <summary>
    /// CCommunications interface.
    /// </summary>
    public interface ICommunications : IDisposable
    {
        bool IsLockedMode { get; set; }
        string AssessmentDeliveryPath { get; set; }
        bool AllowAsyncCalls { get; set; }
        /// <summary>
        /// LocalExam is settable, so a caller can replace the local exam store;
        /// IExamMarkerController's section methods take this same ILocalExam type as an argument.
        /// </summary>
        ILocalExam LocalExam { get; set; }

        ISyncController SyncController { get; set; }

        bool ExamTotalTimeIsComplete { get; set; }
        /// <summary>
        /// HelperMethods has only a getter, unlike the other properties here, so it cannot be
        /// replaced through this interface.
        /// </summary>
        IHelperMethods HelperMethods { get; }

        void GetStyleProfileReportUrl(int examInstanceId, string hash, string token);

        void DownloadStyleProfileManifestXML(string keycode, string hash, int styleProfileId);

        /// <summary>
        /// ValidateKeycodeSync takes the same four parameters and returns a string; this void form
        /// returns nothing, so a caller needing the outcome uses the Sync form or listens on
        /// ReturnData.
        /// </summary>
        void ValidateKeycode(string keycode, string hash, bool isPrecacheMode, BatteryKeycode currentKeycodeParams);

        void SetColourPreference(string foregroundColour, string backgroundColour);

        void ConfirmCandidateDetails(string token, int examInstanceId, string keycode, string hash);

        void GetExamScript(BatteryKeycode currentKeycodeParams);

        void GetExamInstanceStatus();
        string GetExamInstanceStatusSync();

        void ValidatePin(string pinNumber);

        void ValidateResumeCode(string resumeCode);

        bool ValidateResumeCodeHtmlDelivery(string resumeCode);

        void SetExamUserNavigationAndItemResponses(string userNavigationAndItemXml);
        string SetExamUserNavigationAndItemResponsesSync(string userNavigationAndItemXml);

        void GetItemResponse(string itemId, int itemVersion, string hash);

        /// <summary>
        /// SubmitExamSync takes the same token, examInstanceId and hash; SubmitSectionSync adds a
        /// sectionId and has no void form.
        /// </summary>
        void SubmitExam(string token, int examInstanceId, string hash);
        string SubmitExamSync(string token, int examInstanceId, string hash);

        /// <summary>
        /// Submit section
        /// </summary>
        /// <param name="token"></param>
        /// <param name="examInstanceId"></param>
        /// <param name="sectionId"></param>
        /// <param name="hash"></param>
        /// <returns></returns>
        string SubmitSectionSync(string token, int examInstanceId, int sectionId, string hash);

        void GetResultForExamInstance();

        void DestroyToken(string token);

        /// <summary>
        /// Both parameters are optional: called with no arguments, quitType is EExitType.Quit and
        /// currentState is an empty string.
        /// </summary>
        void RaiseQuitEvent(Enums.EExitType quitType = Enums.EExitType.Quit, string currentState = "");

        void SetKeyCode(string keyCode);

        void SetLanguageInUi();

        void ShowAudioSettings();

        void DownloadExam(string username, string keycode, string token, string hash, int examInstanceId, string examDetails, string clientInfo);

        void GetExamSummaryFeedbackResultForExamInstance();

        void GetSystemTime(string token);

        /// <summary>
        /// Every parameter has a default, so a call with none passes an empty item id, version 0,
        /// isTool false and wipeFiles true.
        /// </summary>
        void PrepareItemForDelivery(string itemId = "", int versionId = 0, bool isTool = false, bool wipeFiles = true);

        void ValidateUser(string userName, string password);

        void GetClientInformationForFlash();

        /// <summary>
        /// Takes documentId and examSessionId as strings, whereas the diagram, document list,
        /// rename and delete methods below take them as int.
        /// </summary>
        void UploadDocument(string documentId, string itemId, string examSessionId, int maxFileSize, string supportedFileTypes);

        void UploadDiagram(int documentId, string itemId, int examSessionId, string fileName, int maxFileSize, string fileData);

        void DownloadDiagram(int documentId, string fileName, string itemId, int examSessionId);

        void DownloadAttachedFile(string fileName, string fileId);

        void GetDocumentListForItem(string itemId, int examSessionId);

        void RenameDocument(string itemId, int examSessionId, int documentId, string newFileName);

        void DeleteUploadedDocument(string itemId, int examSessionId, int documentId);

        void DownloadFileFormUploadManager(string itemId, int examSessionId, int documentId, string fileName);

        void GetExamInstanceStatusFromKeycode(string keycode, string hash);

        void GetMarkSchemeDocumentForItem(string itemId, int itemVersion);

        void GetAliasTermsForDelivery(string languageCode, bool includeExamTerms);

        void UploadAsset(string itemId, int doucumentId, int examSessionId, string base64data, int encodeParam);

        void GetDownloadAssetPath(string itemId, int documentId, int examSessionId);

        void SecureFileAttach(string fileId, string fileName, string manageUploadId, int reviewModeInt, bool isTool);

        void PreNavigateRequest(int timeUp);

        void KillAllProcesses(string runProcesses);

        /// <summary>
        /// The method name travels as a string that defaults to "GetSecureClientInfoObject", the
        /// same as this member's own name.
        /// </summary>
        void GetSecureClientInfoObject(string method = "GetSecureClientInfoObject");

        /// <summary>
        /// The sync setup methods share the suffix string; ValidateSyncCentreCode and
        /// ValidateSyncCentreId check the same userId against either a centre code string or an int
        /// centre id.
        /// </summary>
        void ValidateSyncUser(string suffix, string userName, string password);

        void GetCentreSyncInfoFromId(int id);

        void GetCentreSyncIdsFromSuffixId(string suffix);

        void ValidateSyncCentreCode(string suffix, string centreCode, int userId);

        void ValidateSyncCentreId(string suffix, int centreId, int userId);

        void SaveOrUpdateSync(string suffix, int userId, int centreId, bool enabled, int syncId);

        /// <summary>
        /// The state is an int, not a bool, so any value other than the ones callers expect reaches
        /// the implementation unchecked by this signature.
        /// </summary>
        void ToggleAutoSync(int state);

        /// <summary>
        /// Uses the same ReturnDataEventHandler delegate as IAdminCommunications.ReturnData.
        /// </summary>
        event CCommunicationsCommon.ReturnDataEventHandler ReturnData;

        event CCommunications.LaunchAudioSettingsEventHandler LaunchAudioSettingsControl;
        event CCommunications.RaiseQuitEventHandler RaiseQuit;

        string BuildReturnDataOnError(string returnData);

        event CCommunications.RequestSecureClientScoreReportWindowDelegate RequestSecureClientScoreReportWindow;

        void SetCandidateUIEventInLogs(string responseXML);

        /// <summary>
        /// Overload of the single-string form: this one takes the item id, data XML and an event
        /// type separately instead of one response XML.
        /// </summary>
        void SetCandidateUIEventInLogs(string itemId, string dataXml, EExamLogEventTypeArgs eventType);

        void killAllThreads(bool applicationExit);
        void SetLanguage(string language, bool langFixed);

        void ShowStyleProfileReport(string url);

        void GetNextQuestion(int sectionId, string itemId);

        void SwitchToFlashDriver(string keycode, string validateKeyCodeResponseXDocument);

        void ShowAdminConsole();

        void ShowMinimizeClientWindow();

        void ShowMainScreen();

        /// <summary>
        /// The underscore-named properties hold the same argument types carried by
        /// OnSwitchToHTMLDriverEvent and OnSwitchToFlashDriverEvent; no property is declared for
        /// SwitchToAdminDriverEventArgs.
        /// </summary>
        SwitchToHtmlDriverEventArgs _switchToHtmlDriverEventArgs { get; set; }

        SwitchToFlashDriverEventArgs _switchToFlashDriverEventArgs { get; set; }

        event Action<SwitchToHtmlDriverEventArgs> OnSwitchToHTMLDriverEvent;

        event Action<SwitchToFlashDriverEventArgs> OnSwitchToFlashDriverEvent;

        event Action<SwitchToAdminDriverEventArgs> OnSwitchToAdminDriverEvent;

        event Action<EventArgs> HideDriverSwitchingOverlay;

        /// <summary>
        /// Takes the same four arguments as ValidateKeycode, with the same order, plus a fifth
        /// string, validateKeycodeReturn.
        /// </summary>
        void AcceptKeycode(string keyCode, string hash, bool preCacheMode, BatteryKeycode currentKeycodeParams, string validateKeycodeReturn);

        string DestroyTokenSync(string tojen);

        string ValidateKeycodeSync(string keycode, string hash, bool isPrecacheMode, BatteryKeycode currentKeycodeParams);

        string ConfirmCandidateDetailsSync(string token, int examInstanceId, string keycode, string hash);

        string ValidatePinSync(string pinNumber);

        string GetExamScriptSync(BatteryKeycode currentKeycodeParams);

        string GetAliasTermsForDeliverySync(string languageCode, bool includeExamTerms);

        string GetItemResponseSync(string itemId, int itemVersion, string hash);

        string GetDocumentListForItemSync(string token, string itemId, int examSessionId);

        string DeleteUploadedDocumentSync(string token, string itemId, int examSessionId, int documentId);

        string RenameDocumentSync(string token, string itemId, int examSessionId, int documentId, string newFileName);

        string ValidateResumeCodeSync(string resumeCode);

        string GetExamSummaryFeedbackResultForExamInstanceSync();

        string GetSectionPercentage(string sectionId);

        string GetSectionSummaryFeedbackResultForExamInstance(string sectionId);

        string SyncSecureLocalLogsintoSecureAsessCentralserverSync(string dataXml);

        string GetNextQuestionSync(int sectionId, string currentQuestion);

        /// <summary>
        /// Takes the audio as a list of AudioChunk along with a saveAllAttempts flag, and has only
        /// this string-returning form, as does DownloadAudio.
        /// </summary>
        string UploadCandidateAudio(int documentId, string itemId, int examSessionId,
            System.Collections.Generic.List<SecureClientCore.Model.AudioChunk> audioChunks, bool saveAllAttempts);

        string DownloadAudio(int documentId, string itemId, int examSessionId);
    }
}
