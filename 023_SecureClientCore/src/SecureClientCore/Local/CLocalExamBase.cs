/*
 * Runs the client side of an exam session, from setup through content download, local storage,
 * logging and failed-upload storage. One of two setup methods fills the shared state that later
 * calls read: m_keycode, m_token, m_ExamInstanceId, m_StructureXml, m_keycodeRoot and m_ItemsRoot.
 * SetUpTokenAndExamInstanceForThisExam fills it from the local store, and SetUpExamForAdvDownload
 * fills it from the server. DownloadExam then lists the items and documents, fetches the per-item
 * keys and unpacks each item. Each item is re-encrypted and stored locally, and the documents and
 * audio chunks are stored with it; progress is raised through the ReportProgress event. Candidate
 * log entries are written to the local store and can be pushed to central. Dirty documents are
 * zipped for StoreFailedUploadForExamSession. Almost every failure is logged through m_logger and
 * then either rethrown as a CCoreException or turned into an error result string.
 */
using SecureClientCore.AssessmentService;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Security;
using System.Security.AccessControl;
using System.Text;
using System.Threading;
using System.Web.Services.Protocols;
using System.Xml;

using Surpass.Common.Encryption;
using SecureClientCore.CDNResources;
using SecureClientCore.CommandLineArgs;
using SecureClientCore.Data;
using SecureClientCore.Data.FileStorage;
using SecureClientCore.Data.Services.Documents;
using SecureClientCore.Local.Enums;
using SecureClientCore.Local.Models;
using SecureClientCore.Local.Storages;
using SecureClientCore.StyleProfile;
using SecureClientCore.Utility;
using SecureClientCore.Utility.ExecutionWithRetries;
using SecureClientCore.Web;
using ICSharpCode.SharpZipLib.Zip;
using System.Data;
using SecureClientCore.Utility.UploadDocument;
using SecureClientCore.Model.UploadDocument;

namespace SecureClientCore.Local
{
    public partial class CLocalExamBase
    {
        /// <summary>
        /// Signature for the ReportError event: a result string paired with a numeric error code.
        /// </summary>
        public delegate void ReportErrorHandler(string returnData, int errorCode);

        /// <summary>
        /// Signature for the ReportNonFatalError event: the same shape as ReportErrorHandler, kept
        /// as a separate type so subscribers can tell the two apart.
        /// </summary>
        public delegate void ReportNonFatalErrorHandler(string returnData, int errorCode);

        /// <summary>
        /// Signature for ReportProgress, which receives a complete result string, such as the
        /// progress envelope built by ReportDownloadProgress or a non-fatal error return.
        /// </summary>
        public delegate void ReportProgressHandler(string returnData);

        public delegate void ReportAdminPanelRefreshRequired();

        /// <summary>
        /// Signature for SubmitExamOnThreadCompleted; NotifySubmitExamCompleted passes its
        /// isOffline argument through as withError.
        /// </summary>
        public delegate void SubmitExamOnThreadCompletedHandler(bool withError);

        /// <summary>
        /// The escaped literal holds a single backslash, which GenerateRandomPath appends after
        /// every folder segment.
        /// </summary>
        public const string Doubleslash = "\\";

        /// <summary>
        /// Set by SetUpExamForAdvDownload. It is true after a first-time insert when the structure
        /// needs no update, and false when the exam is already stored or only a structure update is
        /// pending. Other outcomes leave it unchanged.
        /// </summary>
        public bool RequiresDownload;

        /// <summary>
        /// Salt given to HashStringUTF8 for every password hash this class sends to the server: the
        /// keycode hash, the instance-plus-keycode hash and the exam instance hash.
        /// </summary>
        protected static readonly string m_salt = "SALT_PLACEHOLDER";

        /// <summary>
        /// Format for server events: {0} receives the numeric event type and {1} the already tagged
        /// payload. SetupServerMessageLogsEvent fills it.
        /// </summary>
        private static readonly string defaultServerLogEventsXMl = "<serverEvent eventType=\"{0}\">{1}</serverEvent>";

        /// <summary>
        /// Format for external tool events, filled by SetUpUserInteractionLogEvent. Unlike the
        /// server form, the payload is inserted without any inner tag.
        /// </summary>
        private static readonly string defaultExternalToolLogEventsXMl = "<externalToolEvent eventType=\"{0}\">{1}</externalToolEvent>";

        /// <summary>
        /// The local data password: the configured one the local store (DataBaseQueries) and CLocalAdmin use.
        /// </summary>
        protected readonly string m_EncryptionPasswordForLocalData = new CConstantsFactory().GetConstants().Sync_Local_Data_EncryptionKey;

        /// <summary>
        /// Keycode of the current exam. It is the key for every local store lookup, and the
        /// resolver uses it to choose the assessment service for each server call.
        /// </summary>
        protected string m_keycode = "";

        protected int m_uploadDirtyResponses = 0;

        /// <summary>
        /// Per-keycode working folder under the local storage path, assigned by
        /// SetUpExamForAdvDownload. DeleteItems and the finally blocks of all three download
        /// methods delete it recursively.
        /// </summary>
        protected string m_keycodeRoot = "";

        /// <summary>
        /// The exam, qualification and candidate names are filled together by GetCandidateInfo in
        /// SetUpTokenAndExamInstanceForThisExam and exposed read-only below.
        /// </summary>
        protected string m_examName = "";

        protected string m_qualificationName = "";

        protected string m_candidateName = "";

        /// <summary>
        /// Token sent with admin-console and log calls. It can differ from
        /// _candidateTokenStorage.Token: SetUpExamForAdvDownload stores the caller's token here but
        /// the server's examToken in the storage.
        /// </summary>
        protected string m_token = "";

        /// <summary>
        /// Holds -1 until a setup method assigns it. The advanced-download setup forces None, and
        /// local setup copies EXAM_CACHE_MODE from the stored row.
        /// </summary>
        protected int m_examCacheMode = -1;

        /// <summary>
        /// Scratch folder for unpacking and repackaging items, nested under m_keycodeRoot. It is
        /// cleaned before the advanced setup runs and after each item is repackaged.
        /// </summary>
        protected string m_ItemsRoot = "";

        protected IAssessmentService m_assessmentServiceWeb;

        /// <summary>
        /// Picks the assessment service for a keycode. Every server call in this class goes through
        /// GetByKeycode rather than m_assessmentServiceWeb.
        /// </summary>
        protected IAssessmentServiceResolver m_assessmentServiceResolver;

        /// <summary>
        /// Decrypted exam structure, loaded by either setup path or by StoreStructureXml.
        /// DownloadAndUnpackageDocuments writes contentId attributes into it, then re-encrypts it
        /// and saves it back to the store.
        /// </summary>
        protected XmlDocument m_StructureXml;

        /// <summary>
        /// Exam instance id. It is read through the ExamInstanceId property, which fetches it from
        /// the server when it is still 0 and no candidate token is held.
        /// </summary>
        protected int m_ExamInstanceId;

        /// <summary>
        /// Defaults to false. While false, both log-insert methods return before storing or syncing
        /// anything.
        /// </summary>
        protected bool m_enableLogging;

        /// <summary>
        /// Plaintext structure kept by StoreStructureXml, taken from either the freshly decrypted
        /// server copy or the decrypted copy in the store.
        /// </summary>
        protected string m_SecureClientStructureXMl;

        /// <summary>
        /// Password-based encryptor used with m_EncryptionPasswordForLocalData for the stored
        /// structure, the embedded local data node and the structure re-encryption after documents
        /// are downloaded.
        /// </summary>
        protected Surpass.Common.Encryption.FenreLia.Encryption m_Encryptor = new Surpass.Common.Encryption.FenreLia.Encryption();

        protected IInvigilateService m_InvigilateServiceWeb;

        /// <summary>
        /// Built in the constructor from ENCRYPT_FLEX_CALLS. It encrypts the structure file written
        /// to disk and is handed to ExamItemPackager.
        /// </summary>
        protected StandardEncryption m_standardEncryption;

        /// <summary>
        /// The application base directory plus LOCAL_FILESTORAGE_PATH plus a Processes folder. It
        /// is fixed at construction because the field is readonly.
        /// </summary>
        protected readonly string m_processesLogPath;

        protected IConstants m_constants;

        protected IData m_data;

        /// <summary>
        /// Turns each freshly generated per-item key into the key value stored alongside the
        /// repackaged item.
        /// </summary>
        protected IAdvancedEncryptionKeyProvider m_advancedEncryptionKeyProvider;

        /// <summary>
        /// When set, a download first fetches the style profile and counts it as one extra progress
        /// step.
        /// </summary>
        protected IStyleProfileController m_styleProfile;

        protected ICDNResourceController _cdnResourceController;

        protected IExamMarkerController m_examMarkerController;

        protected SecureClient.Common.ILogger m_logger;

        protected IStorage m_storage;

        protected readonly ICommandLineArgs m_commandLineArgs;

        protected readonly IDocumentsService _documentsService;

        /// <summary>
        /// Shared holder for the candidate token. An empty token together with a zero instance id
        /// makes the ExamInstanceId getter ask the server.
        /// </summary>
        protected readonly ICandidateTokenStorage _candidateTokenStorage;

        protected readonly IEncryptionConstants m_encryptionConstants;

        /// <summary>
        /// Wraps item, document and audio-chunk downloads so they run through ExecuteIfConnected,
        /// with a connection error code for failures.
        /// </summary>
        private readonly IExecutionWithRetriesService _executionWithRetriesService;

        /// <summary>
        /// Raised after a first-time advanced setup stores an exam and after a download completes,
        /// so the admin panel can reload.
        /// </summary>
        public event ReportAdminPanelRefreshRequired RaiseAdminPanelRefreshCall;

        public event ReportErrorHandler ReportError;

        /// <summary>
        /// ReportDownloadProgress and ReportErrorOnDownloadProgress invoke this event directly, so
        /// a subscriber must be attached before an advanced download or a failed download reports
        /// progress.
        /// </summary>
        public event ReportProgressHandler ReportProgress;

        /// <summary>
        /// NotifySubmitExamCompleted raises this event without a null check, so a handler must be
        /// subscribed before it is called.
        /// </summary>
        public event SubmitExamOnThreadCompletedHandler SubmitExamOnThreadCompleted;

        public event ReportNonFatalErrorHandler ReportNonFatalError;

        public string ExamName => m_examName;

        public string QualificationName => m_qualificationName;

        public string CandidateName => m_candidateName;

        /// <summary>
        /// Reading the id may make a server round trip. If the candidate token is empty and the id
        /// is still 0, SetTokenAndExamInstanceIdFromServer runs first. A failed lookup leaves the
        /// id at 0, so the next read tries the server again.
        /// </summary>
        public int ExamInstanceId
        {
            get
            {
                if (string.IsNullOrEmpty(_candidateTokenStorage.Token) && m_ExamInstanceId == 0)
                {
                    SetTokenAndExamInstanceIdFromServer();
                }

                return m_ExamInstanceId;
            }
            set { m_ExamInstanceId = value; }
        }

        /// <summary>
        /// Zip bytes built by BuildAttachedDocumentsZip. The value is null until a zip is built,
        /// and it goes back to null whenever a build finds nothing to zip or fails.
        /// </summary>
        public byte[] AttachedDocuments { get; set; }

        public string Keycode
        {
            get { return m_keycode; }
            set { m_keycode = value; }
        }

        /// <summary>
        /// Switches several paths at once: which content-package call is made, whether documents
        /// are listed at all (no documents are listed when true), and whether
        /// ReportDownloadProgress emits anything.
        /// </summary>
        public bool IsAdvDownload { get; set; }

        public bool ExamDownloadByPrecached { get; set; }

        /// <summary>
        /// File-list XML from the last zip build. It can also be a success or error return string
        /// when nothing was zipped.
        /// </summary>
        public string AttachedDocumentStructureXml
        {
            get { return m_attachedDocumentStructureXml; }
        }

        /// <summary>
        /// These three style profile values are passed unchanged to DownloadStyleProfile.
        /// </summary>
        public int SecureAssessStyeProfileId { get; set; }

        public int ItemBankStyleProfileId { get; set; }

        public int ItemBankStyeProfileVersion { get; set; }

        private string m_attachedDocumentStructureXml = "";

        /// <summary>
        /// FastZip file filter copied from the last upload collection; it limits which extracted
        /// files go into upload.dat.
        /// </summary>
        protected string m_attachedDocumentsFilter = "";

        /// <summary>
        /// Serialises DeleteExam so file, document and database deletion for one keycode run as a
        /// unit.
        /// </summary>
        private readonly object m_structureLock = new object();

        /// <summary>
        /// Opening and closing tags of the full return envelope; the closing part is in
        /// m_returnStringEnd.
        /// </summary>
        protected string m_returnStringStart = "<return><full><data>";

        protected string m_returnStringEnd = "</data></full></return>";

