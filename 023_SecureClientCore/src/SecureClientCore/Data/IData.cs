/*
 * Contract for the client's local store: exams addressed by keycode, with their XML, state, PIN
 * and dates; encrypted item content and its links to keycodes; candidate documents and audio
 * chunks per exam session; interaction log entries; configuration values; local users; and the
 * current battery keycode. Results often come back as ADO.NET DataTable or DataSet objects, some
 * through out parameters, and keys or paths come back as SecureString. Enum in this file is
 * aliased to SecureClientCore.Data.Enums.Enum, so Enum.Documents names that type rather than
 * System.Enum.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Security;
using SecureClientCore.Enums;
using SecureClientCore.Local.Models;
using SecureClientCore.Sync.ConfigObjects;
using Enum = SecureClientCore.Data.Enums.Enum;

namespace SecureClientCore.Data
{
    public interface IData
    {
        /// <summary>
        /// Plain object exposed for lock statements; code that must not interleave with other users
        /// of the store should lock this same instance, since a lock only excludes holders of the
        /// same object.
        /// </summary>
        object StructureLock { get; }

        void ChangeToPointAtSuffix(string suffix);

        void ChangeToPointAtSuffixIgnoreUnifiedClientMode(string suffix);

        /// <summary>
        /// State is a bare int; the same codes must be used here, in GetExamState and in
        /// GetExamsOfState, as no enum enforces them.
        /// </summary>
        void SetExamState(string keyCode, int newState);

        int SetExamDeletionDate(string keyCode);

        void UpdateExamXml(string keyCode, string examXml);

        void SetExamContentDownloadFlag(string keyCode, bool value);

        /// <summary>
        /// Student, exam and centre data travel as XML strings; GetStudentXml, GetExamsXml and
        /// GetCentreXml read them back by keycode.
        /// </summary>
        int InsertExam(string keyCode, string studentXml, int cacheMode, string examXml, string centreXml);

        /// <param name="examEndDate">DateTime value, which contains the end date of the exam, for the local time of the test centre</param>
        int InsertStructureXml(string keyCode, string structureXml, string pinNumber, int examState, DateTime examEndDate);

        void UpdatePinIfNotSet(string keycode, string pin);

        /// <param name="advancedEncryption">true if the file was unzipped with the advanced key, false for the standard key</param>
        /// <param name="encryptedItemEncryptionKey">encrypted with advanced key, only set in HTML resilence mode</param>
        int StoreItem(string itemId, int itemVersion, string itemSuffix, byte[] itemContent, bool advancedEncryption, SecureString encryptedItemEncryptionKey);

        int SetCompletionDate(string keycode, DateTime completionDate);

        DateTime GetCompletionDate(string keycode);

        void UpdateUser(string userName, string password);

        bool ValidateUser(string userName, string password);

        int DeleteDocumentsByExamSessionId(string examSessionId);

        /// <summary>
        /// Out parameters must be assigned before a normal return, so callers need not create the
        /// DataSet first; the same holds for every out parameter in this interface.
        /// </summary>
        void GetExamsXml(string keycode, out DataSet myResultSet);

        DataTable GetItems();

        List<string> GetAllExamKeycodes();

        List<string> GetSubmittedExamKeycodes();

        /// <summary>
        /// imsPath is typed object, so any value compiles here; the signature doesn't fix what the
        /// implementation accepts.
        /// </summary>
        byte[] GetItemSpaceBuffer(string path, int node, object imsPath);

        SecureString GetItemSpacePath(string itemspaceid, int nodeid, string xpath);

        int GetContentIdForItemSpace(string path, int node, object imsPath);

        void GetExams(out DataSet myResultSet);

        void GetFailedExamKeyCodes(out DataSet myResultSet);

        void GetStudentXml(string keycode, out string studentString);

        void GetCandidateInfo(string keycode, out string examName, out string qualificationName, out string candidateName);

        void GetCentreXml(string keycode, out string centreString);

        /// <param name="itemSuffix">item bank suffix or 0</param>
        byte[] RetrieveItem(string itemId, int itemVersion, string itemSuffix);

        /// <summary>
        /// Returns the encrypted encryption key for the specified item (ItemBank or "0" suffix version only).
        /// </summary>
        /// <param name="itemId"> ID of the item.</param>
        /// <param name="itemVersion">Version of the item.</param>
        /// <param name="itemSuffix">Item bank suffix or "0".</param>
        /// <returns>The encrypted encryption key for the specified item, or null if the item does not exist or advanced encryption is not enabled.</returns>
        SecureString GetEncryptedItemEncryptionKey(string itemId, int itemVersion, string itemSuffix);

        /// <summary>
        /// Takes the integer content id, of the kind GetItemContentId returns, not the item id
        /// string.
        /// </summary>
        int DeleteItemForExam(int itemContentId);

        int DeleteExam(string keyCode);

        void UpdateProcessMonitorXml(string keyCode, string processMonitorXml);

        int UpdateStructureXml(string keyCode, string structureXml);

        DataTable ValidateKeyCode(string keyCode);

        DataTable GetItemContentIdsForKeycode(string keycode);

        DataTable CheckExamExists(string keyCode);

        bool ValidatePin(string keyCode, string pinNumber);

        int GetExamState(string keyCode);

        string GetExamPin(string keycode);

        int GetExamDeliveryPlatform(string keyCode);

        void GetProcessMonitorXml(string keyCode, out string processMonitorXml);

        void SetPinForExam(string keycode, string pin);

        int GetItemContentId(string itemId, int itemVersion, string suffix);

        bool GetItemContentAdvancedEncryption(string itemId, int itemVersion, string itemSuffix);

        /// <summary>
        /// Links a keycode to item content; GetKeycodesForItemContentId and DeleteKeycodeItemLink
        /// work on the same keycode and content id pair.
        /// </summary>
        void InsertItemIdKeycodeLink(string keycode, int itemContentId);

        DataTable GetKeycodesForItems();

        void CleanContent();

        void GetKeycodesForItemContentId(string keycode, int itemContentId, out DataSet keycodes);

        void DeleteKeycodeItemLink(int itemContentId, string keycode);

        /// <summary>
        /// The default documentType is cast from the aliased Enum type and, as a C# optional value,
        /// is compiled into each caller, so changing it needs callers rebuilt.
        /// </summary>
        string InsertDocument(string itemId, int examSessionId, string userFileName, byte[] document, int documentType = (int)Enum.Documents.DocumentType.Attachment);

        int UpdateDocument(int docId, string itemId, int examSessionId, string userFileName, byte[] document, DateTime uploadeddate);

        string ReplaceUploadedDocument(int docId, string itemId, int examSessionId, string userFileName, byte[] document);

        void GetAllDocumentsForUploadingAndSetSyncingState(int examSessionId, out DataSet data);

        int InsertAudioChunk(int documentId, int attempt, int chunkId, string content, int state);

        void GetDocumentListForItem(string itemId, int examSessionId, out DataSet data);

        void GetDocumentListForItemHtml(string itemId, int examSessionId, out DataSet data);

        void GetNumberofDocuments(string itemId, int examSessionId, out int numberofDocuments);

        string RenameDocuments(string itemId, int examSessionId, int documentId, string newDocName);

        string DeleteDocument(string itemId, int examSessionId, int documentId);

        void GetNumberofUploadedItems(int docId, string itemId, int examSessionId, out int numberofDocuments);

        /// <summary>
        /// Content comes back through the ref array, while the string return carries the outcome.
        /// </summary>
        string GetUploadedDocument(string itemId, int examSessionId, int docId, ref byte[] myFileContent);

        void GetAllDocumentsForUploading(int examSessionId, out DataSet data);

        void GetAllDataChunksForUploadingByExamSessionId(int examSessionId, out DataSet data);

        void GetAllDataChunksForUploadingLastAttempt(int documentId, out DataSet data);

        void Wipe();

        string SetUploadedDocumentState(int examSessionId, int documentId, int centralDocId);

        string SetUploadedAudioChunkState(int id, int state);

        /// <summary>
        /// Writes the local content id to documentContentId, looked up by central doc id, item,
        /// exam instance and upload date.
        /// </summary>
        void GetDocumentContentId(int centralDocId, string itemId, int examInstanceId, DateTime myDocUploadedDate,
            out int documentContentId);

        void GetDocumentCentralId(int docId, int examInstanceId, out int documentContentId);

        void CheckDocumentContentUploadDate(int docId, string itemId, int examInstanceId, DateTime myDocUploadedDate,
            out int documentContentId);

        int StoreDocument(int docId, string itemId, string userFileName, DateTime uploadDate,
            int examInstanceId, byte[] documentContent, int documentType = (int)Enum.Documents.DocumentType.Attachment);

        List<string> GetListOfDatabasesSuffixes();

        DataTable GetAllExamsThatAreNotDownloaded();

        DataTable GetExamsOfState(int examState);

        DataTable GetExamsForDeletion();

        List<string> GetExpiredExams();

        DataTable GetConfigurations();

        /// <summary>
        /// The method is set as a string but read back as DistributionMethod, whose aliases share
        /// values, so a read can't tell CLOUD from Online.
        /// </summary>
        void SetDefaultDistributionMethod();

        int SetDistributionMethod(string value);

        DistributionMethod GetDistributionMethod();

        string GetStandardEncryptionKey();

        string GetAdvancedEncryptionKey();

        string GetPasswordToProtectOfficeDocuments();

        int SetConfigurationEntry(string name, string value);

        /// <summary>
        /// type is a ConfigurationValueDataType, either Enum (0) or String (1).
        /// </summary>
        int InsertConfigurationEntry(string name, string description, string value, ConfigurationValueDataType type);

        int InsertNewLogEntry(int examSessionId, string itemId, int eventType, string dataXML);

        int BulkInsertNewLogEntries(IEnumerable<CandidateInteractionLogsEntry> logEntries);

        DataTable GetAllEntriesDirty();

        /// <summary>
        /// Ids go in one string rather than a list; the implementation fixes its format.
        /// </summary>
        int ClearAllNotDirtyEntries(string idsList);

        int MarkEntriesAsNotDirty(string idsList);

        bool CheckForHumanMarkedExam(string examKeyCode);

        string GetDecryptedStructureXml(string examKeyCode);

        string GetEncryptedStructureXml(string examKeyCode);

        void SetExamExtensionTimeMin(string keyCode, int extensionTimeMin);

        int GetExamExtensionTime(string keyCode);

        void DeleteExamItems(string keycode, string[] excludeItemIds);

        void SetExamDeliveryPlatform(string keycode, int deliveryPlatform);   

        int SetFilesListXml(string keyCode, string fileListXml);

        string GetFilesListXml(string keyCode);

        string GetUserPassword(string user);

        void DeleteUserByLogin(string userLogin);

        void UpdateUserLastLoginDate(string userLogin);

        void RemoveAudioChunksByKeycode(string keycode);

        /// <summary>
        /// Same three operations as IMultipleKeycodeService: one current battery keycode, with no
        /// keycode argument to pick among several.
        /// </summary>
        string GetBatteryTestSessionCurrentKeycode();

        void UpdateOrInsertBatteryTestSessionCurrentKeycode(string currentKeycode);

        void DeleteBatteryTestSessionCurrentKeycode();

        /// <summary>
        /// skip and take page through the sessions, for example skip 100 and take 50 for the third
        /// page of fifty.
        /// </summary>
        List<string> GetExamSessionsToCheckCentralState(int skip, int take);

        void SetCanBeDeleted(string keycode, bool value);

        /// <summary>
        /// Declared directly, not inherited from IDisposable, so an IData reference can't be used
        /// in a using statement and callers must call Dispose themselves.
        /// </summary>
        void Dispose();
    }
}
