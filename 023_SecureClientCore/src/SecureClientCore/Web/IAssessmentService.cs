/*
 * Client contract for the remote assessment service. Most calls take a token and return a string
 * reply; a few return bytes, a style profile object or a dictionary of keys. Members marked
 * Obsolete still compile, with a warning rather than an error, so their use shows up at build time
 * instead of failing the build.
 */
using System.Collections.Generic;
using System.Security;
using SecureClientCore.AssessmentService;

namespace SecureClientCore.Web
{
    public interface IAssessmentService
    {
        string Suffix { get; }

        string destroyToken(string token);
        [System.Obsolete("Server method removed - will throw NotSupportedException")]
        string CreateContentPackageForExamInstanceForAdminConsole(string token, int examInstanceId, string machineDesc);
        string CreateContentPackageForExamInstance(string token, int examInstanceId, string machineDesc, bool isPrecacheMode);
        [System.Obsolete("Server method removed - complex type no longer exists - will throw NotSupportedException")]
        object CreateContentPackageForExamInstances(object requestParams);
        string CreatePackageForDocumentInstance(string token, int examInstanceId);
        /// <summary>
        /// Its byte[] result has the same type as the itemPackage argument of
        /// IExamItemPackager.Unpackage.
        /// </summary>
        byte[] DownloadItemPackage(string token, string itemID, int itemVersion, string keyCodeSuffix);
        byte[] DownloadDocument(string token, string itemID, int examSessionId, int documentId);
        [System.Obsolete("Server method removed - complex type no longer exists - will throw NotSupportedException")]
        string GetPreCachedExamDetails(string keyCode, int examInstanceId, string token, string hash);
        [System.Obsolete("Server method removed - complex type no longer exists - will throw NotSupportedException")]
        object GetPreCachedExamsDetails(object requestParams);
        string ValidateKeycodeForSecureClientAdminConsole(string keyCode, int examInstanceId, string token, string hash);
        /// <summary>
        /// Needs no token, unlike most calls here.
        /// </summary>
        string ValidateKeycode(string keyCode, string hash, bool preCacheMode);
        string PreCheck(string keycode, string clientAppName, int hashingConfigId);
        string ConfirmCandidateDetailsForSecureClient(string token, int examInstanceId, string keyCode, string hash, string clientInformation, bool isPrecacheMode);
        string SynchroniseClientInfo(string token, int examInstanceId, string clientInformation);
        string GetSystemTime(string token);
        string GetExamSummaryFeedbackResultForExamInstance(string token, int examInstanceId, string hash);
        string GetExamScriptForSecureClient(string token, int examInstanceId, string hash);
        string GetExamInstanceStatus(string token, int examInstanceId, string hash);
        string GetExamInstanceStatusFromKeycode(string keycode, string hash);
        [System.Obsolete("Server method removed - will throw NotSupportedException")]
        string getMarkSchemeDocumentForItem(string token, string itemId, int itemVersion);
        string SetExamInstanceStatusForSecureClient(string token, int examInstanceId, int status, string hash);
        string ValidatePin(string token, int examInstanceId, string pinNumber, string hash);
        /// <summary>
        /// The only ref parameter here: the implementation can replace the caller's
        /// myReturnDocIdXml, which fits the ref string form of
        /// IExecutionWithRetriesService.ExecuteMethod.
        /// </summary>
        string SetExamUserNavigationAndItemResponsesForSecureClientAdmin(string token, string candidateToken, int examInstanceId, string userNavigationAndItemXml,
            string hash, string clientInformation, string mydocumentXml, byte[] documentZip, string Filter, ref string myReturnDocIdXml);
        /// <summary>
        /// type is an EResponseType, not a string or int.
        /// </summary>
        string SetExamUserNavigationAndItemResponses(string token, int examInstanceId, string userNavigationAndItemXml, string hash, EResponseType type);
        string GetItemResponse(string token, string itemId, int itemVersion, int examInstanceId, string hash);
        string SubmitExam(string token, int examInstanceId, string hash);
        string SubmitSectionOutcome(string token, int examSessionId, int sectionId, string encryptedSectionOutcome, string hash);
        /// <summary>
        /// Documents travel as an XML description plus a zip byte array, with fileFilter as a plain
        /// string.
        /// </summary>
        string UploadDocumentsForExamSessionForSecureClientResilence(string token, int examInstanceId, string documentXml, byte[] documentZip, string fileFilter);
        string GetResultForExamInstance(string token, int examInstanceId, string hash);
        [System.Obsolete("Server method removed - will throw NotSupportedException")]
        string GetCentreIDForCentreCode(string token, string centreCode);
        [System.Obsolete("Server method removed - will throw NotSupportedException")]
        string GetCentreCodeForCentreID(string token, int id);
        [System.Obsolete("Server method removed - complex type no longer exists - will throw NotSupportedException")]
        object GetExamsForAutoSynchronisationForCentre(string token, int centreCode);
        string Ping();
        /// <summary>
        /// Returns a typed CWebServiceReturnOfStyleProfileDownload instead of a string.
        /// </summary>
        CWebServiceReturnOfStyleProfileDownload DownloadStyleProfile(string token, int styleProfileId);
        [System.Obsolete("Server method removed - will throw NotSupportedException")]
        string GetStyleProfileReportUrl(string token, int examInstanceId, string hash);
        string SyncSecureClientLogsWithSecureAssessCentral(string token, string dataXML);
        string GetFileAttachItemsData(string token, int examInstanceId);
        /// <summary>
        /// Checks several exams in one call from an array of ExamKeyCodeWithHash values.
        /// </summary>
        string CheckExamsState(ExamKeyCodeWithHash[] exams);
        [System.Obsolete("Server method removed - will throw NotSupportedException")]
        string DownloadAudioChunks(string token, int documentId, string itemId, int examSessionId);
        string LogMessage(string token, string message, ELoggingLevel level);
        /// <summary>
        /// SecureString values are IDisposable and match the itemEncryptionKey type of
        /// IExamItemPackager, so whoever holds the dictionary decides when each key is disposed.
        /// </summary>
        Dictionary<string, SecureString> GetExamItemEncryptionKeysForSecureClient(string token, int examInstanceId,
            string hash);
        /// <summary>
        /// Same parameters as ValidateKeycode, kept as a separate call.
        /// </summary>
        string ValidateKeycodeUnified(string keyCode, string hash, bool preCacheMode);
    }
}