        /// <summary>
        /// GetLocalDataNode uses this marker and its closing partner to cut the separately
        /// encrypted local data section out of a decrypted structure string.
        /// </summary>
        private readonly string m_LocalDataStartNode = "<LocalDataNode>";

        private readonly string m_LocalDataEndNode = "</LocalDataNode>";

        /// <summary>
        /// Progress envelope. For example, total 14, actual 5 and keycode K give
        /// &lt;return&gt;&lt;downloadProgress total="14"
        /// actual="5"/&gt;&lt;keycode&gt;K&lt;/keycode&gt;&lt;/return&gt;.
        /// </summary>
        private const string m_ProgressStringTemplate = "<return><downloadProgress total=\"{0}\" actual=\"{1}\"/><keycode>{2}</keycode></return>";

        protected readonly IHelperMethods m_helperMethods;

        /// <summary>
        /// Runs only the field initialisers (the local data password and the encryptor). Every
        /// injected dependency stays null, so most methods cannot be used on such an instance.
        /// </summary>
        public CLocalExamBase()
        {
        }

        /// <summary>
        /// Same as the full constructor, but supplies a new Storage for the file operations.
        /// </summary>
        public CLocalExamBase(
            IConstants constants,
            IAssessmentService anAssessmentService,
            IAssessmentServiceResolver anAssessmentServiceResolver,
            IData aDataRef,
            SecureClient.Common.ILogger logger,
            IInvigilateService invigilateService,
            IHelperMethods helperMethods,
            ICommandLineArgs commandLineArgs,
            IDocumentsService documentsService,
            ICandidateTokenStorage candidateTokenStorage,
            IExecutionWithRetriesService executionWithRetriesService,
            IAdvancedEncryptionKeyProvider advancedEncryptionKeyProvider,
            IEncryptionConstants encryptionConstants)
            : this(
                constants,
                anAssessmentService,
                anAssessmentServiceResolver,
                aDataRef,
                logger,
                invigilateService,
                new Storage(),
                helperMethods,
                commandLineArgs,
                documentsService,
                candidateTokenStorage,
                executionWithRetriesService,
                advancedEncryptionKeyProvider,
                encryptionConstants)
        {
        }

        /// <summary>
        /// The logger and helpers are assigned before the local store setup and clean-up because
        /// both of those use them. The later assignments are not needed by either step.
        /// </summary>
        public CLocalExamBase(
            IConstants constants,
            IAssessmentService anAssessmentService,
            IAssessmentServiceResolver anAssessmentServiceResolver,
            IData aDataRef,
            SecureClient.Common.ILogger logger,
            IInvigilateService invigilateService,
            IStorage storage,
            IHelperMethods helperMethods,
            ICommandLineArgs commandLineArgs,
            IDocumentsService documentsService,
            ICandidateTokenStorage candidateTokenStorage,
            IExecutionWithRetriesService executionWithRetriesService,
            IAdvancedEncryptionKeyProvider advancedEncryptionKeyProvider,
            IEncryptionConstants encryptionConstants)
        {
            m_helperMethods = helperMethods;

            m_constants = constants;
            m_assessmentServiceWeb = anAssessmentService;
            m_assessmentServiceResolver = anAssessmentServiceResolver;
            m_data = aDataRef;
            m_advancedEncryptionKeyProvider = advancedEncryptionKeyProvider;
            m_logger = logger;
            m_storage = storage;
            IsAdvDownload = false;
            m_standardEncryption = new StandardEncryption(m_constants.ENCRYPT_FLEX_CALLS);
            m_processesLogPath = AppDomain.CurrentDomain.BaseDirectory + m_constants.LOCAL_FILESTORAGE_PATH + @"\Processes";
            AttachedDocuments = null;
            ExamDownloadByPrecached = false;
            // Initialises the encryption lookup on every construction, before any local file is
            // touched.
            EncryptionLookup.Initialise();

            // In unified client mode the local storage folder is neither created nor wiped.
            if (!m_constants.UNIFIED_CLIENT_MODE)
            {
                SetupLocalFileStore();
            }

            m_InvigilateServiceWeb = invigilateService;

            if (!m_constants.UNIFIED_CLIENT_MODE)
            {
                // Wipes the whole local storage folder at start-up, so item folders and structure
                // files left by an earlier run do not survive.
                CleanExamsDirectoryOnstart();
            }

            m_commandLineArgs = commandLineArgs;
            m_encryptionConstants = encryptionConstants;
            _documentsService = documentsService;
            _candidateTokenStorage = candidateTokenStorage;
            _executionWithRetriesService = executionWithRetriesService;
        }

        /// <summary>
        /// Creates the local storage folder, including any missing parent folders, when it does not
        /// exist.
        /// </summary>
        public void SetupLocalFileStore()
        {
            if (!Directory.Exists(m_helperMethods.GetLocalStoragePath()))
            {
                Directory.CreateDirectory(m_helperMethods.GetLocalStoragePath());
            }
        }

        /// <summary>
        /// Deletes every subfolder recursively and then every top-level file. A single try wraps
        /// both loops, so the first failure stops the remaining deletions. It is logged only as a
        /// warning and construction carries on.
        /// </summary>
        public void CleanExamsDirectoryOnstart()
        {
            DirectoryInfo[] dirs = { };
            int length;
            try
            {
                var dir = new DirectoryInfo(m_helperMethods.GetLocalStoragePath());
                dirs = dir.GetDirectories();
                length = dirs.Length;
                for (int i = 0; i < length; i++)
                {
                    dirs[i].Delete(true);
                }

                var fileInfos = dir.GetFiles();
                length = fileInfos.Length;
                for (int i = 0; i < length; i++)
                {
                    fileInfos[i].Delete();
                }
            }
            catch (Exception ex)
            {
                m_logger.LogWarning(ex.Message,
                    GetType().ToString(),
                    "CleanExamsDirectoryOnstart",
                    Error.CLIENT_UNKNOWN_ERROR);
            }
        }

        /// <summary>
        /// Kills a process by id and waits for it to exit before releasing it. An id with no
        /// running process makes GetProcessById throw, which is logged and swallowed. An already
        /// exited process is waited on and left open.
        /// </summary>
        public virtual void KillProcess(int processId)
        {
            try
            {
                Process process = Process.GetProcessById(processId);

                if (process.HasExited)
                {
                    process.WaitForExit();
                    return;
                }

                process.Kill();
                process.WaitForExit();
                process.Close();
            }
            catch (Exception ex)
            {
                m_logger.LogException(
                    ex,
                    GetType().ToString(),
                    "KillProcess",
                    Error.CLIENT_UNKNOWN_ERROR);
            }
        }

        /// <summary>
        /// Refresh makes HasExited reflect the current state before deciding. An exited process
        /// returns at once, and a running one is killed, awaited and closed. Any error is logged
        /// with the kill-failure code instead of being thrown.
        /// </summary>
        public void KillProcess(Surpass.Common.DesktopManagement.IProcess process)
        {
            try
            {
                process.Refresh();

                if (process.HasExited)
                {
                    return;
                }

                process.Kill();
                process.WaitForExit();
                process.Close();
            }
            catch (Exception ex)
            {
                m_logger.LogException(
                    ex,
                    GetType().ToString(),
                    "KillProcess",
                    Error.CLIENT_ERROR_KILLING_PROCESS);
            }
        }

        /// <summary>
        /// Restores the session for a keycode from the local store and returns true, or returns
        /// false when no row exists. STRUCTURE_XML is decrypted with the local data password.
        /// Unparseable cache mode or instance id values become 0. The keycode and token are
        /// assigned only after the structure parses. An XmlException is logged and gives false,
        /// while other exceptions propagate.
        /// </summary>
        public bool SetUpTokenAndExamInstanceForThisExam(string keycode, string token)
        {
            try
            {
                var results = m_data.ValidateKeyCode(keycode);

                if (results.Rows.Count == 0)
                {
                    return false;
                }

                string dataStructure = results.Rows[0]["STRUCTURE_XML"].ToString();

                int ExamCacheMode;
                int.TryParse(results.Rows[0]["EXAM_CACHE_MODE"].ToString(), out ExamCacheMode);

                m_StructureXml = new XmlDocument();
                // m_StructureXml is replaced before loading, so a structure that fails to parse
                // leaves an empty document while the keycode and token keep their old values.
                m_StructureXml.LoadXml(m_Encryptor.Decrypt(dataStructure, m_EncryptionPasswordForLocalData, false));

                m_keycode = keycode;
                m_token = token;
                // Both token holders get the same value here, unlike the advanced setup.
                _candidateTokenStorage.Token = token;
                m_examCacheMode = ExamCacheMode;

                int.TryParse(results.Rows[0]["EXAM_INSTANCE_ID"].ToString(), out m_ExamInstanceId);

                m_data.GetCandidateInfo(m_keycode, out m_examName, out m_qualificationName, out m_candidateName);

                return true;
            }
            catch (XmlException ex)
            {
                m_logger.LogCriticalError(
                    ex.Message,
                    GetType().ToString(),
                    "SetUpTokenAndExamInstanceForThisExam",
                    Error.UNABLE_TO_LOCATE_LOCAL_STRUCTURE_XML);
            }

            return false;
        }

        /// <summary>
        /// Entry point for content download. An offline client throws at once. A CCoreException
        /// from either branch, including this connection failure, is logged and rethrown as a new
        /// CCoreException carrying its inner exception and error code.
        /// </summary>
        public void DownloadExam(string username, bool isPrecacheMode, bool htmlDelivery)
        {
            try
            {
                if (CConnection.GetInstance().IsConnected)
                {
                    DownloadExamItemsAndCandidateDocuments(username, isPrecacheMode, htmlDelivery);
                }
                else
                {
                    throw new CCoreException(Error.CLIENT_COULD_NOT_CONNECT_TO_SERVER);
                }
            }
            catch (CCoreException ex)
            {
                m_logger.LogException(ex,
                    GetType().ToString(),
                    "DownloadExam",
                    Error.CLIENT_ADVANCED_DOWNLOAD_ERROR);
                throw new CCoreException(ex.InnerException, (EErrorCodes)ex.ErrorCode);
            }
        }

        /// <summary>
        /// Emits a progress envelope only during an advanced download; otherwise the call does
        /// nothing. The envelope is wrapped by BuildSuccessfulResult before ReportProgress is
        /// raised.
        /// </summary>
        public void ReportDownloadProgress(long total, long current)
        {
            StringBuilder stringBuilder = new StringBuilder();

            if (IsAdvDownload)
            {
                stringBuilder.AppendFormat(
                    m_ProgressStringTemplate,
                    total,
                    current,
                    m_keycode);

                ReportProgress(m_helperMethods.BuildSuccessfulResult(stringBuilder.ToString()));
            }
        }

        /// <summary>
        /// Overridable hook that does nothing in this base class.
        /// </summary>
        public virtual void PrepareFileAttachItems(string keycode)
        {
        }

        /// <summary>
        /// Collects the dirty documents for the current instance and stores their file-list XML and
        /// zip bytes on this object. Reading ExamInstanceId may call the server first. Both
        /// properties are overwritten even on failure, so the XML then holds an error return and
        /// the bytes are null.
        /// </summary>
        public void BuildAttachedDocumentsZip()
        {
            string documentsXml = string.Empty;
            byte[] zipToSend = null;
            UploadDocumentsCollection uploadDocumentsCollection = null;

            documentsXml = GetAllDirtyDocumentsZippedBase64(
                ExamInstanceId,
                out uploadDocumentsCollection,
                out zipToSend);

            m_attachedDocumentStructureXml = documentsXml;
            AttachedDocuments = zipToSend;

            // The filter is updated only when a collection was read, so a database failure keeps
            // the previous filter.
            if (uploadDocumentsCollection != null)
            {
                m_attachedDocumentsFilter = uploadDocumentsCollection.Filter;
            }
        }

        /// <summary>
        /// Sends the stored encrypted structure plus any attachments to the invigilation service
        /// and returns its response. With no stored structure it returns an empty string without
        /// contacting the server. When offline it logs and throws.
        /// </summary>
        public string StoreFailedUploadForExamSession()
        {
            var reconmp = m_data.GetEncryptedStructureXml(m_keycode);

            string storageXml = string.Empty;

            if (!string.IsNullOrEmpty(reconmp))
            {
                if (CConnection.GetInstance().IsConnected)
                {
                    string response;

                    // Attachments built earlier are reused when their XML is not an error return
                    // and the bytes exist. Otherwise they are rebuilt before sending.
                    if (!AttachedDocumentStructureXml.StartsWith(Error.ERROR_MARKER_STRING) &&
                        AttachedDocuments != null)
                    {
                        response = m_InvigilateServiceWeb.StoreFailedUploadForExamSession(
                            m_token, m_ExamInstanceId, reconmp, AttachedDocumentStructureXml, AttachedDocuments);
                    }
                    else
                    {
                        BuildAttachedDocumentsZip();
                        if (!AttachedDocumentStructureXml.StartsWith(Error.ERROR_MARKER_STRING))
                        {
                            if (AttachedDocuments != null)
                            {
                                response = m_InvigilateServiceWeb.StoreFailedUploadForExamSession(
                                    m_token, m_ExamInstanceId, reconmp, AttachedDocumentStructureXml, AttachedDocuments);
                            }
                            else
                            {
                                // A rebuild that found no dirty documents yields a success result
                                // with null bytes, so empty XML and no zip are sent.
                                response = m_InvigilateServiceWeb.StoreFailedUploadForExamSession(
                                    m_token, m_ExamInstanceId, reconmp, "", null);
                            }
                        }
                        else
                        {
                            // When the rebuild failed, the structure is still sent, just without
                            // attachments.
                            response = m_InvigilateServiceWeb.StoreFailedUploadForExamSession(
                                m_token, m_ExamInstanceId, reconmp, string.Empty, null);
                        }
                    }
                    return response;
                }
                else
                {
                    m_logger.LogCriticalError(
                        Error.CLIENT_COULD_NOT_CONNECT_TO_SERVER,
                        GetType().ToString(),
                        "StoreFailedUploadForExamSession",
                        Error.CLIENT_COULD_NOT_CONNECT_TO_SERVER);

                    throw new CCoreException(Error.CLIENT_COULD_NOT_CONNECT_TO_SERVER);
                }
            }
            else
            {
                return storageXml;
            }
        }

        /// <summary>
        /// Removes the keycode's structure file and its working folder. IOException is logged and
        /// swallowed. Any other error is logged and rethrown as DTEE.
        /// </summary>
        public void DeleteItems()
        {
            try
            {
                if (File.Exists(m_helperMethods.GetLocalStoragePath() + m_keycode + ".xml"))
                {
                    File.Delete(m_helperMethods.GetLocalStoragePath() + m_keycode + ".xml");
                }

                if (Directory.Exists(m_keycodeRoot))
                {
                    Directory.Delete(m_keycodeRoot, true);
                }
            }
            catch (IOException ex)
            {
                string exceptionMessage = ex.Message;

                if (ex.InnerException != null)
                {
                    exceptionMessage += ex.InnerException.Message;
                }

                m_logger.LogCriticalError(
                    exceptionMessage,
                    GetType().ToString(),
                    "DeleteItems",
                    Error.CLIENT_UNKNOWN_ERROR);
            }
            catch (Exception ex)
            {
                string exceptionMessage = ex.Message;

                if (ex.InnerException != null)
                {
                    exceptionMessage += ex.InnerException.Message;
                }

                m_logger.LogCriticalError(
                    exceptionMessage,
                    GetType().ToString(),
                    "DeleteItems",
                    Error.CLIENT_COULD_NOT_DETELE_ITEM);

                throw new CCoreException(EErrorCodes.DTEE);
            }
        }

        /// <summary>
        /// Prepares an exam for advanced download from the admin console. It validates the keycode
        /// with the server, stores the exam and its structure locally when it is new, and sets
        /// IsAdvDownload and RequiresDownload to match what is already stored. Only XmlException is
        /// converted here, to DSAI; any CCoreException thrown inside reaches the caller unchanged.
        /// </summary>
        public string SetUpExamForAdvDownload(string keycode, string token, string examInstanceId, string clientInformation)
        {
            m_examCacheMode = (int)EExamCacheModes.None;

            try
            {
                m_token = token;
                m_keycode = keycode;
                m_keycodeRoot = m_helperMethods.GetLocalStoragePath() + m_keycode;
                m_ItemsRoot = m_keycodeRoot + @"\" + m_constants.LOCAL_FILESTORAGE_PATH_FOR_ITEMS;

                // Clears leftovers in the items folder before this session uses it.
                m_storage.CleanItemDirectory(m_ItemsRoot);

                m_ExamInstanceId = -1;
                int.TryParse(examInstanceId, out m_ExamInstanceId);

                if (m_ExamInstanceId == -1)
                {
                    throw new CCoreException(Error.CLIENT_COULD_NOT_DETERMINE_EXAM_INSTANCE_ID_FOR_ADVANCED_DOWNLOAD);
                }

                if (!CConnection.GetInstance().IsConnected)
                {
                    throw new CCoreException(Error.CLIENT_COULD_NOT_CONNECT_TO_SERVER);
                }

                var response = string.Empty;
                // The hash covers the raw instance id string followed by the keycode, both salted
                // with m_salt.
                string passwordHashForExamInstance = m_helperMethods.HashStringUTF8(examInstanceId + m_keycode, m_salt);

                response = m_assessmentServiceResolver.GetByKeycode(m_keycode).ValidateKeycodeForSecureClientAdminConsole(m_keycode, m_ExamInstanceId, m_token, passwordHashForExamInstance);

                if (response.StartsWith(Error.ERROR_MARKER_STRING))
                {
                    // The message is the text between the first quote-and-angle-bracket sequence
                    // and the closing full tag; for example, ...">Keycode expired</full>... gives
                    // Keycode expired. The response must contain both sequences in that order.
                    throw new CCoreException(response.Substring(response.IndexOf("\">") + 2, response.IndexOf("</full>") - response.IndexOf("\">") - 2), (EErrorCodes)Error.CLIENT_ERROR_WHEN_ATTEMPTING_ADVANCED_DOWNLOAD);
                }

                // A null clientInformation skips the client info sync; an error reply from the
                // sync aborts the setup.
                if (clientInformation != null)
                {
                    if (m_assessmentServiceResolver.GetByKeycode(m_keycode).SynchroniseClientInfo(m_token, m_ExamInstanceId, clientInformation).StartsWith(Error.ERROR_MARKER_STRING))
                    {
                        throw new CCoreException(Error.CLIENT_ERROR_WHEN_ATTEMPTING_ADVANCED_DOWNLOAD);
                    }
                }

                var Xresponse = new XmlDocument();
                Xresponse.LoadXml(response);

                var examToken = Xresponse.SelectSingleNode("//examToken");
                if (examToken == null)
                {
                    m_logger.LogCriticalError(
                        Error.CLIENT_COULD_NOT_FIND_END_USER_TOKEN,
                        GetType().ToString(),
                        "SetUpExamForAdvDownload",
                        Error.CLIENT_ERROR_WHEN_ATTEMPTING_ADVANCED_DOWNLOAD);

                    throw new CCoreException(Error.CLIENT_ERROR_WHEN_ATTEMPTING_ADVANCED_DOWNLOAD);
                }

                // The candidate token is replaced with the server's examToken as soon as it is
                // found, before the remaining nodes are checked.
                _candidateTokenStorage.Token = examToken.InnerText;

                var xNodeExam = "";
                var examcQANode = Xresponse.SelectSingleNode("//qaAnswerMasterList");
                if (examcQANode == null)
                {
                    m_logger.LogCriticalError(
                        Error.CLIENT_COULD_NOT_FIND_QAV_HTML_ANSWER_MASTER_LIST_XML,
                        GetType().ToString(),
                        "SetUpExamForAdvDownload",
                        Error.CLIENT_ERROR_WHEN_ATTEMPTING_ADVANCED_DOWNLOAD);

                    throw new CCoreException(Error.CLIENT_ERROR_WHEN_ATTEMPTING_ADVANCED_DOWNLOAD);
                }
                // The answer master list, auditable events and structure nodes are each stored as
                // OuterXml. A missing node is logged and aborts the setup.
                xNodeExam = examcQANode.OuterXml;

                var xNodeAudit = "";
                var auditableEventsNode = Xresponse.SelectSingleNode("//auditableEvents");
                if (auditableEventsNode == null)
                {
                    m_logger.LogCriticalError(
                        Error.CLIENT_COULD_NOT_FIND_AUDITABLE_EVENTS_XML,
                        GetType().ToString(),
                        "SetUpExamForAdvDownload",
                        Error.CLIENT_ERROR_WHEN_ATTEMPTING_ADVANCED_DOWNLOAD);

                    throw new CCoreException(Error.CLIENT_ERROR_WHEN_ATTEMPTING_ADVANCED_DOWNLOAD);
                }
                xNodeAudit = auditableEventsNode.OuterXml;

                var xNodeStructure = "";
                var structureNode = Xresponse.SelectSingleNode("//structure");
                if (structureNode == null)
                {
                    m_logger.LogCriticalError(
                        Error.CLIENT_COULD_NOT_FIND_STRUCTURE_XML,
                        GetType().ToString(),
                        "SetUpExamForAdvDownload",
                        Error.CLIENT_INTERNAL_ERROR);

                    throw new CCoreException(Error.CLIENT_COULD_NOT_DOWNLOAD_STRUCTURE, (EErrorCodes)Error.CLIENT_INTERNAL_ERROR);
                }

                xNodeStructure = structureNode.OuterXml;

                bool examAlreadyStored = false;
                int examstate = -1;
                bool patch = false;
                bool structureRequirUpdate = false;

                // examstate stays -1 when no row exists for the keycode. The two flags stay false
                // unless the row parses them as true.
                var result = m_data.CheckExamExists(m_keycode);

                if (result.Rows.Count > 0)
                {
                    int.TryParse(result.Rows[0]["EXAM_INSTANCE_ID"].ToString(), out examstate);
                    bool.TryParse(result.Rows[0]["HTML_PATCH_REQUIRED"].ToString(), out patch);
                    bool.TryParse(result.Rows[0]["STRUCTURE_REQUIRES_UPDATE"].ToString(), out structureRequirUpdate);
                }

                // The exam counts as already stored only when a row exists and both the patch and
                // structure-update flags are set. In that case nothing is downloaded and a zero
                // progress report is sent.
                if (examstate != -1 && patch && structureRequirUpdate)
                {
                    examAlreadyStored = true;
                }

                if (!examAlreadyStored)
                {
                    // The first-time path: with no row, the exam is inserted, the script is
                    // fetched and stored, and the admin panel is refreshed. With no row,
                    // structureRequirUpdate is still false, so both download flags end up true.
                    if (!patch && examstate == -1)
                    {
                        m_data.InsertExam(m_keycode, xNodeExam, m_examCacheMode, xNodeAudit, xNodeStructure);

                        // The connection is checked only after the insert, so the exam row already
                        // exists when this throws.
                        if (!CConnection.GetInstance().IsConnected)
                        {
                            throw new CCoreException(Error.CLIENT_COULD_NOT_CONNECT_TO_SERVER);
                        }

                        // The script request uses a hash of the instance id alone, unlike the
                        // validation hash, which also includes the keycode.
                        string examInstancePasswordHash = m_helperMethods.HashStringUTF8(examInstanceId, m_salt);
                        string examScript = m_assessmentServiceResolver.GetByKeycode(m_keycode).GetExamScriptForSecureClient(token, m_ExamInstanceId, examInstancePasswordHash);

                        // An error reply is not stored, but the method still refreshes the panel
                        // and sets the download flags.
                        if (!examScript.StartsWith(Error.ERROR_MARKER_STRING))
                        {
                            StoreStructureXml(examScript);
                        }

                        OnRaiseAdminPanelRefreshCall();

                        if (!structureRequirUpdate)
                        {
                            IsAdvDownload = true;
                            RequiresDownload = true;
                        }
                    }

                    // A row that needs only a structure update is flagged as an advanced download
                    // with nothing to fetch. A row with neither flag set leaves both properties as
                    // they were.
                    if (structureRequirUpdate && examstate != -1)
                    {
                        IsAdvDownload = true;
                        RequiresDownload = false;
                        ReportDownloadProgress(0, 0);
                    }
                }
                else
                {
                    IsAdvDownload = true;
                    RequiresDownload = false;
                    ReportDownloadProgress(0, 0);
                }
            }
            catch (XmlException ex)
            {
                m_logger.LogCriticalError(
                    ex.Message,
                    GetType().ToString(),
                    "SetUpExamForAdvDownload",
                    Error.CLIENT_SET_UP_XML_EXCEPTION);
                throw new CCoreException(ex.InnerException, EErrorCodes.DSAI);
            }
            return m_helperMethods.BuildSuccessfulResult(Error.NONE_XML);
        }

        /// <summary>
        /// Wraps raw response arguments with the current ExamInstanceId, which may trigger a server
        /// lookup, and passes them to the gated log writer.
        /// </summary>
        public virtual void SetCandidateInteractionResponseInLogs(string responseArgs, EFlashCommunicationTypes communicationType, bool isUserNavigation = false)
        {
            SetCandidateInteractionResponseInLogs(new CandidateInteractionLogs(ExamInstanceId, responseArgs, communicationType));
        }

        /// <summary>
        /// Builds an item-level log entry for the current instance and sends it through the same
        /// gated writer.
        /// </summary>
        public void SetCandidateInteractionResponseInLogs(string itemId, EExamLogEventTypeArgs eventType, string dataXml, EFlashCommunicationTypes communicationType)
        {
            SetCandidateInteractionResponseInLogs(new CandidateInteractionLogs(ExamInstanceId, itemId, dataXml, eventType, communicationType));
        }

        /// <summary>
        /// Inserts many entries at once; see BulkInsertExamSessionLogsEvents for the gating.
        /// </summary>
        public void BulkSetCandidateInteractionResponseInLogs(List<CandidateInteractionLogsEntry> logEntries)
        {
            BulkInsertExamSessionLogsEvents(logEntries);
        }

        /// <summary>
        /// Pushes every dirty local log entry to central, then marks the sent ids not dirty and
        /// clears them. With no dirty entries it returns at once. Offline, it only writes a debug
        /// event, so the entries stay dirty for a later call. Every exception is logged and
        /// swallowed.
        /// </summary>
        public void SyncSecureClientLogsToCentral()
        {
            string xmlLogEntries = String.Empty;
            string submitResponse = null;
            XmlDocument response = null;

            try
            {
                DataTable results = m_data.GetAllEntriesDirty();

                if (results.Rows.Count == 0)
                {
                    return;
                }

                if (CConnection.GetInstance().IsConnected)
                {
                    var logEvents = new StringBuilder();

                    // Returns the serialised entries and, through logEvents, fills the id list
                    // later used to mark exactly those rows.
                    xmlLogEntries = ReadLogsFromLocalFileStorage(results, logEvents);

                    // Entries from every session returned by GetAllEntriesDirty are sent through
                    // the service chosen for this instance's keycode, using m_token.
                    submitResponse = m_assessmentServiceResolver.GetByKeycode(Keycode).SyncSecureClientLogsWithSecureAssessCentral(m_token, xmlLogEntries);

                    response = new XmlDocument();

                    // A null reply leaves the document empty, so no error node is found and the
                    // entries are still marked and cleared.
                    if (submitResponse != null)
                    {
                        response.LoadXml(submitResponse);
                    }

                    // An error node is only logged. The marking and clearing below still run.
                    if (response.SelectSingleNode("//error") != null)
                    {
                        m_logger.LogCriticalError(
                            response.OuterXml,
                            GetType().ToString(),
                            "SyncSecureClientLogsToCentral",
                            Error.CLIENT_SYNC_LOGS_FAILED);
                    }

                    string syncedLogEvents = logEvents.ToString();

                    m_data.MarkEntriesAsNotDirty(syncedLogEvents);
                    m_data.ClearAllNotDirtyEntries(syncedLogEvents);
                }
                else
                {
                    m_logger.LogDebugEvent(Error.CLIENT_COULD_NOT_CONNECT_TO_SERVER, GetType().ToString(),
                        "SyncSecureClientLogsToCentral", Error.UNICODE_DEBUG_LOG);
                }
            }
            catch (Exception ex)
            {
                m_logger.LogCriticalError(
                        ex.Message,
                        GetType().ToString(),
                        "SyncSecureClientLogsToCentral",
                        Error.CLIENT_SYNC_LOGS_FAILED);
            }
        }

        /// <summary>
        /// Records a server message as a System log event. The message is wrapped in a guiVersion
        /// tag and placed in the server event template, with the event type converted to its
        /// numeric value. For example, message M gives &lt;serverEvent
        /// eventType="n"&gt;&lt;guiVersion&gt;M&lt;/guiVersion&gt;&lt;/serverEvent&gt;, where n is
        /// the type's integer.
        /// </summary>
        public void SetupServerMessageLogsEvent(string reposne, EExamLogEventTypeArgs type)
        {
            string eventTypeXml;
            var taggedResponse = $"<guiVersion>{reposne}</guiVersion>";

            eventTypeXml = string.Format(defaultServerLogEventsXMl,
                (int)Enum.Parse(typeof(EExamLogEventTypeArgs), type.ToString()),
                taggedResponse);

            SetCandidateInteractionResponseInLogs(eventTypeXml, EFlashCommunicationTypes.System);
        }

        /// <summary>
        /// Records an external tool event as a CandidateInteraction log entry, with the response
        /// inserted untagged into the template.
        /// </summary>
        public void SetUpUserInteractionLogEvent(string response, EExamLogEventTypeArgs type)
        {
            var eventTypeXml = string.Format(defaultExternalToolLogEventsXMl,
                (int)Enum.Parse(typeof(EExamLogEventTypeArgs), type.ToString()),
                response);

            SetCandidateInteractionResponseInLogs(eventTypeXml, EFlashCommunicationTypes.CandidateInteraction);
        }

        /// <summary>
        /// Deletes item files, stored documents, the exam row and its item links for the current
        /// keycode, all under m_structureLock. An empty array is passed as the item list to
        /// DeleteExamItems. DeleteItems already swallows IOException, and every exception that
        /// reaches this method is logged and rethrown as DTEE.
        /// </summary>
        public void DeleteExam()
        {
            try
            {
                lock (m_structureLock)
                {
                    DeleteItems();

                    m_helperMethods.ClearDocumentsForExam(m_keycode);

                    m_data.DeleteExam(m_keycode);

                    m_data.DeleteExamItems(m_keycode, new string[] { });
                }
            }
            catch (IOException ex)
            {
                string exceptionMessage = ex.Message;

                if (ex.InnerException != null)
                {
                    exceptionMessage += ex.InnerException.Message;
                }

                m_logger.LogCriticalError(exceptionMessage,
                    GetType().ToString(),
                    "DeleteExam",
                    Error.CLIENT_COULD_NOT_DETELE_ITEM);

                throw new CCoreException(EErrorCodes.DTEE);
            }
            catch (Exception ex)
            {
                string exceptionMessage = ex.Message;

                if (ex.InnerException != null)
                {
                    exceptionMessage += ex.InnerException.Message;
                }

                m_logger.LogCriticalError(exceptionMessage,
                GetType().ToString(),
                "DeleteExam",
                Error.CLIENT_COULD_NOT_DETELE_ITEM);

                throw new CCoreException(EErrorCodes.DTEE);
            }
        }

        /// <summary>
        /// Asks the server to validate the keycode and, on success, stores the returned token in
        /// both holders and sets the instance id through the property setter. A reply that starts
        /// with the error marker, the numeric KAS code and a quote marks the exam as submitted
        /// locally. Any other error is logged, and the id and token are left unchanged.
        /// </summary>
        protected void SetTokenAndExamInstanceIdFromServer()
        {
            string keycodePasswordHash = m_helperMethods.HashStringUTF8(Keycode, m_salt);
            string response = m_assessmentServiceResolver.GetByKeycode(Keycode).ValidateKeycode(Keycode, keycodePasswordHash, false);

            if (!response.StartsWith(Error.ERROR_MARKER_STRING))
            {
                var responseXml = new XmlDocument();
                responseXml.LoadXml(response);

                m_token = responseXml.SelectSingleNode("//examToken").InnerText;
                _candidateTokenStorage.Token = m_token;
                ExamInstanceId = int.Parse(responseXml.SelectSingleNode("//examInstanceId").InnerText);
            }
            else if (response.StartsWith(string.Concat(Error.ERROR_MARKER_STRING, EErrorCodes.KAS.GetHashCode().ToString(), "\"")))
            {
                m_data.SetExamState(Keycode, (int)EExamStates.Exam_Submitted);
            }
            else
            {
                m_logger.LogDebugEvent(
                    "Keycode validation failed: " + response,
                    GetType().ToString(),
                    "SetTokenAndExamInstanceIdFromServer",
                    Error.UNICODE_DEBUG_LOG);

                m_logger.LogCriticalError(
                    "Could not obtain the token and exam instance id from the server",
                    GetType().ToString(),
                    "SetTokenAndExamInstanceIdFromServer",
                    Error.CLIENT_UNKNOWN_ERROR);
            }

            // An empty token is only logged at debug level; the caller gets no exception.
            if (_candidateTokenStorage.Token == "")
            {
                m_logger.LogDebugEvent(
                    "No candidate token is available",
                    GetType().ToString(),
                    "SetTokenAndExamInstanceIdFromServer",
                    Error.UNICODE_DEBUG_LOG);
            }
        }

        /// <summary>
        /// Writes the structure file for the current keycode and returns its path. A new or forced
        /// structure is decrypted, validated and stored in the database before being written.
        /// Otherwise the decrypted copy already in the store is reused. The file is always deleted
        /// first, so a failure leaves no structure file behind.
        /// </summary>
        protected string StoreStructureXml(string structureXml, bool forceUpdate = false)
        {
            try
            {
                string structureFilePath = m_helperMethods.GetLocalStoragePath() + m_keycode + ".xml";

                if (File.Exists(structureFilePath))
                {
                    File.Delete(structureFilePath);
                }

                bool examUpToDate = false;
                int examstate = -1;
                bool patch = false;
                bool structureRequirUpdate = false;

                var result = m_data.CheckExamExists(m_keycode);

                if (result.Rows.Count > 0)
                {
                    int.TryParse(result.Rows[0]["EXAM_INSTANCE_ID"].ToString(), out examstate);
                    bool.TryParse(result.Rows[0]["HTML_PATCH_REQUIRED"].ToString(), out patch);
                    bool.TryParse(result.Rows[0]["STRUCTURE_REQUIRES_UPDATE"].ToString(), out structureRequirUpdate);
                }

                // The same already-stored test as the advanced setup. When it holds and
                // forceUpdate is false, the database copy is trusted and m_StructureXml is left
                // unchanged.
                if (examstate != -1 && patch && structureRequirUpdate)
                {
                    examUpToDate = true;
                }

                string encryptedForFile;

                if (!examUpToDate || forceUpdate)
                {
                    var structureDocument = new XmlDocument();
                    structureDocument.LoadXml(structureXml);
                    // The incoming XML wraps the encrypted structure as its text. That ciphertext,
                    // not the decrypted form, is what InsertStructureXml stores.
                    string encryptedStructure = structureDocument.InnerText;

                    string decryptedStructure = "";
                    decryptedStructure = m_Encryptor.Decrypt(encryptedStructure, m_EncryptionPasswordForLocalData, true);

                    m_StructureXml = new XmlDocument();
                    m_StructureXml.LoadXml(decryptedStructure);
                    m_SecureClientStructureXMl = decryptedStructure;

                    // The embedded local data section is encrypted separately and must hold
                    // examInstanceId, salt and availableFrom; a missing or invalid value throws
                    // LDEI or LDSD. Those errors reach the generic catch below, so callers see
                    // SSXF.
                    XmlDocument localData = GetLocalDataNode(decryptedStructure);

                    var versionNode = localData.SelectSingleNode("//examInstanceId");
                    if (versionNode == null)
                    {
                        m_logger.LogCriticalError(
                            "Could not find the exam instance id in the local data: " + localData.OuterXml,
                            GetType().ToString(),
                            "StoreStructureXml",
                            Error.CLIENT_INTERNAL_ERROR);
                        throw new CCoreException(EErrorCodes.LDEI);
                    }

                    int localExamInstanceId = -1;
                    int.TryParse(versionNode.InnerText, out localExamInstanceId);

                    if (localExamInstanceId == -1)
                    {
                        m_logger.LogCriticalError(
                            "Invalid exam instance id in the local data: " + localData.OuterXml,
                            GetType().ToString(),
                            "StoreStructureXml",
                            Error.CLIENT_INTERNAL_ERROR);
                        throw new CCoreException(EErrorCodes.LDEI);
                    }

                    var saltNode = localData.SelectSingleNode("//salt");
                    if (saltNode == null)
                    {
                        m_logger.LogCriticalError(
                            "Could not find the salt in the local data: " + localData.OuterXml,
                            GetType().ToString(),
                            "StoreStructureXml",
                            Error.CLIENT_INTERNAL_ERROR);
                        throw new CCoreException(EErrorCodes.LDSD);
                    }

                    string structureSalt = saltNode.InnerText;

                    var dateNode = localData.SelectSingleNode("//availableFrom");
                    var daysNode = localData.SelectSingleNode("//availabilityDays");
                    int availabilityDays = 0;

                    if (dateNode == null)
                    {
                        m_logger.LogCriticalError(
                            "Could not find the availability date in the local data: " + localData.OuterXml,
                            GetType().ToString(),
                            "StoreStructureXml",
                            Error.CLIENT_INTERNAL_ERROR);
                        throw new CCoreException(EErrorCodes.LDSD);
                    }

                    if (daysNode != null)
                    {
                        int.TryParse(daysNode.InnerText, out availabilityDays);
                    }

                    // The availability end is availableFrom, parsed with the current culture, plus
                    // availabilityDays. A missing or unparseable days value counts as 0, so the
                    // end equals availableFrom; a value of 3 moves it three days later.
                    DateTime availableUntil = DateTime.Parse(dateNode.InnerText);
                    availableUntil = availableUntil.AddDays(availabilityDays);

                    m_data.InsertStructureXml(m_keycode, encryptedStructure, structureSalt, localExamInstanceId, availableUntil);

                    // The file holds the plaintext structure under standard encryption, not the
                    // database ciphertext.
                    encryptedForFile = m_standardEncryption.Encrypt(decryptedStructure);
                }
                else
                {
                    string storedStructure = m_data.GetDecryptedStructureXml(m_keycode);

                    m_SecureClientStructureXMl = storedStructure;

                    encryptedForFile = m_standardEncryption.Encrypt(storedStructure);
                }

                // The writer opens in append mode, but the file was deleted above, so the file
                // ends up holding only this content.
                using (var writer = new StreamWriter(structureFilePath, true))
                {
                    writer.Write(encryptedForFile);
                }

                return m_helperMethods.GetLocalStoragePath() + m_keycode + ".xml";
            }
            catch (XmlException ex)
            {
                m_logger.LogCriticalError(
                    ex.Message,
                    GetType().ToString(),
                    "StoreStructureXml",
                    Error.CLIENT_SET_UP_XML_EXCEPTION);
                // XML parse failures become SSXF with the inner exception; every other failure is
                // logged and becomes SSXF without it.
                throw new CCoreException(ex.InnerException, EErrorCodes.SSXF);
            }
            catch (Exception ex)
            {
                m_logger.LogCriticalError(
                    ex.Message,
                    GetType().ToString(),
                    "StoreStructureXml",
                    Error.CLIENT_INTERNAL_ERROR);
                throw new CCoreException(EErrorCodes.SSXF);
            }
        }

        /// <summary>
        /// Deletes the exam before reporting, so a failed download leaves no partial content. If
        /// DeleteExam throws DTEE, no progress is reported.
        /// </summary>
        protected void ReportErrorOnDownloadProgress(string message, int errorCode)
        {
            DeleteExam();
            ReportProgress(m_helperMethods.BuildNonFatalFullReturn(message, errorCode));
        }

        /// <summary>
        /// Null-safe raise of ReportProgress, usable when no subscriber may be attached.
        /// </summary>
        protected void OnReportProgress(string value)
        {
            ReportProgress?.Invoke(value);
        }

        protected void OnRaiseAdminPanelRefreshCall()
        {
            RaiseAdminPanelRefreshCall?.Invoke();
        }

        /// <summary>
        /// Cuts the first local data section out of the structure string, decrypts its contents and
        /// parses them wrapped in the same markers. For example,
        /// &lt;a&gt;&lt;LocalDataNode&gt;C&lt;/LocalDataNode&gt;&lt;/a&gt; yields C, which is
        /// decrypted and reparsed as &lt;LocalDataNode&gt;…&lt;/LocalDataNode&gt;. The string must
        /// contain both markers, with the opening one first.
        /// </summary>
        protected XmlDocument GetLocalDataNode(string structureXmlString)
        {
            var localDataNode = new XmlDocument();

            int startIndex = structureXmlString.IndexOf(m_LocalDataStartNode);
            int endIndex = structureXmlString.IndexOf(m_LocalDataEndNode);

            string encryptedLocalData = structureXmlString
                .Substring(startIndex, endIndex - startIndex + m_LocalDataEndNode.Length)
                .Replace(m_LocalDataStartNode, "")
                .Replace(m_LocalDataEndNode, "");

            localDataNode.LoadXml(
                m_LocalDataStartNode +
                m_Encryptor.Decrypt(encryptedLocalData, m_EncryptionPasswordForLocalData, false) +
                m_LocalDataEndNode);

            return localDataNode;
        }

        /// <summary>
        /// Clears only the read-only bit of an existing file and keeps its other attributes. A
        /// missing file is a no-op, and errors are logged and swallowed.
        /// </summary>
        protected void RegainSecureFileAccess(string key)
        {
            try
            {
                var fileInfo = new System.IO.FileInfo(key);

                if (fileInfo.Exists && fileInfo.IsReadOnly)
                {
                    File.SetAttributes(key, File.GetAttributes(key) & ~FileAttributes.ReadOnly);
                }
            }
            catch (Exception ex)
            {
                m_logger.LogException(
                    ex,
                    GetType().ToString(),
                    "RegainSecureFileAccess",
                    Error.CLIENT_UNKNOWN_ERROR);
            }
        }

        /// <summary>
        /// Builds a relative path of 1 to 9 folder segments, each ending in a backslash; for
        /// example, two segments give something like xxxxxxxx\yyyy\. Each segment is one of the
        /// first four hyphen-separated parts of a new GUID. The one-millisecond sleep moves the
        /// millisecond-based Random seed on between back-to-back calls.
        /// </summary>
        protected string GenerateRandomPath()
        {
            Thread.Sleep(1);

            DateTime now = DateTime.Now;
            var random = new Random(now.Millisecond);
            var randomPath = new StringBuilder();
            int segmentCount = random.Next(1, 10);

            for (int segment = 1; segment <= segmentCount; segment++)
            {
                string[] guidParts = Guid.NewGuid().ToString().Split('-');
                int partIndex = random.Next(0, guidParts.Length - 1);
                randomPath.Append(guidParts[partIndex] + Doubleslash);
            }

            return randomPath.ToString();
        }

        /// <summary>
        /// Runs the whole content download for the current instance. It lists the items and
        /// documents, fetches the item keys, optionally downloads the style profile, then stores
        /// the items and documents and flags the exam as downloaded. The keycode working folder is
        /// deleted in finally whatever the outcome, and every failure is logged and rethrown as a
        /// CCoreException.
        /// </summary>
        protected void DownloadExamItemsAndCandidateDocuments(
            string username,
            bool isPrecacheMode = false,
            bool htmlDelivery = false)
        {
            XmlNodeList items = null;
            XmlNodeList docs = null;

            int currentProgress = 0;
            int maxProgress;
            int itemsCount;
            int documentsCount;

            try
            {
                itemsCount = GetItemsAvailableForDownload(out items, isPrecacheMode);

                documentsCount = GetDocumentsAvailableForDownload(out docs);

                var itemDecryptionKeys = GetItemDecryptionKeys(itemsCount);

                // Progress counts one step per item and per document, plus one for the style
                // profile. With 10 items, 3 documents and a profile, the total is 14. The profile
                // reports 1/14, the items run to 11, and the documents carry on from 11 to 14.
                maxProgress = itemsCount + documentsCount;

                if (m_styleProfile != null)
                {
                    maxProgress += 1;

                    m_logger.LogEvent("Starting style profile download", GetType().Name, "DownloadExamItemsAndCandidateDocuments", 987);

                    m_styleProfile.DownloadStyleProfile(_candidateTokenStorage.Token, m_keycode, SecureAssessStyeProfileId, ItemBankStyleProfileId, ItemBankStyeProfileVersion);

                    currentProgress = 1;

                    ReportDownloadProgress(maxProgress, currentProgress);

                    m_logger.LogEvent("Starting exam content download", GetType().Name, "DownloadExamItemsAndCandidateDocuments", 987);
                }

                // currentProgress is passed by reference, so the document loop continues numbering
                // from where the items stopped.
                DownloadAndUnpackageItems(username, items, ref currentProgress, maxProgress, htmlDelivery, itemDecryptionKeys);

                // Documents are skipped entirely when none were listed, which is always the case
                // for an advanced download.
                if (documentsCount > 0)
                {
                    DownloadAndUnpackageDocuments(docs, currentProgress, maxProgress, m_ExamInstanceId);
                }

                // Runs only after both loops succeed, so a partial download is never flagged as
                // complete.
                m_data.SetExamContentDownloadFlag(m_keycode, true);

                if (RaiseAdminPanelRefreshCall != null)
                    RaiseAdminPanelRefreshCall();
            }
            catch (IOException ex)
            {
                string exceptionMessage = ex.Message;

                if (ex.InnerException != null)
                {
                    exceptionMessage += ex.InnerException.Message;
                }

                m_logger.LogCriticalError(
                    Error.CLIENT_ERROR_CREATING_DIRECTORY_FOR_KEYCODE + m_keycode + "\r\n" + exceptionMessage,
                    GetType().ToString(),
                    "DownloadExamItemsAndCandidateDocuments",
                    Error.CLIENT_ERROR_ADVANCED_DOWNLOAD_INTERNAL_ERROR);
                throw new CCoreException(Error.CLIENT_COULD_NOT_DOWNLOAD_ADVANCED);
            }
            catch (CCoreException ex)
            {
                m_logger.LogException(ex, GetType().ToString(),
                    "DownloadExamItemsAndCandidateDocuments",
                    Error.CLIENT_ADVANCED_DOWNLOAD_ERROR);
                throw new CCoreException(ex.InnerException, (EErrorCodes)ex.ErrorCode);
            }
            catch (Exception ex)
            {
                m_logger.LogException(ex, GetType().ToString(),
                    "DownloadExamItemsAndCandidateDocuments",
                    Error.CLIENT_INTERNAL_ERROR);

                throw new CCoreException(ex.Message, (EErrorCodes)Error.CLIENT_COULD_NOT_DOWNLOAD_ADVANCED);
            }
            finally
            {
                if (Directory.Exists(m_keycodeRoot))
                {
                    Directory.Delete(m_keycodeRoot, true);
                }
            }
        }

        /// <summary>
        /// Downloads, re-encrypts and stores each listed item, then links it to the keycode and
        /// reports one progress step per item. An item whose content is already stored is only
        /// linked. A success or failure system event is logged, and any newly stored items are
        /// reported to the server in finally.
        /// </summary>
        private void DownloadAndUnpackageItems(
            string username,
            XmlNodeList items,
            ref int downloadedItemsCount,
            int maxProgress,
            bool isHtmlDelivery,
            Dictionary<string, SecureString> itemDecryptionKeys)
        {
            var eventLogger = new DownloadedItemsLogMessage();

            try
            {
                m_data.SetDefaultDistributionMethod();
                foreach (XmlNode xmlnod in items)
                {
                    // The counter is bumped before the item is validated, so a failing item has
                    // already been counted.
                    downloadedItemsCount++;

                    string myItemId = "";

                    int myItemVersion = -1;

                    var itemIdNode = xmlnod.SelectSingleNode("itemId");

                    if (itemIdNode == null)
                    {
                        throw new CCoreException(EErrorCodes.ISI);
                    }

                    myItemId = itemIdNode.InnerText;

                    var itemVersionNode = xmlnod.SelectSingleNode("itemVersion");
                    if (itemVersionNode == null)
                    {
                        throw new CCoreException(EErrorCodes.IVME);
                    }

                    var versionAvailableNode = xmlnod.SelectSingleNode("versionAvailable");
                    if (versionAvailableNode != null)
                    {
                        // When a versionAvailable node is present, its CDN files are fetched
                        // before the item is processed.
                        _cdnResourceController.DownloadCDNFilesWithReattempt(versionAvailableNode.Value);
                    }

                    int.TryParse(itemVersionNode.InnerText, out myItemVersion);

                    if (myItemVersion == -1)
                    {
                        m_logger.LogCriticalError(
                            Error.CLIENT_COULD_NOT_DETERMINE_ITEM_VERSION,
                            GetType().ToString(),
                            "DownloadAndUnpackageItems",
                            Error.CLIENT_COULD_NOT_DETERMINE_ITEM_VERSION);
                        throw new CCoreException(EErrorCodes.IVME);
                    }

                    // Stored content is keyed by item id, version and the last two characters of
                    // the keycode. A hit means another keycode already stored this version, so
                    // only a link is added.
                    int itemContentId = m_data.GetItemContentId(myItemId, myItemVersion, Extensions.GetLastTwoChars(Keycode));

                    if (itemContentId != -1)
                    {
                        m_data.InsertItemIdKeycodeLink(m_keycode, itemContentId);
                    }
                    else
                    {
                        byte[] itemPackage = _executionWithRetriesService.ExecuteIfConnected<byte[]>(() =>
                        {
                            return
                                m_assessmentServiceResolver.GetByKeycode(Keycode)
                                    .DownloadItemPackage(
                                        _candidateTokenStorage.Token,
                                        myItemId,
                                        myItemVersion,
                                        Extensions.GetLastTwoChars(m_keycode));
                        },
                        (EErrorCodes)Error.CLIENT_COULD_NOT_CONNECT_TO_SERVER,
                            4);

                        var stdEncryption = new DpApiEncryption();
                        SecureString itemDecryptionKey = null;
                        // The server key for this item, or null when the key map has no entry for
                        // it.
                        if (itemDecryptionKeys.ContainsKey(myItemId))
                        {
                            itemDecryptionKey = itemDecryptionKeys[myItemId];
                        }

                        // A fresh key is generated per item; the repackaged content is encrypted
                        // with it before storage.
                        SecureString advancedEncryptionKey = stdEncryption.ToSecureString(EncryptionKeyHelper.GenerateAdvancedEncryptionKey());

                        if (itemPackage == null)
                        {
                            throw new CCoreException(Error.CLIENT_LOCAL_ITEM_PACKAGE_IS_CORRUPT);
                        }

                        var p = new ExamItemPackager(
                            m_storage,
                            m_logger,
                            m_standardEncryption,
                            m_Encryptor,
                            m_constants,
                            m_encryptionConstants,
                            m_commandLineArgs.ByodEnabled);

                        // Each item is unpacked into its own randomly named folder under the items
                        // root.
                        var rndPath = m_ItemsRoot + GenerateRandomPath();
                        m_storage.CreateDirectoryWithLogging(rndPath);

                        p.Unpackage(
                            myItemId, myItemVersion,
                            itemPackage,
                            m_ItemsRoot,
                            rndPath,
                            false,
                            false,
                            true,
                            isHtmlDelivery,
                            itemDecryptionKey);

                        // the item must be re-encrypted with the new encryption
                        itemPackage = p.Package(
                            myItemId, myItemVersion,
                            m_ItemsRoot,
                            rndPath,
                            RestartExamKeyRequired: true,
                            insecurepassword: advancedEncryptionKey);

                        // The unpacked files are removed as soon as the repackaged bytes exist.
                        m_storage.CleanItemDirectory(m_ItemsRoot);

                        // The stored key is the provider's wrapping of the fresh key, not the raw
                        // key.
                        var storedItemKey = m_advancedEncryptionKeyProvider.GenerateKey(advancedEncryptionKey);

                        m_data.StoreItem(myItemId,
                            myItemVersion,
                            Extensions.GetLastTwoChars(Keycode),
                            itemPackage,
                            true,
                            storedItemKey);

                        eventLogger.AppendItem(myItemId, myItemVersion);

                        // The content id is read back after storing. A missing id means the insert
                        // cannot be linked and aborts with SCOIT.
                        itemContentId =
                            m_data.GetItemContentId(
                                myItemId,
                                myItemVersion,
                                Extensions.GetLastTwoChars(Keycode));

                        if (itemContentId == -1)
                        {
                            m_logger.LogCriticalError(
                                Error.CLIENT_FAILED_TO_RETRIEVE_CONTENT_ID_AFTER_INSERT_FOR_ITEM + myItemId + " v" + myItemVersion,
                                GetType().ToString(),
                                "DownloadAndUnpackageItems",
                                Error.CLIENT_INTERNAL_ERROR);
                            throw new CCoreException(EErrorCodes.SCOIT);
                        }
                        m_data.InsertItemIdKeycodeLink(m_keycode, itemContentId);
                    }

                    ReportDownloadProgress(maxProgress, downloadedItemsCount);
                }

                SetupServerMessageLogsEvent(Error.CLIENT_FINISHED_EXAM_CONTENT_DOWNLOAD, EExamLogEventTypeArgs.SystemEvent);
            }
            catch (IOException ex)
            {
                SetupServerMessageLogsEvent(Error.CLIENT_EXAM_CONTENT_Failed_DOWNLOAD, EExamLogEventTypeArgs.SystemEvent);

                var exceptionMessage = ex.Message;

                if (ex.InnerException != null)
                {
                    exceptionMessage += ex.InnerException.Message;
                }

                m_logger.LogCriticalError(
                    Error.CLIENT_ERROR_CREATING_DIRECTORY_FOR_KEYCODE + m_keycode + "\r\n" + exceptionMessage,
                    GetType().ToString(),
                    "DownloadAndUnpackageItems",
                    Error.CLIENT_UNKNOWN_ERROR);
                throw new CCoreException(Error.CLIENT_ERROR_ADVANCED_DOWNLOAD_INTERNAL_ERROR);
            }
            catch (CCoreException ex)
            {
                SetupServerMessageLogsEvent(Error.CLIENT_EXAM_CONTENT_Failed_DOWNLOAD, EExamLogEventTypeArgs.SystemEvent);

                m_logger.LogCriticalError(
                    ex.Message,
                    GetType().ToString(),
                    "DownloadAndUnpackageItems",
                    Error.CLIENT_ADVANCED_DOWNLOAD_ERROR);
                throw new CCoreException(ex.Message, (EErrorCodes)ex.ErrorCode);
            }
            catch (Exception ex)
            {
                SetupServerMessageLogsEvent(Error.CLIENT_EXAM_CONTENT_Failed_DOWNLOAD, EExamLogEventTypeArgs.SystemEvent);
                m_logger.LogCriticalError(
                    ex.Message,
                    GetType().ToString(),
                    "DownloadAndUnpackageItems",
                    Error.CLIENT_COULD_NOT_DOWNLOAD_ADVANCED);
                throw new CCoreException(ex.Message, (EErrorCodes)Error.CLIENT_INTERNAL_ERROR);
            }
            finally
            {
                // Runs on success and on failure alike. Items stored before a failure are still
                // reported to the server.
                if (Directory.Exists(m_keycodeRoot))
                {
                    Directory.Delete(m_keycodeRoot, true);
                }

                if (!eventLogger.IsEmpty)
                {
                    var logMessage = eventLogger.GetTextForUser(username);
                    m_assessmentServiceResolver.GetByKeycode(Keycode).LogMessage(m_token, logMessage, ELoggingLevel.MarkerExamSession);
                }
            }
        }

        /// <summary>
        /// Raises SubmitExamOnThreadCompleted with the given flag; a handler must be subscribed.
        /// </summary>
        public void NotifySubmitExamCompleted(bool isOffline)
        {
            SubmitExamOnThreadCompleted(isOffline);
        }

        /// <summary>
        /// Stores the listed candidate documents for the session and reports progress from the
        /// passed count onward. Each document needs docId, itemId, examSection,
        /// lastSynchronisationTime and documentType. Existing content is refreshed only when the
        /// upload date check yields a positive id. New chunked audio documents also get their
        /// chunks and a contentId attribute in the structure. The updated structure is re-encrypted
        /// and saved at the end.
        /// </summary>
        private void DownloadAndUnpackageDocuments(XmlNodeList docs, int downloadedItemsCount, int maxProgress, int examSessionId)
        {
            int contentId = -1;
            byte[] testBytes = null;

            try
            {
                foreach (XmlNode xmlnod in docs)
                {
                    downloadedItemsCount++;
                    int myDocId = 0;
                    string myItemId = "";
                    string examSectionText = "";
                    int documentType = 0;

                    var documentId = xmlnod.SelectSingleNode("docId");
                    if (documentId == null)
                    {
                        throw new CCoreException(EErrorCodes.DCOI);
                    }
                    // int.Parse throws on non-numeric text. The generic catch turns that into the
                    // document download error code.
                    myDocId = int.Parse(documentId.InnerText);

                    var itemId = xmlnod.SelectSingleNode("itemId");
                    if (itemId == null)
                    {
                        throw new CCoreException(EErrorCodes.ICOI);
                    }
                    myItemId = itemId.InnerText;

                    var examSection = xmlnod.SelectSingleNode("examSection");
                    if (examSection == null)
                    {
                        throw new CCoreException(EErrorCodes.ESCOI);
                    }
                    examSectionText = examSection.InnerText;

                    var dateAndTimeNode = xmlnod.SelectSingleNode("lastSynchronisationTime");
                    if (dateAndTimeNode == null)
                    {
                        throw new CCoreException(EErrorCodes.CSDNP);
                    }

                    DateTime dateAndTime = Convert.ToDateTime(dateAndTimeNode.InnerText);

                    var documentTypeNode = xmlnod.SelectSingleNode("documentType");
                    if (documentTypeNode == null)
                    {
                        throw new CCoreException(EErrorCodes.DTCOI);
                    }

                    documentType = int.Parse(documentTypeNode.InnerText);

                    contentId = -1;
                    // contentId is reset first so a miss in the lookup is seen as -1, which means
                    // the document is new.
                    m_data.GetDocumentContentId(myDocId, myItemId, examSessionId, dateAndTime, out contentId);

                    if (contentId != -1)
                    {
                        m_data.CheckDocumentContentUploadDate(
                            myDocId, myItemId, examSessionId, dateAndTime, out contentId);

                        // A positive id from the date check means the server copy should replace
                        // the stored one. Otherwise the stored content is kept as is.
                        if (contentId > 0)
                        {
                            testBytes = _executionWithRetriesService.ExecuteIfConnected<byte[]>(() => { return m_assessmentServiceResolver.GetByKeycode(Keycode).DownloadDocument(_candidateTokenStorage.Token, myItemId, examSessionId, myDocId); }, (EErrorCodes)Error.CLIENT_COULD_NOT_CONNECT_TO_SERVER, 4);

                            if (testBytes == null)
                            {
                                throw new CCoreException(EErrorCodes.DRDP);
                            }

                            if (m_data.UpdateDocument(
                                    contentId, myItemId, examSessionId,
                                    examSectionText, testBytes, dateAndTime) == 0)
                            {
                                throw new CCoreException(EErrorCodes.PDCF);
                            }
                        }
                    }
                    else
                    {
                        byte[] documentBytes = null;
                        XmlNodeList chunks = null;

                        // Ordinary documents come down as one byte array. Chunked audio stores a
                        // null body and fetches its chunks separately.
                        if (documentType != (int)EExamDocumentTypes.ChunkedAudioDocument)
                        {
                            documentBytes = _executionWithRetriesService.ExecuteIfConnected<byte[]>(() => { return m_assessmentServiceResolver.GetByKeycode(Keycode).DownloadDocument(_candidateTokenStorage.Token, myItemId, examSessionId, myDocId); }, (EErrorCodes)Error.CLIENT_COULD_NOT_CONNECT_TO_SERVER, 4);
                            if (documentBytes == null)
                            {
                                throw new CCoreException(EErrorCodes.DRDP);
                            }
                        }
                        else
                        {
                            chunks = GetAudioChunks(myDocId, myItemId);
                        }

                        // insert document and content
                        if (m_data.StoreDocument(myDocId, myItemId, examSectionText, dateAndTime, examSessionId, documentBytes, documentType) == 0)
                        {
                            throw new CCoreException(EErrorCodes.PDCF);
                        }

                        if (documentType == (int)EExamDocumentTypes.ChunkedAudioDocument)
                        {
                            // reselect the document content to get the doc id..
                            m_data.GetDocumentContentId(myDocId, myItemId, examSessionId, dateAndTime, out contentId);
                            // m_StructureXml must contain a sample element whose itemIdRef matches
                            // the item. Its contentId attribute ties the structure to the stored
                            // chunks.
                            var xmlChunkSetInDocument = ((XmlElement)m_StructureXml.SelectSingleNode($"//jawsaccessibleaudios//sampleJawsAccessibleAudioDocument[@itemIdRef= '{myItemId}']"));
                            xmlChunkSetInDocument.SetAttribute("contentId", contentId.ToString());
                            InsertAudioChunks(contentId, ref chunks);
                        }
                    }
                    ReportDownloadProgress(maxProgress, downloadedItemsCount);
                }

                // The structure is saved under the data layer's structure lock on every successful
                // run, even when no chunked document changed it.
                lock (m_data.StructureLock)
                {
                    m_data.UpdateStructureXml(m_keycode, m_Encryptor.Encrypt(m_StructureXml.OuterXml, m_EncryptionPasswordForLocalData, true));
                }
            }
            catch (IOException ex)
            {
                var exceptionMessage = ex.Message;

                if (ex.InnerException != null)
                {
                    exceptionMessage += ex.InnerException.Message;
                }

                m_logger.LogCriticalError(
                    Error.CLIENT_ERROR_CREATING_DIRECTORY_FOR_KEYCODE + m_keycode + @"\documents\ (" + exceptionMessage,
                    GetType().ToString(),
                    "DownloadAndUnpackageDocuments",
                    Error.CLIENT_COULD_NOT_GET_FILE_SYSTEM_ACCESS);

                throw new CCoreException(Error.CLIENT_COULD_NOT_DOWNLOAD_COMPLETE_DOCUMENT);
            }
            catch (CCoreException ex)
            {
                m_logger.LogCriticalError(
                    ex.Message,
                    GetType().ToString(),
                    "DownloadAndUnpackageDocuments",
                    Error.CLIENT_COULD_NOT_DOWNLOAD_COMPLETE_DOCUMENT);

                throw new CCoreException(ex.InnerException, (EErrorCodes)ex.ErrorCode);
            }
            catch (Exception ex)
            {
                m_logger.LogCriticalError(
                    ex.Message,
                    GetType().ToString(),
                    "DownloadAndUnpackageDocuments",
                    Error.CLIENT_INTERNAL_ERROR);

                throw new CCoreException(ex.Message, (EErrorCodes)Error.CLIENT_COULD_NOT_DOWNLOAD_COMPLETE_DOCUMENT);
            }
            finally
            {
                if (Directory.Exists(m_keycodeRoot))
                {
                    Directory.Delete(m_keycodeRoot, true);
                }
            }
        }

        /// <summary>
        /// Builds the upload XML and zip for the instance's dirty documents. It returns the
        /// file-list XML when there is something to zip, a success result when there is nothing, or
        /// the database error string as is. An exception is logged and yields a full return saying
        /// the process continues without attachments, with null bytes.
        /// </summary>
        private string GetAllDirtyDocumentsZippedBase64(int examInstanceId, out UploadDocumentsCollection uploadDocuments, out byte[] zipToSend)
        {
            uploadDocuments = null;
            zipToSend = null;
            try
            {
                string response = ReadAllDirtyDocumentsFromDatabase(examInstanceId,
                    out uploadDocuments);

                if (!response.StartsWith(Error.ERROR_MARKER_STRING))
                {
                    // The read step returns an error string when the collection's list is null, so
                    // Count is reached only for a populated collection.
                    return uploadDocuments.UploadedDocuments.Count > 0
                        ? ConvertAndZipUploadedDocumentsCollection(uploadDocuments, out zipToSend)
                        : m_helperMethods.BuildSuccessfulResult(Error.NONE_XML);
                }

                return response;
            }
            catch (Exception ex)
            {
                m_logger.LogException(
                    ex,
                    GetType().ToString(),
                    "GetAllDirtyDocumentsZippedBase64",
                    Error.CLIENT_CONTINUING_WITH_NO_ATTACHED_DOCUMENTS);

                return m_helperMethods.BuildFullReturn(Error.CLIENT_CONTINUING_WITH_NO_ATTACHED_DOCUMENTS, (int)EErrorCodes.SEG);
            }
        }

        /// <summary>
        /// Fetches the upload documents, also setting their syncing state, and their chunks. It
        /// then builds the collection from readers over both data sets. A null document list gives
        /// an IOFD return. Any exception gives an SODCD return and leaves uploadDocuments null.
        /// Both data sets are disposed in finally.
        /// </summary>
        private string ReadAllDirtyDocumentsFromDatabase(int examInstanceId, out UploadDocumentsCollection uploadDocuments)
        {
            DataSet documentsDataSet = null;
            DataSet documentChunksDataSet = null;
            uploadDocuments = null;
            try
            {
                m_data.GetAllDocumentsForUploadingAndSetSyncingState(examInstanceId, out documentsDataSet);
                m_data.GetAllDataChunksForUploadingByExamSessionId(examInstanceId, out documentChunksDataSet);

                string xmlAgg = string.Empty;

                using (var uploadedDocumentsReader = documentsDataSet.CreateDataReader())
                {
                    using (var uploadChunksReader = documentChunksDataSet.CreateDataReader())
                    {
                        uploadDocuments = new
                            UploadDocumentsCollection(uploadedDocumentsReader, uploadChunksReader);

                        if (uploadDocuments.UploadedDocuments != null)
                        {
                            xmlAgg = m_helperMethods.BuildSuccessfulResult(Error.CLIENT_FAILED_DOCUMENT_FOUND_UPLOADING);
                        }
                        else
                        {
                            xmlAgg = m_helperMethods.BuildFullReturn(Error.CLIENT_COULD_NOT_OBTAIN_DOCUMENT_DETAILS, (int)EErrorCodes.IOFD);
                        }
                    }
                }

                return xmlAgg;
            }
            catch (Exception ex)
            {
                m_logger.LogError(string.Format(Error.ERROR_FOUND_WHEN_CHECKING_FOR_DIRTY_DOCUMENTS, ex.Message),
                    GetType().ToString(),
                    "ReadAllDirtyDocumentsFromDatabase", Error.CLIENT_FAILED_TO_GET_CORRECT_DOCS_FROM_DATABASE);

                return m_helperMethods.BuildFullReturn(Error.CLIENT_FAILED_TO_GET_CORRECT_DOCS_FROM_DATABASE, (int)EErrorCodes.SODCD);
            }
            finally
            {
                if (documentsDataSet != null)
                {
                    documentsDataSet.Dispose();
                }

                if (documentChunksDataSet != null)
                {
                    documentChunksDataSet.Dispose();
                }
            }
        }

        /// <summary>
        /// Writes each document and its chunks into an extract folder, zips that folder with a
        /// password into upload.dat, reads the zip into memory and removes the temporary files. The
        /// returned XML lists every document, including those it skips. Any failure returns an FPZ
        /// error with null bytes.
        /// </summary>
        private string ConvertAndZipUploadedDocumentsCollection(
            UploadDocumentsCollection uploadDocuments,
            out byte[] zipToSend)
        {
            zipToSend = null;
            try
            {
                var fastZip = new FastZip();
                var uploadedDocuments = uploadDocuments.UploadedDocuments;
                string filter = uploadDocuments.Filter;
                var filesListXml = new StringBuilder();
                filesListXml.Append("<files>");
                // The file list always opens with an entry for __documents.xml, ahead of the
                // per-document entries.
                filesListXml.Append(@"<file name=""__documents.xml""/>");

                string path = Path.Combine($@"{m_constants.LOCAL_UPLOADED_DOCUMENTS_CACHE_PATH}", "extract");
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }

                string xml;
                foreach (CUploadDocument uploadDocument in uploadedDocuments)
                {
                    xml = CUploadDocumentSerializationHelper.SerializeUploadDocument(uploadDocument);
                    filesListXml.Append(xml);

                    // Documents in state C are listed in the XML but contribute no files to the
                    // zip. For example, one C document and one document with two chunks give two
                    // XML entries and three extracted files.
                    if (uploadDocument.DocumentState == "C")
                    {
                        continue;
                    }

                    if (uploadDocument.Document != null)
                    {
                        File.WriteAllBytes(Path.Combine(path, uploadDocument.FileNameForZip), uploadDocument.Document);
                    }

                    CUploadChunk[] uploadChunks = uploadDocument.Chunks;

                    for (int i = 0; i < uploadChunks.Length; ++i)
                    {
                        CUploadChunk uploadChunk = uploadChunks[i];
                        string filename = CUploadChunkFileNameHelper.GetFilename(uploadDocument.FileNameForZip, uploadChunk.ChunkId);
                        // Chunks are written as text, each under a name derived from the
                        // document's zip file name and its chunk id.
                        File.WriteAllText(Path.Combine(path, filename), uploadChunk.Content);
                    }
                }

                fastZip.Password = "ZIP_PASSWORD_PLACEHOLDER";

                string zipPath = Path.Combine($@"{m_constants.LOCAL_UPLOADED_DOCUMENTS_CACHE_PATH}", "upload.dat");

                // With recursion on, only files matching the collection's filter are packed into
                // upload.dat.
                fastZip.CreateZip(zipPath, path, true, filter);

                // Only the top-level extracted files are removed; the extract folder itself stays
                // for the next build.
                if (Directory.Exists(path))
                {
                    var dir = new DirectoryInfo(path);

                    var fileInfos = dir.GetFiles();
                    int length = fileInfos.Length;
                    for (int i = 0; i < length; i++)
                    {
                        fileInfos[i].Delete();
                    }
                }

                zipToSend = File.ReadAllBytes(zipPath);

                if (File.Exists(zipPath))
                {
                    File.Delete(zipPath);
                }

                filesListXml.Append("</files>");

                return filesListXml.ToString();
            }
            catch (Exception ex)
            {
                m_logger.LogError(string.Format(Error.ERROR_WHEN_CONVERTING_DOCUMENTS_FOR_UPLOAD, ex.Message),
                    GetType().ToString(),
                    "ConvertAndZipUploadedDocumentsCollection", Error.CLIENT_UNABLE_TO_CONVERT_DOCS_TO_XML_AND_ZIP);

                zipToSend = null;

                return m_helperMethods.BuildFullReturn(Error.CLIENT_UNABLE_TO_CONVERT_DOCS_TO_XML_AND_ZIP, (int)EErrorCodes.FPZ);
            }
        }

        /// <summary>
        /// Asks the server for the content package and returns its item nodes and count. Advanced
        /// downloads use the admin-console call with m_token and no precache flag, and candidate
        /// downloads use the candidate token. An error reply throws GIAGP and an empty list throws
        /// EDC; both pass out unchanged.
        /// </summary>
        private int GetItemsAvailableForDownload(out XmlNodeList items, bool isPrecacheMode = false)
        {
            try
            {
                var structureXmlString = string.Empty;

                if (!CConnection.GetInstance().IsConnected)
                {
                    throw new CCoreException(Error.CLIENT_COULD_NOT_CONNECT_TO_SERVER);
                }

                if (!IsAdvDownload)
                {
                    structureXmlString = m_assessmentServiceResolver.GetByKeycode(Keycode).CreateContentPackageForExamInstance(
                                _candidateTokenStorage.Token,
                                m_ExamInstanceId,
                                m_helperMethods.LocalMachineData,
                                isPrecacheMode);
                }
                else
                {
                    structureXmlString = m_assessmentServiceResolver.GetByKeycode(Keycode).CreateContentPackageForExamInstanceForAdminConsole(
                        m_token,
                        m_ExamInstanceId,
                        m_helperMethods.LocalMachineData);
                }

                if (structureXmlString.StartsWith(Error.ERROR_MARKER_STRING))
                {
                    m_logger.LogCriticalError(
                        Error.ERROR_MARKER_STRING_FOR_STRUCTURE_XML + structureXmlString,
                        GetType().ToString(),
                        "GetItemsAvailableForDownload",
                        Error.CLIENT_INTERNAL_ERROR);

                    throw new CCoreException(EErrorCodes.GIAGP);
                }

                var returnDoc2 = new XmlDocument();

                returnDoc2.LoadXml(structureXmlString);

                XmlNodeList nodes = returnDoc2.SelectNodes("be/itemVers/item");

                var count = nodes.Count;

                if (count == 0)
                {
                    throw new CCoreException(EErrorCodes.EDC);
                }

                items = nodes;

                return count;
            }
            catch (WebException ex)
            {
                m_logger.LogException(ex,
                    GetType().ToString(),
                    "GetItemsAvailableForDownload",
                    Error.CLIENT_COULD_NOT_READ_EXAM_STRUCTURE_XML);

                throw new CCoreException(ex.InnerException, (EErrorCodes)Error.CLIENT_COULD_NOT_CONNECT_TO_SERVER);
            }
            catch (XmlException ex)
            {
                m_logger.LogException(ex,
                    GetType().ToString(),
                    "GetItemsAvailableForDownload",
                    Error.CLIENT_COULD_NOT_READ_EXAM_STRUCTURE_XML);

                throw new CCoreException(ex.InnerException, (EErrorCodes)Error.CLIENT_COULD_NOT_CONNECT_TO_SERVER);
            }
            catch (IOException ex)
            {
                m_logger.LogException(ex,
                    GetType().ToString(),
                    "GetItemsAvailableForDownload",
                    Error.CLIENT_COULD_NOT_READ_EXAM_STRUCTURE_XML);

                throw new CCoreException(Error.CLIENT_COULD_NOT_CONNECT_TO_SERVER);
            }
        }

        /// <summary>
        /// Returns the candidate documents listed for the instance, or 0 with a null list for
        /// advanced downloads. The connection is checked first, so even an advanced download fails
        /// when offline. A failure while selecting nodes is logged and treated as no documents. An
        /// error reply and Web, XML or IO failures end as DSAI.
        /// </summary>
        private int GetDocumentsAvailableForDownload(out XmlNodeList documents)
        {
            documents = null;
            try
            {
                int count = 0;

                if (!CConnection.GetInstance().IsConnected)
                {
                    throw new CCoreException(Error.CLIENT_COULD_NOT_CONNECT_TO_SERVER);
                }

                if (IsAdvDownload)
                {
                    return count;
                }

                string responseString = m_assessmentServiceResolver.GetByKeycode(Keycode).CreatePackageForDocumentInstance(_candidateTokenStorage.Token, m_ExamInstanceId);

                if (responseString.StartsWith(Error.ERROR_MARKER_STRING))
                {
                    m_logger.LogCriticalError(
                        Error.ERROR_MARKER_STRING_IN_DOCUMENT_STRUCTURE_XML + responseString,
                        GetType().ToString(),
                        "GetDocumentsAvailableForDownload",
                        Error.CLIENT_INTERNAL_ERROR);

                    throw new CCoreException(EErrorCodes.DSAI);
                }

                var returnDoc = new XmlDocument();
                returnDoc.LoadXml(responseString);

                XmlNodeList nodes = null;

                try
                {
                    nodes = returnDoc.SelectNodes("be/docs/doc");

                    count = nodes.Count;

                    documents = nodes;
                }
                catch (Exception ex)
                {
                    m_logger.LogException(ex, GetType().ToString(),
                        "GetDocumentsAvailableForDownload", Error.CLIENT_INTERNAL_ERROR);

                    count = 0;
                }

                return count;
            }
            catch (WebException ex)
            {
                m_logger.LogCriticalError(
                    ex.Message,
                    GetType().ToString(),
                    "GetDocumentsAvailableForDownload",
                    Error.CLIENT_INTERNAL_ERROR);

                throw new CCoreException(ex.InnerException, EErrorCodes.DSAI);
            }
            catch (XmlException ex)
            {
                m_logger.LogCriticalError(
                    ex.Message,
                    GetType().ToString(),
                    "GetDocumentsAvailableForDownload",
                    Error.CLIENT_INTERNAL_ERROR);

                throw new CCoreException(ex.InnerException, EErrorCodes.DSAI);
            }
            catch (IOException ex)
            {
                var exceptionMessage = ex.Message;

                if (ex.InnerException != null)
                {
                    exceptionMessage += ex.InnerException.Message;
                }

                m_logger.LogCriticalError(
                    exceptionMessage,
                    GetType().ToString(),
                    "GetDocumentsAvailableForDownload",
                    Error.CLIENT_INTERNAL_ERROR);

                throw new CCoreException(EErrorCodes.DSAI);
            }
        }

        /// <summary>
        /// Fetches the server's per-item decryption keys, keyed by item id, using the salted hash
        /// of m_ExamInstanceId. Web and XML failures become GIAGP and IO failures become IOFD;
        /// other exceptions propagate.
        /// </summary>
        private Dictionary<string, SecureString> GetItemDecryptionKeys(int examInstanceId)
        {
            try
            {
                string examInstancePasswordHash = m_helperMethods.HashStringUTF8(m_ExamInstanceId.ToString(), m_salt);

                return m_assessmentServiceResolver.GetByKeycode(Keycode).GetExamItemEncryptionKeysForSecureClient(_candidateTokenStorage.Token, m_ExamInstanceId, examInstancePasswordHash);
            }
            catch (WebException ex)
            {
                m_logger.LogCriticalError(
                    ex.Message,
                    GetType().ToString(),
                    "GetItemDecryptionKeys",
                    Error.CLIENT_COULD_NOT_READ_EXAM_STRUCTURE_XML);

                throw new CCoreException(EErrorCodes.GIAGP);
            }
            catch (XmlException ex)
            {
                m_logger.LogCriticalError(
                    ex.Message,
                    GetType().ToString(),
                    "GetItemDecryptionKeys",
                    Error.CLIENT_COULD_NOT_READ_EXAM_STRUCTURE_XML);

                throw new CCoreException(EErrorCodes.GIAGP);
            }
            catch (IOException ex)
            {
                m_logger.LogCriticalError(
                    ex.Message,
                    GetType().ToString(),
                    "GetItemDecryptionKeys",
                    Error.CLIENT_COULD_NOT_OBTAIN_ITEM_ENCRYPTION_KEY);

                throw new CCoreException(EErrorCodes.IOFD);
            }
        }

        /// <summary>
        /// Turns dirty log rows into a serialised storage object and appends their ids to logEvents
        /// as a comma list. For example, rows with ids 4, 7 and 9 give
        /// &lt;entries&gt;4,7,9&lt;/entries&gt;. The returned XML is what gets sent, and the id
        /// list is what the caller marks afterwards.
        /// </summary>
        private static string ReadLogsFromLocalFileStorage(DataTable results, StringBuilder logEvents)
        {
            logEvents.Append("<entries>");

            CandidateInteractionLogsStorage temp;
            CandidateInteractionLogsEntry entry;
            int id;

            temp = new CandidateInteractionLogsStorage();
            temp.LogEntries = new List<CandidateInteractionLogsEntry>();

            foreach (DataRow row in results.Rows)
            {
                entry = new CandidateInteractionLogsEntry();

                id = int.Parse(row["ID"].ToString());
                entry.Id = id;

                entry.ExamSessionId = int.Parse(row["EXAM_SESSION_ID"].ToString());

                // DataRow returns DBNull rather than null for empty cells, and DBNull converts to
                // an empty string, so empty item ids and data become "".
                object itemId = row["ITEM_ID"];
                if (itemId != null)
                {
                    entry.ItemId = itemId.ToString();
                }

                entry.ExamLogEventType = int.Parse(row["EVENT_TYPE"].ToString());

                object data = row["EVENT_DATA"];
                if (data != null)
                {
                    entry.Data = data.ToString();
                }

                DateTime dateTime = Convert.ToDateTime(row["TIMESTAMP"]);
                entry.TimeStamp = dateTime.ToString(Constants.LOGGING_DATE_FORMAT);

                temp.LogEntries.Add(entry);

                logEvents.Append(id);

                // A comma follows every id except the last row's.
                if (results.Rows.IndexOf(row) >= results.Rows.Count - 1)
                {
                    continue;
                }

                logEvents.Append(",");
            }

            logEvents.Append("</entries>");

            return XmlHelper.SerializeToXml(temp);
        }

        /// <summary>
        /// Stores a single log entry and then optionally syncs. Nothing happens when logging is
        /// disabled or the event type is 0. An entry matching the last submitted XML, or with event
        /// type 124, is not inserted, although the sync below still runs. Errors are logged and
        /// never reach the caller.
        /// </summary>
        protected void SetCandidateInteractionResponseInLogs(CandidateInteractionLogs candidateInteractionLog)
        {
            try
            {
                if (!m_enableLogging)
                {
                    return;
                }

                EExamLogEventTypeArgs tmpType = candidateInteractionLog.ExamLogEventType;

                if ((int)tmpType == 0)
                {
                    return;
                }

                bool lastSubmitedXMLSameAsCurrentEvent = CandidateInteractionLogsHandler.IsLastSubmittedXMLSameAsPrevious(candidateInteractionLog);

                if (!lastSubmitedXMLSameAsCurrentEvent && candidateInteractionLog.EventType != 124)
                {
                    m_data.InsertNewLogEntry(candidateInteractionLog.ExamSessionId,
                                             candidateInteractionLog.ItemId,
                                             candidateInteractionLog.EventType,
                                             candidateInteractionLog.Data);
                }

                //If syncing local logs to central is disable do not call the sync
                if (!CandidateInteractionLogsHandler.SyncLocalLogsToCentral)
                {
                    return;
                }

                SyncSecureClientLogsToCentral();
            }
            catch (CCoreException ex)
            {
                m_logger.LogError(ex.Message, GetType().ToString(), "SetCandidateInteractionResponseInLogs", Error.CLIENT_UNKNOWN_ERROR);
            }
            catch (Exception ex)
            {
                m_logger.LogCriticalError(
                    ex.Message,
                    GetType().ToString(),
                    "SetCandidateInteractionResponseInLogs",
                    Error.CLIENT_UNKNOWN_ERROR);
            }
        }

        /// <summary>
        /// Bulk form of the log writer. It checks only the logging flag, with no zero-type or
        /// duplicate filtering, then syncs when enabled. Errors are logged and swallowed.
        /// </summary>
        private void BulkInsertExamSessionLogsEvents(IEnumerable<CandidateInteractionLogsEntry> logEntries)
        {
            try
            {
                //Don't log if the flag is set to false
                if (!m_enableLogging)
                {
                    return;
                }

                m_data.BulkInsertNewLogEntries(logEntries);

                //If syncing local logs to central is disable do not call the sync
                if (!CandidateInteractionLogsHandler.SyncLocalLogsToCentral)
                {
                    return;
                }

                SyncSecureClientLogsToCentral();
            }
            catch (CCoreException ex)
            {
                m_logger.LogError(ex.Message, GetType().ToString(), "SetCandidateInteractionResponseInLogs", Error.CLIENT_SCA_SYNC_FAILED);
            }
            catch (Exception ex)
            {
                m_logger.LogCriticalError(
                    ex.Message,
                    GetType().ToString(),
                    "SetCandidateInteractionResponseInLogs",
                    Error.CLIENT_SCA_SYNC_FAILED);
            }
        }

        /// <summary>
        /// Downloads a chunked audio set through the retry service. Web, XML and IO failures become
        /// CSCS; any other exception, such as CCS from the download, passes through unchanged.
        /// </summary>
        private XmlNodeList GetAudioChunks(int documentId, string itemId)
        {
            XmlNodeList nodes;
            try
            {
                nodes = _executionWithRetriesService.ExecuteIfConnected<XmlNodeList>(() =>
                {
                    return DownloadAudioChunkSet(
                            documentId, itemId);
                },
                (EErrorCodes)Error.CLIENT_COULD_NOT_CONNECT_TO_SERVER,
                    4);
            }
            catch (WebException ex)
            {
                m_logger.LogCriticalError(
                    ex.Message,
                    GetType().ToString(),
                    "GetAudioChunks",
                    Error.CLIENT_ERROR_CONNECTION);

                throw new CCoreException(ex.InnerException, EErrorCodes.CSCS);
            }
            catch (XmlException ex)
            {
                m_logger.LogCriticalError(
                    ex.Message,
                    GetType().ToString(),
                    "GetAudioChunks",
                    Error.CLIENT_ERROR_CONNECTION);

                throw new CCoreException(ex.InnerException, EErrorCodes.CSCS);
            }
            catch (IOException ex)
            {
                var exceptionMessage = ex.Message;

                if (ex.InnerException != null)
                {
                    exceptionMessage += ex.InnerException.Message;
                }

                m_logger.LogCriticalError(
                    exceptionMessage,
                    GetType().ToString(),
                    "GetAudioChunks",
                    Error.CLIENT_ERROR_CONNECTION);

                throw new CCoreException(EErrorCodes.CSCS);
            }

            return nodes;
        }

        /// <summary>
        /// Requests the chunk set with the candidate token. An error reply throws CCS; otherwise
        /// the chunk nodes are returned, as an empty list when there are none.
        /// </summary>
        private XmlNodeList DownloadAudioChunkSet(int documentId, string itemId)
        {
            var downloadAudioDocumentResponse = m_assessmentServiceResolver.GetByKeycode(Keycode).DownloadAudioChunks(_candidateTokenStorage.Token, documentId, itemId, m_ExamInstanceId);

            if (downloadAudioDocumentResponse.StartsWith(Error.ERROR_MARKER_STRING))
            {
                m_logger.LogCriticalError(
                    string.Format(Error.ERROR_MARKER_STRING_FOR_DOCUMENT_CHUNKS + "{0}", downloadAudioDocumentResponse),
                    GetType().ToString(),
                    "DownloadAudioChunkSet",
                    Error.UNABLE_TO_DOWNLOAD_AUDIO_DOCUMENT);

                throw new CCoreException(EErrorCodes.CCS);
            }

            var returnDoc2 = new XmlDocument();
            returnDoc2.LoadXml(downloadAudioDocumentResponse);

            return returnDoc2.SelectNodes("returnAudioChunkSet/chunks/chunk");
        }

        /// <summary>
        /// Stores each chunk against the content id, passing its next-chunk id, its own id and its
        /// data text. Each chunk must have chunkId, data and nextChunkId, and a zero insert result
        /// throws ICD. Chunks stored before a failure remain.
        /// </summary>
        private void InsertAudioChunks(int contentId, ref XmlNodeList nodes)
        {
            foreach (XmlNode node in nodes)
            {
                var chunkId = node.SelectSingleNode("chunkId");
                if (chunkId == null)
                {
                    throw new CCoreException(EErrorCodes.NWCI);
                }

                int chunkIdInt = int.Parse(chunkId.InnerText);

                var data = node.SelectSingleNode("data");
                if (data == null)
                {
                    throw new CCoreException(EErrorCodes.NWCD);
                }

                string dataString = data.InnerText;

                var nextChunkId = node.SelectSingleNode("nextChunkId");
                if (nextChunkId == null)
                {
                    throw new CCoreException(EErrorCodes.LWCI);
                }

                int nextChunkIdInt = int.Parse(nextChunkId.InnerText);

                if (m_data.InsertAudioChunk(
                        contentId,
                        nextChunkIdInt,
                        chunkIdInt,
                        dataString,
                        -1) == 0)
                {
                    throw new CCoreException(EErrorCodes.ICD);
                }
            }
        }

        /// <summary>
        /// Releases the data and structure references and suppresses finalisation. Methods that use
        /// m_data cannot be used after this.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Idempotent: later calls return at once. The finaliser path only sets the flag, because
        /// managed references are dropped only when disposing is true.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (_isDisposed)
            {
                return;
            }

            if (disposing)
            {
                m_data = null;
                m_StructureXml = null;
            }

            _isDisposed = true;
        }

        private bool _isDisposed;

        /// <summary>
        /// The finaliser runs the non-disposing path, which marks the object disposed without
        /// touching managed fields.
        /// </summary>
        ~CLocalExamBase()
        {
            Dispose(false);
        }
    }
}
