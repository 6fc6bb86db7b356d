/*
 * Manages one exam's local lifecycle on a secure client: loading a keycode's stored structure,
 * preparing an exam from the admin console, downloading its items, candidate documents, audio
 * chunks and styling from the assessment web service, and packaging candidate documents when an
 * upload has failed. Keycode, tokens and exam instance id are held in fields that a setup method
 * (SetUpTokenAndExamInstanceForThisExam, SetUpExamForAdvDownload, or the lazy ExamInstanceId
 * getter) must fill before download or upload calls use them. A full download runs the item list,
 * document list, key download, style profile, items and documents in that order, sharing one
 * progress counter reported through ReportProgress. Candidate interaction logs are written to the
 * local database and pushed to the central service in batches, after which the sent row ids are
 * marked clean. The download path logs failures and rethrows them as CCoreException with an
 * EErrorCodes value.
 */
using ICSharpCode.SharpZipLib.Zip;
using Surpass.Common.DesktopManagement;
using Surpass.Common.Encryption;
using Surpass.Common.Encryption.FenreLia;
using Surpass.Common.Hashing;
using SecureClient.Common;
using SecureClientCore.CDNResources;
using SecureClientCore.CommandLineArgs;
using SecureClientCore.Data;
using SecureClientCore.Data.Services.Documents;
using SecureClientCore.Local.Enums;
using SecureClientCore.Local.Models;
using SecureClientCore.Local.Storages;
using SecureClientCore.Model.UploadDocument;
using SecureClientCore.StyleProfile;
using SecureClientCore.Utility;
using SecureClientCore.Utility.ExecutionWithRetries;
using SecureClientCore.Utility.UploadDocument;
using SecureClientCore.Web;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Security;
using System.Text;
using System.Threading;
using System.Xml;

namespace SecureClientCore.Local
{
    /// <summary>
    /// Holds per-exam state (keycode, tokens, instance id, decrypted structure XML) plus the
    /// services used to fetch and store exam content. Every file path and data query here is built
    /// from m_keycode, so one instance works on one keycode at a time.
    /// </summary>
    public class CLocalExamBase : IDisposable
    {
        #region IDisposable Members

        /// <summary>
        /// Runs the managed cleanup in Dispose(bool) and then suppresses the finalizer, since the
        /// finalizer would have nothing left to do.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion

        /// <summary>
        /// Finalizer path: Dispose(false) only marks the instance disposed and leaves managed
        /// references alone.
        /// </summary>
        ~CLocalExamBase()
        {
            Dispose(false);
        }

        /// <summary>
        /// Sets the shared salt once per process; every salted token hash built in this class
        /// (validation, exam script, item keys) passes it to HashStringUTF8.
        /// </summary>
        static CLocalExamBase()
        {
            m_salt = "SALT_PLACEHOLDER";
        }

        public delegate void ReportErrorHandler(string returnData, int errorCode);
        public event ReportErrorHandler ReportError;

        public delegate void ReportAdminPanelRefreshRequired();
        /// <summary>
        /// Raised after SetUpExamForAdvDownload inserts a new exam row and after a full download
        /// has set the content-downloaded flag.
        /// </summary>
        public event ReportAdminPanelRefreshRequired RaiseAdminPanelRefreshCall;

        public delegate void ReportProgressHandler(string returnData);
        /// <summary>
        /// Receives progress XML from ReportDownloadProgress and non-fatal error results from
        /// ReportErrorOnDownloadProgress.
        /// </summary>
        public event ReportProgressHandler ReportProgress;

        public delegate void SubmitExamOnThreadCompletedHandler(bool withError);
        public event SubmitExamOnThreadCompletedHandler SubmitExamOnThreadCompleted;

        public delegate void ReportNonFatalErrorHandler(string returnData, int errorCode);
        public event ReportNonFatalErrorHandler ReportNonFatalError;

        /// <summary>
        /// These three are filled by SetUpTokenAndExamInstanceForThisExam through GetCandidateInfo
        /// and are empty strings until then.
        /// </summary>
        public string ExamName => m_examName;
        public string QualificationName => m_qualificationName;
        public string CandidateName => m_candidateName;

        /// <summary>
        /// Lazily asks the service for the id: when no candidate token is stored and the cached id
        /// is still 0, SetTokenAndExamInstanceIdFromServer validates the keycode and fills the
        /// token and id. Otherwise the cached field is returned, so after a failed lookup the
        /// getter returns 0 and tries again on the next read.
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

            set => m_ExamInstanceId = value;
        }

        /// <summary>
        /// Zip bytes of the candidate documents built by BuildAttachedDocumentsZip; stays null
        /// until built, and also when there were no documents to zip.
        /// </summary>
        public byte[] AttachedDocuments { get; set; }

        public string Keycode
        {
            get => m_keycode;
            set => m_keycode = value;
        }

        /// <summary>
        /// When true, ReportDownloadProgress sends nothing, DownloadDocuments skips the document
        /// request, and DownloadExam requests the admin-console content package with m_token.
        /// </summary>
        public bool IsAdvDownload { get; set; }
        public bool ExamDownloadByPrecached { get; set; }
        public string AttachedDocumentStructureXml => m_attachedDocumentStructureXml;
        /// <summary>
        /// These three values are passed unchanged to DownloadStyleProfile during a full download
        /// when a style profile controller is present.
        /// </summary>
        public int SecureAssessStyeProfileId { get; set; }
        public int ItemBankStyleProfileId { get; set; }
        public int ItemBankStyeProfileVersion { get; set; }
        #region Declarations
        public const string Doubleslash = "\\";
        /// <summary>
        /// Password handed to m_Encryptor for the structure and local data XML kept in the
        /// database; stored exams written with one value will not decrypt with another.
        /// </summary>
        protected readonly string m_EncryptionPasswordForLocalData = "\\";
        protected string m_keycode = "";
        protected int m_uploadDirtyResponses = 0;
        protected readonly SecureClientCore.Utility.IHelperMethods m_helperMethods;
        /// <summary>
        /// Working folder for the keycode under local storage, set by SetUpExamForAdvDownload; each
        /// download method deletes it recursively in its finally block.
        /// </summary>
        protected string m_keycodeRoot = "";
        protected string m_examName = "";
        protected string m_qualificationName = "";
        protected string m_candidateName = "";
        protected string m_token = "";
        /// <summary>
        /// Exam state code for the current keycode: -1 until set, copied from ExamStateCode in
        /// SetUpTokenAndExamInstanceForThisExam, and forced to 0 in SetUpExamForAdvDownload, which
        /// passes it to InsertExam.
        /// </summary>
        protected int m_examCacheMode = -1;
        /// <summary>
        /// Item unpack folder beneath m_keycodeRoot; random subfolders from GenerateRandomPath are
        /// created inside it and it is cleaned after each item is repackaged.
        /// </summary>
        protected string m_ItemsRoot = "";
        /// <summary>
        /// Password-based encryptor used for the database copy of the structure XML and for the
        /// separately encrypted local data section inside it.
        /// </summary>
        protected Encryption m_Encryptor = new Encryption();
        protected string m_attachedDocumentsFilter = "";
        /// <summary>
        /// Wraps stored local data so it has a single root element before parsing; replies from the
        /// service are checked against the literal tag instead.
        /// </summary>
        protected string m_returnStringStart = "<return>";
        protected string m_returnStringEnd = @"</return>";
        /// <summary>
        /// Serialises DeleteExam so the file, document and database deletes of one instance do not
        /// interleave.
        /// </summary>
        private readonly object m_structureLock = new object();
        /// <summary>
        /// Markers GetLocalDataNode uses to cut the encrypted local data out of the structure XML
        /// string.
        /// </summary>
        private readonly string m_LocalDataStartNode = "<localdata>";
        private readonly string m_LocalDataEndNode = "</localdata>";
        private string m_attachedDocumentStructureXml = "";
        protected static readonly string m_salt;
        /// <summary>
        /// Defaults to false; while false, both the single and bulk log writers return without
        /// touching the database.
        /// </summary>
        protected bool m_enableLogging;
        /// <summary>
        /// Set by SetUpExamForAdvDownload to tell the caller whether content still has to be
        /// downloaded for the keycode.
        /// </summary>
        public bool RequiresDownload;
        protected SecureClientCore.Web.IAssessmentService m_assessmentServiceWeb;
        protected SecureClientCore.Web.IAssessmentServiceResolver m_assessmentServiceResolver;
        /// <summary>
        /// Decrypted client structure, loaded by SetUpTokenAndExamInstanceForThisExam or
        /// StoreStructureXml; DownloadCandidateContents edits it (audio chunk ids) and writes it
        /// back encrypted, so it must be loaded before documents are downloaded.
        /// </summary>
        protected System.Xml.XmlDocument m_StructureXml;
        /// <summary>
        /// Backing field for ExamInstanceId; 0 means not yet known and makes the getter try the
        /// server lookup.
        /// </summary>
        protected int m_ExamInstanceId;
        protected string m_SecureClientStructureXMl;
        protected SecureClientCore.Web.IInvigilateService m_InvigilateServiceWeb;
        /// <summary>
        /// Encrypts the LocalData.xml copies written by StoreStructureXml and is handed to
        /// ExamItemPackager for item packages.
        /// </summary>
        protected StandardEncryption m_standardEncryption;
        //Logging
        protected readonly string m_processesLogPath;
        protected SecureClientCore.Utility.IConstants m_constants = null;
        protected SecureClientCore.Data.IData m_data = null;
        protected SecureClientCore.Utility.IAdvancedEncryptionKeyProvider m_advancedEncryptionKeyProvider;
        /// <summary>
        /// Optional controller; when set, a full download counts one extra progress unit and
        /// fetches styling before the items.
        /// </summary>
        protected SecureClientCore.StyleProfile.IStyleProfileController m_styleProfile = null;
        /// <summary>
        /// Fetches the CDN resources named by an item's requiresCdnResources node before the item
        /// itself is handled.
        /// </summary>
        protected SecureClientCore.CDNResources.ICDNResourceController _cdnResourceController;
        protected IExamMarkerController m_examMarkerController;
        protected ILogger m_logger;
        protected SecureClientCore.Data.FileStorage.IStorage m_storage;

        // Allow event logging from XML
        private static readonly string defaultServerLogEventsXMl = "<serverEvent eventType=\"{0}\">{1}</serverEvent>";
        /// <summary>
        /// Template for external tool events: {0} receives the numeric event type and {1} the
        /// response text inserted as is.
        /// </summary>
        private static readonly string defaultExternalToolLogEventsXMl = "<externalToolEvent eventType=\"{0}\">{1}</externalToolEvent>";

        // <t></t>otal units and <a></a>ctual units so far
        private const string m_ProgressStringTemplate = @"<return><downloadProgress total=""{0}"" actual=""{1}""/><keycode>{2}</keycode></return>";
        protected readonly SecureClientCore.CommandLineArgs.ICommandLineArgs m_commandLineArgs;
        protected readonly SecureClientCore.Data.Services.Documents.IDocumentsService _documentsService;
        /// <summary>
        /// Shared candidate token store read by the item, document, key and audio calls; the setup
        /// paths write it, while admin-console, log sync, download-log and upload calls use m_token
        /// instead.
        /// </summary>
        protected readonly ICandidateTokenStorage _candidateTokenStorage;
        protected readonly SecureClientCore.Utility.IEncryptionConstants m_encryptionConstants;
        /// <summary>
        /// Runs the item, document and audio download calls; each call site passes an error code
        /// and the value 10 along with the call.
        /// </summary>
        private readonly SecureClientCore.Utility.ExecutionWithRetries.IExecutionWithRetriesService _executionWithRetriesService;
        private bool _isDisposed;
        #endregion //Declarations

        #region Constructors
        /// <summary>
        /// With this constructor every injected service and readonly field stays null, and no
        /// folders are created or cleaned.
        /// </summary>
        public CLocalExamBase()
        {
        }

        /// <summary>
        /// Convenience overload that supplies a new Storage instance as the IStorage and forwards
        /// every other argument unchanged.
        /// </summary>
        public CLocalExamBase(SecureClientCore.Utility.IConstants constants, SecureClientCore.Web.IAssessmentService anAssessmentService, SecureClientCore.Web.IAssessmentServiceResolver anAssessmentServiceResolver, SecureClientCore.Data.IData aDataRef, ILogger logger, SecureClientCore.Web.IInvigilateService invigilateService, SecureClientCore.Utility.IHelperMethods helperMethods, SecureClientCore.CommandLineArgs.ICommandLineArgs commandLineArgs, SecureClientCore.Data.Services.Documents.IDocumentsService documentsService, ICandidateTokenStorage candidateTokenStorage, IExecutionWithRetriesService executionWithRetriesService, SecureClientCore.Utility.IAdvancedEncryptionKeyProvider advancedEncryptionKeyProvider, SecureClientCore.Utility.IEncryptionConstants encryptionConstants) : this(constants, anAssessmentService, anAssessmentServiceResolver, aDataRef, logger, invigilateService, new SecureClientCore.Data.FileStorage.Storage(), helperMethods, commandLineArgs, documentsService, candidateTokenStorage, executionWithRetriesService, advancedEncryptionKeyProvider, encryptionConstants)
        {
        }

        public CLocalExamBase(SecureClientCore.Utility.IConstants constants, SecureClientCore.Web.IAssessmentService anAssessmentService, SecureClientCore.Web.IAssessmentServiceResolver anAssessmentServiceResolver, SecureClientCore.Data.IData aDataRef, ILogger logger, SecureClientCore.Web.IInvigilateService invigilateService, SecureClientCore.Data.FileStorage.IStorage storage, SecureClientCore.Utility.IHelperMethods helperMethods, SecureClientCore.CommandLineArgs.ICommandLineArgs commandLineArgs, SecureClientCore.Data.Services.Documents.IDocumentsService documentsService, ICandidateTokenStorage candidateTokenStorage, IExecutionWithRetriesService executionWithRetriesService, SecureClientCore.Utility.IAdvancedEncryptionKeyProvider advancedEncryptionKeyProvider, SecureClientCore.Utility.IEncryptionConstants encryptionConstants)
        {
            m_helperMethods = helperMethods;

            m_constants = constants;
            m_assessmentServiceWeb = anAssessmentService;
            this.m_assessmentServiceResolver = anAssessmentServiceResolver;
            m_data = aDataRef;
            m_advancedEncryptionKeyProvider = advancedEncryptionKeyProvider;
            this.m_logger = logger;
            m_storage = storage;
            IsAdvDownload = false;
            // ENCRYPT_FLEX_CALLS configures the StandardEncryption used for LocalData.xml files
            // and item packaging.
            m_standardEncryption = new StandardEncryption(m_constants.ENCRYPT_FLEX_CALLS);
            // Process log folder is base directory + LOCAL_FILESTORAGE_PATH + Logs\, joined by
            // plain concatenation, so LOCAL_FILESTORAGE_PATH needs its own trailing separator for
            // a valid path.
            m_processesLogPath = AppDomain.CurrentDomain.BaseDirectory + m_constants.LOCAL_FILESTORAGE_PATH + @"Logs\";
            AttachedDocuments = null;
            ExamDownloadByPrecached = false;

            // Initialises the shared encryption lookup before this instance makes any Encrypt or
            // Decrypt call.
            Surpass.Common.Encryption.EncryptionLookup.Initialise();

            //Setup folders
            if (!this.m_constants.UNIFIED_CLIENT_MODE)
            {
                // Outside unified-client mode the local store is created here and emptied a few
                // lines below, so each constructed instance starts without leftover exam folders
                // or files from earlier runs.
                this.SetupLocalFileStore();
            }

            m_InvigilateServiceWeb = invigilateService;

            if (!this.m_constants.UNIFIED_CLIENT_MODE)
            {
                // Wipes everything under local storage; it runs before m_commandLineArgs and the
                // later services are assigned, so these setup methods cannot depend on them.
                this.CleanExamsDirectoryOnstart();
            }

            m_commandLineArgs = commandLineArgs;
            _documentsService = documentsService;
            m_encryptionConstants = encryptionConstants;
            _candidateTokenStorage = candidateTokenStorage;
            _executionWithRetriesService = executionWithRetriesService;
        }
        #endregion

        /// <summary>
        /// Creates the local storage folder, including missing parent folders, when it does not
        /// exist yet; existing content is left in place.
        /// </summary>
        public void SetupLocalFileStore()
        {
            if (!Directory.Exists(m_helperMethods.GetLocalStoragePath()))
            {
                Directory.CreateDirectory(m_helperMethods.GetLocalStoragePath());
            }
        }

        /// <summary>
        /// Deletes every subfolder recursively and then every file directly in local storage. The
        /// first failure is logged as a warning and ends the loop, so later entries stay on disk
        /// and no exception reaches the constructor.
        /// </summary>
        public void CleanExamsDirectoryOnstart()
        {
            try
            {
                var di = new DirectoryInfo(m_helperMethods.GetLocalStoragePath());

                DirectoryInfo[] subfolders;
                int z;

                subfolders = di.GetDirectories();

                for (z = 0; z < subfolders.Length; z++)
                {
                    subfolders[z].Delete(true);
                }

                System.IO.FileInfo[] files;
                files = di.GetFiles();
                for (z = 0; z < files.Length; z++)
                {
                    files[z].Delete();
                }
            }
            catch (Exception ex)
            {
                m_logger.LogWarning(ex.Message, "CleanExamsDirectoryOnstart");
            }
        }

        /// <summary>
        /// Ends the process with the given id and waits for it to exit. A process that has already
        /// exited is only waited on. Any failure, such as no running process with that id, is
        /// logged rather than thrown.
        /// </summary>
        public virtual void KillProcess(int processId)
        {
            try
            {
                var process = Process.GetProcessById(processId);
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
                m_logger.LogException(ex, "KillProcess");
            }
        }


        /// <summary>
        /// Refresh updates the wrapper's state before HasExited is read; an exited process returns
        /// without Close, while a live one is killed, awaited and closed. Failures are logged only.
        /// </summary>
        public void KillProcess(IProcess process)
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
                m_logger.LogException(ex, "KillProcess(ZALNOLIAProcessMonitor.ZALNOLIAProcess aProcess)", "x001Local");
            }
        }

        /// <summary>
        /// Loads a keycode already stored in the local database: decrypts its client structure into
        /// m_StructureXml, records keycode, token (also in the shared token store) and exam state,
        /// parses the instance id from the local data and loads candidate and exam names. Returns
        /// false when the keycode has no row or any XML fails to parse; other exceptions reach the
        /// caller, and fields set before a failure keep their new values.
        /// </summary>
        public bool SetUpTokenAndExamInstanceForThisExam(string keycode, string token)
        {
            bool exists = false;
            string unencryptedXml;
            int examStateCode;
            StringBuilder xmlData;
            try
            {
                DataTable tableExam = m_data.ValidateKeyCode(keycode);
                if (tableExam.Rows.Count > 0)
                {
                    string encryptedClientStructureXml = tableExam.Rows[0]["ClientStructureXml"].ToString();
                    unencryptedXml = tableExam.Rows[0]["LocalDataXml"].ToString();
                    bool.TryParse(tableExam.Rows[0]["CacheMode"].ToString(), out bool restricted);
                    int.TryParse(tableExam.Rows[0]["ExamStateCode"].ToString(), out examStateCode);
                    m_StructureXml = new XmlDocument();
             
                    // The decrypted text must be well-formed XML; a parse failure is caught below
                    // and yields false.
                    m_StructureXml.LoadXml(m_Encryptor.Decrypt(encryptedClientStructureXml, m_EncryptionPasswordForLocalData, false));
                    m_keycode = keycode;
                    m_token = token;

                    _candidateTokenStorage.Token = token;

                    m_examCacheMode = examStateCode;
                    // Local data is stored as a bare localdata fragment; wrapping it in the return
                    // tags gives the path return/localdata/examInstanceId. Non-numeric text leaves
                    // the id at 0, and a missing node throws NullReferenceException, which is not
                    // caught here.
                    xmlData = new StringBuilder();
                    xmlData.Append(m_returnStringStart);
                    xmlData.Append(unencryptedXml);
                    xmlData.Append(m_returnStringEnd);
                    var localData = new XmlDocument();
                    localData.LoadXml(xmlData.ToString());
                    int.TryParse(localData.SelectSingleNode("return/localdata/examInstanceId").InnerText, out m_ExamInstanceId);

                    m_data.GetCandidateInfo(m_keycode, out m_examName, out m_qualificationName, out m_candidateName);

                    exists = true;
                }
            }
            catch (XmlException ex)
            {
                m_logger.LogCriticalError(ex.Message, "SetupLocalFileStore", "SetUpTokenAndExamInstanceForThisExam");
            }

            return exists;
        }

        /// <summary>
        /// Public entry for a full download: refuses to start when offline, then runs
        /// DownloadExamItemsAndCandidateDocuments. A CCoreException is logged and rethrown with the
        /// same error code and inner exception.
        /// </summary>
        public void DownloadExam(string username, bool isPrecacheMode, bool htmlDelivery)
        {
            try
            {
                if (SecureClientCore.Utility.CConnection.GetInstance().IsConnected)
                {
                    DownloadExamItemsAndCandidateDocuments(username, isPrecacheMode, htmlDelivery);
                }
                else
                {
                    throw new CCoreException(EErrorCodes.NoInetConnectionAvailable);
                }
            }
            catch (CCoreException ex)
            {
                m_logger.LogException(ex, "DownloadExam");
                throw new CCoreException(ex.InnerException, (EErrorCodes)ex.ErrorCode);
            }
        }

        /// <summary>
        /// Raises ReportProgress with the filled template wrapped by BuildSuccessfulResult; for
        /// example total 6, current 2 and keycode ABC give &lt;return&gt;&lt;downloadProgress
        /// total="6" actual="2"/&gt;&lt;keycode&gt;ABC&lt;/keycode&gt;&lt;/return&gt;. Nothing is
        /// sent during an admin-console download.
        /// </summary>
        public void ReportDownloadProgress(long total, long current)
        {
            var returnString = new StringBuilder();
            if (!IsAdvDownload)
            {
                returnString.AppendFormat(m_ProgressStringTemplate, total, current, m_keycode);
                ReportProgress(m_helperMethods.BuildSuccessfulResult(returnString.ToString()));
            }
        }

        /// <summary>
        /// Builds the candidate documents zip for the current instance and caches both the
        /// describing XML (AttachedDocumentStructureXml) and the bytes (AttachedDocuments) for
        /// StoreFailedUploadForExamSession to send. The filter is copied only when a document
        /// collection was created.
        /// </summary>
        public void BuildAttachedDocumentsZip()
        {
            byte[] zippedDocTemp;
            string myAttachedDocumentStructureXml;
            UploadDocumentsCollection uploadDocuments = null;

            zippedDocTemp = null;

            myAttachedDocumentStructureXml = SetUploadedDocument(ref uploadDocuments, ref zippedDocTemp);

            m_attachedDocumentStructureXml = myAttachedDocumentStructureXml;
            AttachedDocuments = zippedDocTemp;

            if (uploadDocuments is object)
            {
                m_attachedDocumentsFilter = uploadDocuments.Filter;
            }
        }

        /// <summary>
        /// Sends the encrypted structure plus any candidate documents to the invigilation service
        /// for a failed upload. Returns an empty string when no structure is stored for the keycode
        /// and throws when offline. An already built zip with return XML is reused; otherwise one
        /// is built, and if that still gives no return XML or no bytes, the structure is sent with
        /// empty document XML and null bytes.
        /// </summary>
        public string StoreFailedUploadForExamSession()
        {
            string structureXml = m_data.GetEncryptedStructureXml(m_keycode);

            string returnString = "";
            if (string.IsNullOrEmpty(structureXml))
            {
                return returnString;
            }

            if (!SecureClientCore.Utility.CConnection.GetInstance().IsConnected)
            {
                m_logger.LogCriticalError(returnString, "StoreFailedUploadForExamSession()");
                throw new CCoreException(EErrorCodes.NoUnsentCandidateResponseExist);
            }

            if (AttachedDocumentStructureXml.StartsWith("<return>") && AttachedDocuments is object)
            {
                returnString = m_InvigilateServiceWeb.StoreFailedUploadForExamSession(m_token, m_ExamInstanceId, structureXml, AttachedDocumentStructureXml, AttachedDocuments);
                return returnString;
            }

            BuildAttachedDocumentsZip();

            if (AttachedDocumentStructureXml.StartsWith("<return>") && AttachedDocuments is object)
            {
                returnString = m_InvigilateServiceWeb.StoreFailedUploadForExamSession(m_token, m_ExamInstanceId, structureXml, AttachedDocumentStructureXml, AttachedDocuments);
            }
            else
            {
                returnString = m_InvigilateServiceWeb.StoreFailedUploadForExamSession(m_token, m_ExamInstanceId, structureXml, "", null);
            }

            return returnString;
        }

        /// <summary>
        /// Removes config.xml in the keycode folder and then the m_keycodeRoot working folder. IO
        /// errors are only logged, so DeleteExam carries on to its database deletes after them; any
        /// other error is logged with its inner message and rethrown as ExamNotDeleted.
        /// </summary>
        public void DeleteItems()
        {
            try
            {
                if (File.Exists(m_helperMethods.GetLocalStoragePath() + m_keycode + @"\config.xml"))
                {
                    File.Delete(m_helperMethods.GetLocalStoragePath() + m_keycode + @"\config.xml");
                }
                if (Directory.Exists(m_keycodeRoot))
                {
                    Directory.Delete(m_keycodeRoot, true);
                }
            }
            catch (IOException ex)
            {
                var message = ex.Message;
                if (ex.InnerException is object)
                {
                    message += ex.InnerException.Message;
                }

                m_logger.LogCriticalError(message, "DeleteItems()");
            }
            catch (Exception ex)
            {
                var message = ex.Message;
                if (ex.InnerException is object)
                {
                    message += ex.InnerException.Message;
                }

                m_logger.LogCriticalError(message, "DeleteItems()");
                throw new CCoreException(EErrorCodes.ExamNotDeleted);
            }
        }

        /// <summary>
        /// Prepares a keycode from the admin console: validates it online with a salted hash,
        /// optionally syncs client information, reads the instance token, exam state, paged exam
        /// model and schedule nodes from the reply, and then uses the local confirmation row to
        /// decide whether to insert the exam and store its script. Returns the validation XML.
        /// Missing required nodes throw ExamLoadError or ExamDownloadError, and XML parse failures
        /// become ExamDownloadError.
        /// </summary>
        public string SetUpExamForAdvDownload(string keycode, string token, string examInstanceId, string clientInformation)
        {
            m_examCacheMode = 0;
            m_token = token;
            m_keycode = keycode;
            m_keycodeRoot = m_helperMethods.GetLocalStoragePath() + m_keycode;
            m_ItemsRoot = m_keycodeRoot + @"\" + m_constants.LOCAL_FILESTORAGE_PATH_FOR_ITEMS;
            // Clears leftover unpacked items before this keycode's download reuses the folder.
            m_storage.CleanItemDirectory(m_ItemsRoot);
            m_ExamInstanceId = -1;
            int.TryParse(examInstanceId, out m_ExamInstanceId);
            if (m_ExamInstanceId == -1)
            {
                throw new CCoreException(EErrorCodes.InvalidExamInstanceId);
            }

            //validate Keycode
            string structureXml = "";
            try
            {
                if (SecureClientCore.Utility.CConnection.GetInstance().IsConnected)
                {
                    // Token is the salted hash of the instance id text followed by the keycode, so
                    // id "42" with keycode "ABC" hashes "42ABC".
                    string tokenString = m_helperMethods.HashStringUTF8(string.Concat(examInstanceId, m_keycode), m_salt);
                    structureXml = m_assessmentServiceResolver.GetByKeycode(m_keycode).ValidateKeycodeForSecureClientAdminConsole(m_keycode, m_ExamInstanceId, m_token, tokenString);
                    if (!structureXml.StartsWith("<return>"))
                    {
                        // Takes the text between <error_desc> and </error_desc>; 12 is the opening
                        // tag's length. For <error><error_desc>Bad</error_desc></error> the start
                        // is 7+12=19 and the length 22-7-12=3, giving Bad. A reply without these
                        // tags makes Substring throw ArgumentOutOfRangeException, which passes to
                        // the caller.
                        throw new CCoreException(structureXml.Substring(structureXml.IndexOf("<error_desc>") + 12, structureXml.IndexOf("</error_desc>") - structureXml.IndexOf("<error_desc>") - 12), EErrorCodes.ExamLoadError);
                    }
                    if (clientInformation is object)
                    {
                        var results = m_assessmentServiceResolver.GetByKeycode(m_keycode).SynchroniseClientInfo(m_token, m_ExamInstanceId, clientInformation);
                        if (!results.StartsWith("<return>"))
                        {
                            throw new CCoreException(EErrorCodes.ExamLoadError);
                        }
                    }
                }
                else
                {
                    throw new CCoreException(EErrorCodes.NoInetConnectionAvailable);
                }

                var structureXmlXDoc = new XmlDocument();
                structureXmlXDoc.LoadXml(structureXml);
                // The instance token from the validation reply becomes the shared candidate token,
                // while m_token keeps the token passed in.
                var tokenNode = structureXmlXDoc.SelectSingleNode("return/ExamInstanceToken");
                if (tokenNode is null)
                {
                    m_logger.LogCriticalError("Exam loaded but exam token node doesn't exist, so can't see paged exams..", "SetUpExamForAdvDownload", "method 12");
                    throw new CCoreException(EErrorCodes.ExamLoadError);
                }

                _candidateTokenStorage.Token = tokenNode.InnerText;

                string examStateString = "";
                var examStateStringNode = structureXmlXDoc.SelectSingleNode("return/ExamState");
                if (examStateStringNode is null)
                {
                    m_logger.LogCriticalError("Exam loaded but exam state node doesn't exist.", "SetUpExamForAdvDownload", "method 12");
                    throw new CCoreException(EErrorCodes.ExamLoadError);
                }
                else
                {
                    // The node's OuterXml, tags included, is what InsertExam receives; the same
                    // holds for the paged model and schedule nodes below.
                    examStateString = examStateStringNode.OuterXml;
                }

                string pagedExamInstancesStructureXml = "";
                var pagedExamInstanceStructureNode = structureXmlXDoc.SelectSingleNode("return/PagedExamModel");
                if (pagedExamInstanceStructureNode is null)
                {
                    m_logger.LogCriticalError("Exam loaded but paged exam model structure node doesn't exist, so can't see paged exams..", "SetUpExamForAdvDownload", "method 12");
                    throw new CCoreException(EErrorCodes.ExamLoadError);
                }
                else
                {
                    pagedExamInstancesStructureXml = pagedExamInstanceStructureNode.OuterXml;
                }

                string examScheduleDeliveryAttemptString = "";
                var examScheduleDeliveryAttemptNode = structureXmlXDoc.SelectSingleNode("return/ExamScheduleAndDelieryAttempt");
                if (examScheduleDeliveryAttemptNode is null)
                {
                    m_logger.LogCriticalError("Exam loaded but exam schedule and delivery attempt node doesn't exist, so can't dertermine whether to cache base on paged exam model type and routing strategy.", "SetUpExamForAdvDownload", "method 12");
                    throw new CCoreException(EErrorCodes.ExamDownloadError);
                }
                else
                {
                    examScheduleDeliveryAttemptString = examScheduleDeliveryAttemptNode.OuterXml;
                }

                //get confirmation xml
                var examConfirmationXml = m_data.CheckExamExists(m_keycode);
                // With no local row these defaults stay: state -1, not read-only, no cached paged
                // exams.
                bool confirmationReadOnly = false;
                int confirmationState = -1;
                bool cachedPagedExams = false;
                if (examConfirmationXml.Rows.Count > 0)
                {
                    bool.TryParse(examConfirmationXml.Rows[0]["ReadOnly"].ToString(), out confirmationReadOnly);
                    int.TryParse(examConfirmationXml.Rows[0]["ExamStateCode"].ToString(), out confirmationState);
                    bool.TryParse(examConfirmationXml.Rows[0]["CachedPagedExams"].ToString(), out cachedPagedExams);
                }

                bool downloadExamContent = false;
                // Non-short-circuit | evaluates all three; content is needed unless a stored row
                // is read-only and already has cached paged exams.
                if (confirmationState == -1 | confirmationReadOnly == false | cachedPagedExams == false)
                {
                    downloadExamContent = true;
                }

                if (downloadExamContent)
                {
                    // Only a keycode with no local row (state -1, not read-only) is inserted and
                    // has its exam script fetched and stored; a script reply that does not start
                    // with <return> is skipped without error.
                    if (confirmationState == -1 & confirmationReadOnly == false)
                    {
                        m_data.InsertExam(m_keycode, examStateString, m_examCacheMode, pagedExamInstancesStructureXml, examScheduleDeliveryAttemptString);
                        
                        if (SecureClientCore.Utility.CConnection.GetInstance().IsConnected)
                        {
                            // The script request hashes just the instance id text, unlike the
                            // id-plus-keycode hash used for validation.
                            string examTokenString = m_helperMethods.HashStringUTF8(examInstanceId, m_salt);
                            string examStructureXml = m_assessmentServiceResolver.GetByKeycode(m_keycode).GetExamScriptForSecureClient(token, m_ExamInstanceId, examTokenString);
                            if (examStructureXml.StartsWith("<return>"))
                            {
                                StoreStructureXml(examStructureXml, false);
                            }
                        }
                        else
                        {
                            throw new CCoreException(EErrorCodes.NoInetConnectionAvailable);
                        }

                        // After the insert the admin panel refresh is raised; a new row has no
                        // cached pages, so the caller is told content must be downloaded.
                        OnRaiseAdminPanelRefreshCall();
                        if (!cachedPagedExams)
                        {
                            IsAdvDownload = true;
                            RequiresDownload = true;
                        }
                    }

                    // An existing row that already has cached paged exams needs no content
                    // download.
                    if (cachedPagedExams && confirmationState != -1)
                    {
                        IsAdvDownload = true;
                        RequiresDownload = false;
                        ReportDownloadProgress(0, 0);
                    }
                }
                else
                {
                    // Read-only row with cached paged exams: nothing to download.
                    IsAdvDownload = true;
                    RequiresDownload = false;
                    ReportDownloadProgress(0, 0);
                }

                return structureXml;
            }
            catch (XmlException ex)
            {
                m_logger.LogCriticalError(ex.Message, "SetUpExamForAdvDownload()");
                throw new CCoreException(ex.InnerException, EErrorCodes.ExamDownloadError);
            }
        }

        /// <summary>
        /// Builds a log record for the current instance id, which may call the server through the
        /// ExamInstanceId getter, and passes it to the filtering overload below.
        /// </summary>
        public virtual void SetCandidateInteractionResponseInLogs(string responseArgs, EFlashCommunicationTypes communicationType, bool isUserNavigation = false)
        {
            SetCandidateInteractionResponseInLogs(new CandidateInteractionLogs(ExamInstanceId, responseArgs, communicationType));
        }

        public void SetCandidateInteractionResponseInLogs(string itemId, EExamLogEventTypeArgs eventType, string dataXml, EFlashCommunicationTypes communicationType)
        {
            SetCandidateInteractionResponseInLogs(new CandidateInteractionLogs(ExamInstanceId, itemId, dataXml, eventType, communicationType));
        }

        /// <summary>
        /// Bulk path: rows go straight to BulkInsertNewLogEntries without the duplicate and
        /// event-type checks of the single-entry path.
        /// </summary>
        public void BulkSetCandidateInteractionResponseInLogs(List<CandidateInteractionLogsEntry> logEntries)
        {
            BulkSetCandidateInteractionsResponseInLogs(logEntries);
        }

        /// <summary>
        /// Pushes every dirty log row to the central service in one call when online. All
        /// exceptions are logged and none are thrown to the caller.
        /// </summary>
        public void SyncSecureClientLogsToCentral()
        {
            try
            {
                DataTable dtSerrverSyncEntries = m_data.GetAllEntriesDirty();
                if (dtSerrverSyncEntries.Rows.Count == 0)
                    return;

                bool isConnected = SecureClientCore.Utility.CConnection.GetInstance().IsConnected;

                if (isConnected)
                {
                    StringBuilder logResponseKeys = new StringBuilder();

                    // Fills logResponseKeys with the ids of exactly the rows being sent while
                    // building the request XML.
                    string logEntries = FormatSynLogsDataXml(dtSerrverSyncEntries, logResponseKeys);

                    string serverResponse = null;
                    serverResponse = m_assessmentServiceResolver.GetByKeycode(Keycode).SyncSecureClientLogsWithSecureAssessCentral(m_token, logEntries);

                    XmlDocument xmlResponseDoc = new XmlDocument();
                    if (serverResponse != null)
                    {
                        xmlResponseDoc.LoadXml(serverResponse);
                    }

                    // A return/exception node anywhere in the reply is treated as failure; nothing
                    // is marked, so the same rows are sent again on the next sync.
                    if (xmlResponseDoc.SelectSingleNode("//return/exception") != null)
                    {
                        m_logger.LogCriticalError(xmlResponseDoc.OuterXml, "Secureclient.SyncSecureClientLogsToCentral", "SyncSecureClientLogsToCentral");
                        return;
                    }

                    string completeResponseLog = logResponseKeys.ToString();

                    // Marking and clearing both use the same id list, so rows added after the
                    // query stay dirty for the next sync.
                    m_data.MarkEntriesAsNotDirty(completeResponseLog);
                    m_data.ClearAllNotDirtyEntries(completeResponseLog);
                }
                else
                {
                    m_logger.LogDebugEvent("SyncSecureClientLogsToCentral: no connection available, logs not synchronised");
                }
            }
            catch (Exception ex)
            {
                m_logger.LogCriticalError(ex.Message, "SyncSecureClientLogsToCentral", "SyncSecureClientLogsToCentral");
            }
        }

        /// <summary>
        /// Turns each dirty row into a CandidateInteractionLogsEntry and serialises the list as the
        /// request XML. As a side result it writes the row ids as a comma list, so rows 5, 6 and 9
        /// give &lt;logs&gt;5,6,9&lt;/logs&gt;. Id, ExamSessionId and EventType must be integers or
        /// int.Parse throws; TimeStamp is formatted to millisecond precision.
        /// </summary>
        private static string FormatSynLogsDataXml(DataTable dtSerrverSyncEntries, StringBuilder logResponseKeys)
        {
            CandidateInteractionLogsStorage storage = new CandidateInteractionLogsStorage();
            storage.LogEntries = new List<CandidateInteractionLogsEntry>();


            logResponseKeys.Append("<logs>");
 
            foreach (DataRow dr in dtSerrverSyncEntries.Rows)
            {

                CandidateInteractionLogsEntry entry = new CandidateInteractionLogsEntry();

                int rowsid = int.Parse(dr["Id"].ToString());

                entry.Id = rowsid;

                entry.ExamSessionId = int.Parse(dr["ExamSessionId"].ToString());

                var itemIdObj = dr["ItemId"];
                // A database null arrives as DBNull.Value rather than null, so it passes this
                // check and becomes an empty string.
                if (!(itemIdObj is null))
                {
                    entry.ItemId = itemIdObj.ToString();
                }

                entry.ExamLogEventType = int.Parse(dr["EventType"].ToString());

                var data = dr["Data"];
                if (!(data is null))
                {
                    entry.Data = data.ToString();
                }
                
                entry.TimeStamp = Convert.ToDateTime(dr["TimeStamp"]).ToString("yyyy-MM-ddTHH:mm:ss.fff");


                storage.LogEntries.Add(entry);

                logResponseKeys.Append(rowsid);

                // Appends a comma after every id except the last row's.
                if (dtSerrverSyncEntries.Rows.IndexOf(dr) < dtSerrverSyncEntries.Rows.Count - 1)
                {
                    logResponseKeys.Append(",");
                }
            }


            logResponseKeys.Append("</logs>");


            return XmlHelper.SerializeToXml(storage);
        }

        /// <summary>
        /// Filtering write of one log record: returns at once when logging is disabled or the event
        /// type is the enum default. Exceptions are logged, CCoreException as an error and others
        /// as critical, and never reach the caller.
        /// </summary>
        protected void SetCandidateInteractionResponseInLogs(CandidateInteractionLogs candidateInteractionLog)
        {
            try
            {
                if (!m_enableLogging)
                {
                    return;
                }

                if (candidateInteractionLog.ExamLogEventType == default(EExamLogEventTypeArgs))
                {
                    return;
                }

                // Consecutive duplicates of the last submitted XML are not inserted, and event
                // type 25 is never inserted.
                if (!CandidateInteractionLogsHandler.IsLastSubmittedXMLSameAsPrevious(candidateInteractionLog) && candidateInteractionLog.EventType != 25)
                {
                    m_data.InsertNewLogEntry(candidateInteractionLog.ExamSessionId, candidateInteractionLog.ItemId, candidateInteractionLog.EventType, candidateInteractionLog.Data);
                }

                // The sync runs after every call that passes the two early returns, whether or not
                // a row was inserted.
                if (CandidateInteractionLogsHandler.SyncLocalLogsToCentral)
                {
                    SyncSecureClientLogsToCentral();
                }
            }
            catch (CCoreException ex)
            {
                m_logger.LogError(ex.Message, "SetCandidateInteractionResponseInLogs(CandidateInteractionLogs candidateInteractionLog)");
            }
            catch (Exception ex)
            {
                m_logger.LogCriticalError(ex.Message, "SetCandidateInteractionResponseInLogs(CandidateInteractionLogs candidateInteractionLog)");
            }

        }

        /// <summary>
        /// Inserts all entries in one call and then syncs when the handler flag is set; does
        /// nothing while logging is disabled.
        /// </summary>
        private void BulkSetCandidateInteractionsResponseInLogs(IEnumerable<CandidateInteractionLogsEntry> logEntries)
        {
            try
            {
                if (m_enableLogging)
                {
                    m_data.BulkInsertNewLogEntries(logEntries);
                    if (CandidateInteractionLogsHandler.SyncLocalLogsToCentral)
                    {
                        SyncSecureClientLogsToCentral();
                    }
                }
            }
            catch (CCoreException ex)
            {
                m_logger.LogError(ex.Message, "BulkSetCandidateInteractionResponseInLogs(IEnumerable<CandidateInteractionLogsEntry> logEntries)");
            }
            catch (Exception ex)
            {
                m_logger.LogCriticalError(ex.Message, "BulkSetCandidateInteractionResponseInLogs(IEnumerable<CandidateInteractionLogsEntry> logEntries)");
            }
        }

        /// <summary>
        /// Wraps the server reply in CDATA so markup in it does not break the event XML; parsing
        /// the enum's own name returns the same value, cast to its number. A type with value 3
        /// gives &lt;serverEvent
        /// eventType="3"&gt;&lt;response&gt;&lt;![CDATA[...]]&gt;&lt;/response&gt;&lt;/serverEvent&gt;.
        /// </summary>
        public void SetupServerMessageLogsEvent(string reposne, EExamLogEventTypeArgs type)
        {
            var logResponseText = string.Format(@"<response><![CDATA[{0}]]></response>", reposne);
            var xmlToLog = string.Format(defaultServerLogEventsXMl, (int)Enum.Parse(typeof(EExamLogEventTypeArgs), type.ToString()), logResponseText);

            SetCandidateInteractionResponseInLogs(xmlToLog, EFlashCommunicationTypes.MainCommunication, false);
        }

        /// <summary>
        /// Like the server variant, but the response goes into an externalToolEvent element without
        /// a CDATA wrapper and is logged as external communication.
        /// </summary>
        public void SetUpUserInteractionLogEvent(string response, EExamLogEventTypeArgs type)
        {
            var xmlToLog = string.Format(defaultExternalToolLogEventsXMl, (int)Enum.Parse(typeof(EExamLogEventTypeArgs), type.ToString()), response);
            SetCandidateInteractionResponseInLogs(xmlToLog, EFlashCommunicationTypes.ExternalCommunication, false);

        }

        /// <summary>
        /// Removes the exam under m_structureLock in this order: working files (DeleteItems),
        /// stored documents, the exam row, then its item links with an empty id array. Every
        /// failure, IO or otherwise, is logged with any inner message and rethrown as
        /// ExamNotDeleted.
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
                    m_data.DeleteExamItems(m_keycode, new string[0]);
                }
            }
            catch (IOException ex)
            {
                var message = ex.Message;
                if (ex.InnerException is object)
                {
                    message += ex.InnerException.Message;
                }

                m_logger.LogCriticalError(message, "DeleteExam");
                throw new CCoreException(EErrorCodes.ExamNotDeleted);
            }
            catch (Exception ex)
            {
                var message = ex.Message;
                if (ex.InnerException is object)
                {
                    message += ex.InnerException.Message;
                }

                m_logger.LogCriticalError(message, "DeleteExam");
                throw new CCoreException(EErrorCodes.ExamNotDeleted);
            }
        }

        /// <summary>
        /// Validates the keycode with a salted hash of the keycode alone. A &lt;return&gt; reply
        /// supplies the token and instance id, setting both fields and the shared token store; an
        /// ExamInProgress error code marks the exam InProgress locally; any other reply is logged.
        /// An empty stored token afterwards is logged as a communication problem.
        /// </summary>
        protected void SetTokenAndExamInstanceIdFromServer()
        {
            var tokenString = m_helperMethods.HashStringUTF8(Keycode, m_salt);

            var results = m_assessmentServiceResolver.GetByKeycode(Keycode).ValidateKeycode(Keycode, tokenString, false);

            if (results.StartsWith("<return>"))
            {
                var resultsDocument = new XmlDocument();
                resultsDocument.LoadXml(results);
                m_token = resultsDocument.SelectSingleNode("data/token").InnerText;
                _candidateTokenStorage.Token = m_token;
                ExamInstanceId = int.Parse(resultsDocument.SelectSingleNode("data/examInstanceId").InnerText);
            }
            else if (results.StartsWith("<error_code>" + ((int)EErrorCodes.ExamInProgress).ToString() + "</error_code>"))
            {
                //if has exam control see if inprogress
                m_data.SetExamState(Keycode, SecureClientCore.Model.Keycode.ExamState.InProgress);
            }
            else
            {
                m_logger.LogDebugEvent("SetTokenAndExamInstanceIdFromServer()" + results);
                m_logger.LogCriticalError("Failed to Setup Exam", "SetTokenAndExamInstanceIdFromServer");
            }

            if (_candidateTokenStorage.Token == "")
            {
                m_logger.LogDebugEvent("Could not Communicate with the Webservice - Proxy is causing problems get valid token");
            }
        }

        /// <summary>
        /// Saves a structure reply and writes LocalData.xml for the keycode, returning that file's
        /// path. A stored row that is known, read-only and has cached paged exams keeps its
        /// database copy unless forceUpdate is true, and its stored structure is re-encrypted to
        /// the file instead. Otherwise the reply is decrypted, checked and inserted. XML errors and
        /// every other failure become SettingsFileNotSaved.
        /// </summary>
        protected string StoreStructureXml(string structureXml, bool forceUpdate = false)
        {
            try
            {
                // The old file is deleted first, so the append-mode writers below always start a
                // fresh file.
                if (File.Exists(m_helperMethods.GetLocalStoragePath() + m_keycode + @"\LocalData.xml"))
                {
                    File.Delete(m_helperMethods.GetLocalStoragePath() + m_keycode + @"\LocalData.xml");
                }

                // We will not overwrite the XML if it already exists, unless forceUpdate is set to true
                // If forceUpdate is true, this is an explicit call which should definitely replace the structure xml.
                bool writeXml = true;
                int examCacheMode = -1;
                bool confirmationReadOnly = false;
                bool cachedPagedExams = false;

                //get confirmation xml
                var examConfirmationXml = m_data.CheckExamExists(m_keycode);
                if (examConfirmationXml.Rows.Count > 0)
                {
                    int.TryParse(examConfirmationXml.Rows[0]["ExamStateCode"].ToString(), out examCacheMode);
                    bool.TryParse(examConfirmationXml.Rows[0]["ReadOnly"].ToString(), out confirmationReadOnly);
                    bool.TryParse(examConfirmationXml.Rows[0]["CachedPagedExams"].ToString(), out cachedPagedExams);
                }

                // Non-short-circuit &: all three conditions must hold for the existing copy to be
                // kept.
                if (examCacheMode != -1 & confirmationReadOnly & cachedPagedExams)
                {
                    writeXml = false;
                }

                if (writeXml | forceUpdate)
                {
                    var structureXmlString = new XmlDocument();
                    structureXmlString.LoadXml(structureXml);

                    // The reply's text content is the encrypted structure; it is decrypted with
                    // the local-data password and kept both parsed and as a string.
                    string structureXmlEncrypted = structureXmlString.InnerText;
                    string decryptedStructureXml = m_Encryptor.Decrypt(structureXmlEncrypted, m_EncryptionPasswordForLocalData, true);
                    m_StructureXml = new XmlDocument();
                    m_StructureXml.LoadXml(decryptedStructureXml);
                    m_SecureClientStructureXMl = decryptedStructureXml;
                    // The local data section inside the structure is encrypted again on its own;
                    // GetLocalDataNode decrypts it so the nodes below can be read.
                    XmlNode localDataNode = GetLocalDataNode(decryptedStructureXml);

                    //insert Encrypted Structure Xml to db
                    XmlNode node = localDataNode.SelectSingleNode("//workstationExpiryDateTime");
                    if (node is null)
                    {
                        m_logger.LogCriticalError("Exam Workstation Expiry Date Time doesnt exist:" + localDataNode.OuterXml, "StoreStructureXml()");
                        throw new CCoreException(EErrorCodes.InvalidExamDuration);
                    }
                    int duration = -1;
                    int.TryParse(node.InnerText, out duration);
                    if (duration == -1)
                    {
                        m_logger.LogCriticalError("Exam Workstation Expiry Date Time doesnt exist:" + localDataNode.OuterXml, "StoreStructureXml()");
                        throw new CCoreException(EErrorCodes.InvalidExamDuration);
                    }

                    XmlNode examStateNode = localDataNode.SelectSingleNode("//ExamState");
                    if (examStateNode is null)
                    {
                        m_logger.LogCriticalError("Exam Workstation Expiry Date Time doesnt exist:" + localDataNode.OuterXml, "StoreStructureXml()");
                        throw new CCoreException(EErrorCodes.InvalidExamStructureXml);
                    }

                    string examState = examStateNode.InnerText;

                    XmlNode examWorkstationExpiryDateTimeNode = localDataNode.SelectSingleNode("//workstationExpiryDateTime");
                    XmlNode examWorkstationDaysToAddNode = localDataNode.SelectSingleNode("//ExamScheduleAndDelieryAttempt");
                    // The schedule node's number is added to the expiry as days, so a node holding
                    // 2 moves the expiry 2 days later; a missing node adds none.
                    int examWorkstationDaysToAdd = 0;
                    if (examWorkstationExpiryDateTimeNode is null)
                    {
                        m_logger.LogCriticalError("Exam Workstation Expiry Date Time doesnt exist:" + localDataNode.OuterXml, "StoreStructureXml()");
                        throw new CCoreException(EErrorCodes.InvalidExamStructureXml);
                    }

                    if (!(examWorkstationDaysToAddNode is null))
                    {
                        int.TryParse(examWorkstationDaysToAddNode.InnerText, out examWorkstationDaysToAdd);
                    }

                    // DateTime.Parse uses the current culture; text it cannot read throws
                    // FormatException, caught below as SettingsFileNotSaved.
                    DateTime examWorkstationExpiryDateTime = DateTime.Parse(examWorkstationExpiryDateTimeNode.InnerText);
                    examWorkstationExpiryDateTime = examWorkstationExpiryDateTime.AddDays(examWorkstationDaysToAdd);

                    // The database keeps the encrypted form from the reply, while the file
                    // receives the decrypted structure re-encrypted with m_standardEncryption.
                    m_data.InsertStructureXml(m_keycode, structureXmlEncrypted, examState, duration, examWorkstationExpiryDateTime);
                    string encryptedStructureNew = m_standardEncryption.Encrypt(decryptedStructureXml);

                    using (var file = new StreamWriter(m_helperMethods.GetLocalStoragePath() + m_keycode + @"\LocalData.xml", true))
                    {
                        file.Write(encryptedStructureNew);
                    }
                }
                else
                {
                    // Reuses the stored structure; m_StructureXml is not reloaded on this path.
                    string decryptedStructureXml = m_data.GetDecryptedStructureXml(m_keycode);
                    m_SecureClientStructureXMl = decryptedStructureXml;
                    string encryptedStructure = m_standardEncryption.Encrypt(decryptedStructureXml);

                    using (var file = new StreamWriter(m_helperMethods.GetLocalStoragePath() + m_keycode + @"\LocalData.xml", true))
                    {
                        file.Write(encryptedStructure);
                    }
                }

                return m_helperMethods.GetLocalStoragePath() + m_keycode + @"\LocalData.xml";
            }
            catch (XmlException ex)
            {
                m_logger.LogCriticalError(ex.Message, "StoreStructureXml()");
                throw new CCoreException(ex.InnerException, EErrorCodes.SettingsFileNotSaved);
            }
            catch (Exception ex)
            {
                m_logger.LogCriticalError(ex.Message, "StoreStructureXml()");
                throw new CCoreException(EErrorCodes.SettingsFileNotSaved);
            }
        }

        /// <summary>
        /// Deletes the whole exam before reporting, so a failed download leaves no partial content;
        /// the report goes out through ReportProgress as a non-fatal result.
        /// </summary>
        protected void ReportErrorOnDownloadProgress(string message, int errorCode)
        {
            DeleteExam();
            ReportProgress(m_helperMethods.BuildNonFatalFullReturn(message, errorCode));
        }

        /// <summary>
        /// Copies the delegate to a local so an unsubscribe between the null check and the call
        /// cannot cause a NullReferenceException.
        /// </summary>
        protected void OnReportProgress(string value)
        {
            var handler = ReportProgress;
            if (handler is object)
            {
                handler(value);
            }
        }

        /// <summary>
        /// Same local-copy pattern as OnReportProgress; does nothing without subscribers.
        /// </summary>
        protected void OnRaiseAdminPanelRefreshCall()
        {
            var handler = RaiseAdminPanelRefreshCall;
            if (handler is object)
            {
                handler();
            }
        }


        protected XmlDocument GetLocalDataNode(string structureXmlString)
        {
            var storedXlmDoc = new XmlDocument();
            int start = structureXmlString.IndexOf(m_LocalDataStartNode);
            int end = structureXmlString.IndexOf(m_LocalDataEndNode);
            // The length works out to end - start + 12, so the cut runs from <localdata> through
            // the end of </localdata>. For <x><localdata>AB</localdata></x>: start 3, end 16,
            // length 25, giving <localdata>AB</localdata>, and stripping both tags leaves AB. Only
            // the first occurrence of each tag is used.
            string localDataString = structureXmlString.Substring(start, structureXmlString.Length - start - (structureXmlString.Length - end) + m_LocalDataEndNode.Length).Replace(m_LocalDataStartNode, "");
            localDataString = localDataString.Replace(m_LocalDataEndNode, "");

            // The decrypted text is rewrapped in localdata tags so it parses with a single root.
            storedXlmDoc.LoadXml(m_LocalDataStartNode + m_Encryptor.Decrypt(localDataString, m_EncryptionPasswordForLocalData, false) + m_LocalDataEndNode);
            return storedXlmDoc;
        }


        /// <summary>
        /// Clears only the read-only flag and keeps other attributes, so ReadOnly|Hidden becomes
        /// Hidden. A missing file is ignored and errors are logged.
        /// </summary>
        protected void RegainSecureFileAccess(string key)
        {
            try
            {
                var fileInfo = new System.IO.FileInfo(key);
                if (fileInfo.Exists)
                {
                    if (fileInfo.IsReadOnly)
                    {
                        File.SetAttributes(key, File.GetAttributes(key) & ~FileAttributes.ReadOnly);
                    }
                }
            }
            catch (Exception ex)
            {
                m_logger.LogException(ex, "RegainSecureFileAccess");
            }
        }

        protected string GenerateRandomPath()
        {
            // The 1 ms pause makes back-to-back calls less likely to share the millisecond used as
            // the seed.
            Thread.Sleep(1);
            DateTime time = DateTime.Now;
            var randomNumber = new Random(time.Millisecond);
            var randomSeg = new StringBuilder();
            // Next's upper bound is exclusive, so the path gets 1 to 12 segments.
            int randomer = randomNumber.Next(1, 13);
            int loop = 1;
            while (loop <= randomer)
            {
                var newGuid = Guid.NewGuid();
                string guid = newGuid.ToString();
                // A GUID string splits into five groups, and Next(0, 4) picks index 0 to 3, so the
                // 12-character last group is never chosen. Two segments give a shape like
                // aaaaaaaa\bbbb\ with a trailing backslash.
                int odd = randomNumber.Next(0, guid.Split('-').Length - 1);
                randomSeg.Append(guid.Split('-')[odd] + @"\");
                loop += 1;
            }

            return randomSeg.ToString();
        }

        /// <summary>
        /// Hook for derived classes; this base does nothing.
        /// </summary>
        public virtual void PrepareFileAttachItems(string keycode)
        {
        }

        #region Methodss

        /// <summary>
        /// Full download in a fixed order: item list, document list, item keys, optional styling,
        /// items, then documents. totalItems is items + documents + 1 for styling, so 3 items, 2
        /// documents and a style profile give 6, reported as 1 after styling, 2 to 4 for items and
        /// 5 to 6 for documents. IO failures become ExamNotSaved_FileExistsException,
        /// CCoreException keeps its code, and anything else becomes ExamDownloadError.
        /// </summary>
        protected void DownloadExamItemsAndCandidateDocuments(string username, bool isPrecacheMode = false, bool htmlDelivery = false)
        {
            try
            {
                int currentProgress = 0;
                XmlNodeList examItems = null;
                XmlNodeList candidateDocuments = null;
                int itemCount = DownloadExam(ref examItems, isPrecacheMode);

                int documentCount = DownloadDocuments(ref candidateDocuments);

                Dictionary<string, SecureString> examItemEncryptionKeys = DownloadEncryptionKeys(itemCount);

                int totalItems = itemCount + documentCount;

                if (m_styleProfile is object)
                {
                    totalItems += 1;

                    m_logger.LogEvent("Downloaded Exam and Item Styling");
                    m_styleProfile.DownloadStyleProfile(_candidateTokenStorage.Token, m_keycode, SecureAssessStyeProfileId, ItemBankStyleProfileId, ItemBankStyeProfileVersion);

                    currentProgress = 1;

                    ReportDownloadProgress(totalItems, currentProgress);

                    m_logger.LogEvent("Download progress of exam and item styling complete");
                }

                // currentProgress is passed by ref so document progress continues from the last
                // item's count.
                DownloadExamItems(username, examItems, ref currentProgress, totalItems, htmlDelivery, examItemEncryptionKeys);

                if (documentCount > 0)
                {
                    DownloadCandidateContents(candidateDocuments, currentProgress, totalItems, m_ExamInstanceId);
                }

                // The content-downloaded flag is only set after items and documents have both
                // finished.
                m_data.SetExamContentDownloadFlag(m_keycode, true);
                if (this.RaiseAdminPanelRefreshCall is object)
                    this.RaiseAdminPanelRefreshCall();
            }
            catch (IOException ex)
            {
                string message = ex.Message;
                if (ex.InnerException is object)
                {
                    message += ex.InnerException.Message;
                }

                m_logger.LogCriticalError(@"Method : DownloadExamItemsAndCandidateDocuments(). Unable to download exam with keycode : " + m_keycode + " . \r\n" + message, "DownloadExamItemsAndCandidateDocuments");
                throw new CCoreException(EErrorCodes.ExamNotSaved_FileExistsException);
            }
            catch (CCoreException ex)
            {
                m_logger.LogException(ex, "DownloadExamItemsAndCandidateDocuments");
                throw new CCoreException(ex.InnerException, (EErrorCodes)ex.ErrorCode);
            }
            catch (Exception ex)
            {
                m_logger.LogException(ex, "DownloadExamItemsAndCandidateDocuments");
                throw new CCoreException(ex.Message, EErrorCodes.ExamDownloadError);
            }
            finally
            {
                // The keycode working folder is removed on success and failure alike.
                if (Directory.Exists(m_keycodeRoot))
                {
                    Directory.Delete(m_keycodeRoot, true);
                }
            }
        }

        /// <summary>
        /// Downloads, re-keys and stores every item not already held locally, links each item to
        /// this keycode and reports progress per item. Failures log an ERROR event and are rethrown
        /// as CCoreException. The finally block removes the working folder and sends the list of
        /// downloaded items to the service log.
        /// </summary>
        private void DownloadExamItems(string username, XmlNodeList examItems, ref int currentProgress, int totalItems, bool htmlDelivery, Dictionary<string, SecureString> examItemEncryptionKeys)
        {
            SecureString advancedEncryptionKey;

            DownloadedItemsLogMessage downloadlog = new DownloadedItemsLogMessage();
            try
            {
                m_data.SetDefaultDistributionMethod();
                foreach (XmlNode examItemNode in examItems)
                {
                    currentProgress += 1;
                    string myItemId = "";

                    int myItemVersion = -1;

                    // A missing id or version node stops the whole download with its own error
                    // code.
                    var itemIdNode = examItemNode.SelectSingleNode("id");
                    if (itemIdNode is null)
                    {
                        throw new CCoreException(EErrorCodes.ErrorParsingItemIdOrVersion);
                    }

                    myItemId = itemIdNode.InnerText;

                    var itemVersionNode = examItemNode.SelectSingleNode("version");
                    if (itemVersionNode is null)
                    {
                        throw new CCoreException(EErrorCodes.InvalidItemVersion);
                    }

                    // CDN resources named by the item are fetched before the item, even when the
                    // item is already stored.
                    var cdnResourcesNode = examItemNode.SelectSingleNode("requiresCdnResources");
                    if (cdnResourcesNode is object)
                    {
                        _cdnResourceController.DownloadCDNFilesWithReattempt(cdnResourcesNode.InnerText);
                    }

                    int.TryParse(itemVersionNode.InnerText, out myItemVersion);
                    if (myItemVersion == -1)
                    {
                        m_logger.LogCriticalError("Error occurred fetching item version", "DownloadExamItems");
                        throw new CCoreException(EErrorCodes.InvalidItemVersion);
                    }

                    // Items are looked up by id, version and the keycode's last two characters; -1
                    // means not stored and triggers a download, while a found item is only linked
                    // to this keycode.
                    int contentId = m_data.GetItemContentId(myItemId, myItemVersion, m_keycode.GetLastTwoChars());
                    if (contentId == -1)
                    {
                        // The lambda reads Keycode and the current token each time the retry
                        // service runs it.
                        byte[] itemPackage = _executionWithRetriesService.ExecuteIfConnected(() => m_assessmentServiceResolver.GetByKeycode(Keycode).DownloadItemPackage(_candidateTokenStorage.Token, myItemId, myItemVersion, m_keycode.GetLastTwoChars()), EErrorCodes.NoInetConnectionAvailable, 10);

                        var helper = new DpApiEncryption();
                        SecureString existingEncryptionKey = null;
                        // A key from the downloaded key map, when one exists for this item, is
                        // given to Unpackage; a freshly generated key is used for the repackaged
                        // copy.
                        if (examItemEncryptionKeys.ContainsKey(myItemId))
                        {
                            existingEncryptionKey = examItemEncryptionKeys[myItemId];
                        }
                        SecureString newEncryptionKey = helper.ToSecureString(EncryptionKeyHelper.GenerateAdvancedEncryptionKey());
                        if (itemPackage == null)
                        {
                            throw new CCoreException(EErrorCodes.ItemPackageNotDownloaded);
                        }

                        var packager = new ExamItemPackager(m_storage, m_logger, m_standardEncryption, m_Encryptor, m_constants, m_encryptionConstants, m_commandLineArgs.ByodEnabled);
                        string randomDirectory = m_ItemsRoot + GenerateRandomPath();
                        // The random folder must exist before Unpackage writes into it.
                        m_storage.CreateDirectoryWithLogging(randomDirectory);

                        packager.Unpackage(myItemId, myItemVersion, itemPackage, m_ItemsRoot, randomDirectory, false, false, true, htmlDelivery, existingEncryptionKey);

                        // Repackages the unpacked files with newEncryptionKey, then cleans the
                        // items folder before the next item.
                        itemPackage = packager.Package(myItemId, myItemVersion, m_ItemsRoot, randomDirectory, true, newEncryptionKey);

                        m_storage.CleanItemDirectory(m_ItemsRoot);

                        // The key stored with the item is the provider's result for the new key,
                        // not the generated key itself.
                        advancedEncryptionKey = m_advancedEncryptionKeyProvider.GenerateKey(newEncryptionKey);

                        m_data.StoreItem(myItemId, myItemVersion, m_keycode.GetLastTwoChars(), itemPackage, true, advancedEncryptionKey);
                        downloadlog.AppendItem(myItemId, myItemVersion);

                        // Reads the content id again to confirm the store; a value still at -1 is
                        // reported as ZipFileCreatingProblem.
                        contentId = m_data.GetItemContentId(myItemId, myItemVersion, m_keycode.GetLastTwoChars());

                        if (contentId == -1)
                        {
                            m_logger.LogCriticalError("Item DownloadError : An error occurred while downloading the item. Trying to fetch content Already exist.", "DownloadExamItems");
                            throw new CCoreException(EErrorCodes.ZipFileCreatingProblem);
                        }
                    }

                    // New and previously stored items alike are linked to this keycode before
                    // progress goes up.
                    m_data.InsertItemIdKeycodeLink(m_keycode, contentId);

                    ReportDownloadProgress(totalItems, currentProgress);
                }
                SetupServerMessageLogsEvent("SUCCESS: Exam and items download", EExamLogEventTypeArgs.INFO);
            }
            catch (IOException ex)
            {
                // Each catch logs the same ERROR event and rethrows: IO as
                // ExamNotSaved_FileExistsException, CCoreException with its own message and code,
                // anything else as ExamDownloadError.
                SetupServerMessageLogsEvent("ERROR: Exam and items download", EExamLogEventTypeArgs.INFO);

                string message = ex.Message;
                if (ex.InnerException is object)
                {
                    message += ex.InnerException.Message;
                }

                m_logger.LogCriticalError(@"Method : DownloadExamItems() - Exam Id " + m_keycode + ",  File already exists. - \r\n" + message, "DownloadExamItems");
                throw new CCoreException(EErrorCodes.ExamNotSaved_FileExistsException);
            }
            catch (CCoreException ex)
            {
                SetupServerMessageLogsEvent("ERROR: Exam and items download", EExamLogEventTypeArgs.INFO);
                m_logger.LogCriticalError(ex.Message, "DownloadExamItems");
                throw new CCoreException(ex.Message, (EErrorCodes)ex.ErrorCode);
            }
            catch (Exception ex)
            {
                SetupServerMessageLogsEvent("ERROR: Exam and items download", EExamLogEventTypeArgs.INFO);
                m_logger.LogCriticalError(ex.Message, "DownloadExamItems");
                throw new CCoreException(ex.Message, EErrorCodes.ExamDownloadError);
            }
            finally
            {
                if (Directory.Exists(m_keycodeRoot))
                {
                    Directory.Delete(m_keycodeRoot, true);
                }

                // Only items actually downloaded, not merely linked, are listed; this also runs
                // after a failure, so the list covers items finished before the error.
                if (!downloadlog.IsEmpty)
                {
                    string downloadLogResult = downloadlog.GetTextForUser(username);
                    m_assessmentServiceResolver.GetByKeycode(Keycode).LogMessage(m_token, downloadLogResult, SecureClientCore.AssessmentService.ELoggingLevel.Info);
                }
            }
        }

        public void NotifySubmitExamCompleted(bool isOffline)
        {

            SubmitExamOnThreadCompleted(isOffline);
        }

        /// <summary>
        /// Stores or refreshes each candidate document for the session, downloading audio as
        /// chunks, then saves the edited structure XML. IO failures become
        /// DocumentNotSaved_FileExistsException, CCoreException keeps its code, anything else
        /// becomes CandidateDocumentsDownloadError, and the working folder is removed in every
        /// case.
        /// </summary>
        private void DownloadCandidateContents(XmlNodeList candidateDocuments, int currentProgress, int totalItems, int examSessionId)
        {
            try
            {
                foreach (XmlNode aCandidateDocumentNode in candidateDocuments)
                {
                    int myDocId = 0;
                    string myItemId = "";
                    var myFilename = "";
                    int docContentId = 0;
                    byte[] docFile = null;
                    XmlNodeList audioNodes = null;
                    int contentType = 0;

                    // currentProgress is a copy here, so the caller's counter does not advance.
                    currentProgress += 1;

                    // Each document needs documentId, itemId, itemRef (the stored file name),
                    // lastAccessed and contentType nodes; a missing one throws its own error code,
                    // and non-numeric ids throw FormatException.
                    var xmlDocId = aCandidateDocumentNode.SelectSingleNode("documentId");
                    if (xmlDocId is null)
                    {
                        throw new CCoreException(EErrorCodes.InvalidExamItemIdOrDocumentIdWhenDownloadingDocument);
                    }

                    myDocId = int.Parse(xmlDocId.InnerText);

                    var xmlItemId = aCandidateDocumentNode.SelectSingleNode("itemId");
                    if (xmlItemId is null)
                    {
                        throw new CCoreException(EErrorCodes.DownloadDocumentItemIdNodeIsNotReturnedFromServer);
                    }

                    myItemId = xmlItemId.InnerText;

                    var xmlFilename = aCandidateDocumentNode.SelectSingleNode("itemRef");
                    if (xmlFilename is null)
                    {
                        throw new CCoreException(EErrorCodes.DownloadDocumentItemRefNodeIsNotReturnedFromServer);
                    }

                    myFilename = xmlFilename.InnerText;

                    var xmlLastAccessed = aCandidateDocumentNode.SelectSingleNode("lastAccessed");
                    if (xmlLastAccessed is null)
                    {
                        throw new CCoreException(EErrorCodes.DownloadDocumentLastAccessedNodeIsNotReturnedFromServer);
                    }

                    var lastAccessed = Convert.ToDateTime(xmlLastAccessed.InnerText);

                    var xmlContentType = aCandidateDocumentNode.SelectSingleNode("contentType");
                    if (xmlContentType is null)
                    {
                        throw new CCoreException(EErrorCodes.DownloadDocumentContentTypeNodeIsNotReturnedFromServer);
                    }

                    contentType = int.Parse(xmlContentType.InnerText);

                    // -1 after the lookup means nothing is stored for this document, item, session
                    // and last-accessed time.
                    docContentId = -1;
                    m_data.GetDocumentContentId(myDocId, myItemId, examSessionId, lastAccessed, out docContentId);

                    if (docContentId == -1)
                    {
                        // Non-audio documents arrive as one file; audio arrives as chunk nodes and
                        // is stored with docFile still null.
                        if (contentType != (int)EContentTypes.AUDIO)
                        {
                            docFile = _executionWithRetriesService.ExecuteIfConnected(() => m_assessmentServiceResolver.GetByKeycode(Keycode).DownloadDocument(_candidateTokenStorage.Token, myItemId, examSessionId, myDocId), EErrorCodes.DocumentDownloadError, 10);
                            if (docFile is null)
                            {
                                throw new CCoreException(EErrorCodes.CandidateDocumentError);
                            }
                        }
                        else
                        {
                            audioNodes = DownloadAudio(myDocId, myItemId);
                        }

                        // StoreDocument returns 0 on failure.
                        int doc = m_data.StoreDocument(myDocId, myItemId, myFilename, lastAccessed, examSessionId, docFile, contentType);

                        if (doc == 0)
                        {
                            throw new CCoreException(EErrorCodes.ErrorStoringDocument);
                        }

                        if (contentType == (int)EContentTypes.AUDIO)
                        {
                            // Audio needs the newly assigned content id, so it is read again after
                            // storing. That id is set as chunkContentId on the matching asm/item
                            // element of m_StructureXml, and the chunks are stored under it. An
                            // item missing from the structure makes the cast result null,
                            // SetAttribute then throws, and the error surfaces as
                            // CandidateDocumentsDownloadError.
                            m_data.GetDocumentContentId(myDocId, myItemId, examSessionId, lastAccessed, out docContentId);

                            // Store the CUD.Id as a custom HTML.attribute, so that we can use this for playing back audio
                            var element = (XmlElement)m_StructureXml.SelectSingleNode(String.Format("asm/item[@id='{0}']", myItemId));

                            element.SetAttribute("chunkContentId", docContentId.ToString());

                            StoreAudioChunks(docContentId, ref audioNodes);
                        }
                    }
                    else
                    {
                        // For a document already stored, a positive id from this check means the
                        // file is downloaded again and that row updated; otherwise the stored copy
                        // is kept.
                        m_data.CheckDocumentContentUploadDate(myDocId, myItemId, examSessionId, lastAccessed, out docContentId);

                        if (docContentId != -1 && docContentId > 0)
                        {
                            docFile = _executionWithRetriesService.ExecuteIfConnected(() => m_assessmentServiceResolver.GetByKeycode(Keycode).DownloadDocument(_candidateTokenStorage.Token, myItemId, examSessionId, myDocId), EErrorCodes.DocumentDownloadError, 10);
                            if (docFile is null)
                            {
                                throw new CCoreException(EErrorCodes.CandidateDocumentError);
                            }

                            int doc = m_data.UpdateDocument(docContentId, myItemId, examSessionId, myFilename, docFile, lastAccessed);
                            if (doc == 0)
                            {
                                throw new CCoreException(EErrorCodes.ErrorStoringDocument);
                            }
                        }
                    }

                    ReportDownloadProgress(totalItems, currentProgress);
                }

                // Runs after all documents, even with no audio, encrypting the structure with the
                // local-data password under the data layer's structure lock; a null m_StructureXml
                // fails here.
                lock (m_data.StructureLock)
                {
                    m_data.UpdateStructureXml(m_keycode, m_Encryptor.Encrypt(m_StructureXml.OuterXml, m_EncryptionPasswordForLocalData, true));
                }
            }

            catch (IOException ex)
            {
                var message = ex.Message;
                if (ex.InnerException is object)
                {
                    message += ex.InnerException.Message;
                }

                m_logger.LogCriticalError(@"Method : DownloadCandidateContents() - Exam Id " + m_keycode + ", File already exists - " + message, "DownloadCandidateContents");
                throw new CCoreException(EErrorCodes.DocumentNotSaved_FileExistsException);
            }
            catch (CCoreException ex)
            {
                m_logger.LogCriticalError(ex.Message, "DownloadCandidateContents");
                throw new CCoreException(ex.InnerException, (EErrorCodes)ex.ErrorCode);
            }
            catch (Exception ex)
            {
                m_logger.LogCriticalError(ex.Message, "DownloadCandidateContents");
                throw new CCoreException(ex.Message, EErrorCodes.CandidateDocumentsDownloadError);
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
        /// Returns the upload XML and fills both ref values: the collection from
        /// GetAllDocumentForUploading, and the zip bytes when at least one document exists. A
        /// result not starting with &lt;return&gt; is passed back unchanged; with zero documents a
        /// success message is returned and the bytes stay null; any exception gives a full return
        /// with code 0.
        /// </summary>
        private string SetUploadedDocument(ref UploadDocumentsCollection uploadDocuments, ref byte[] zippedDocuments)
        {
            uploadDocuments = null;

            try
            {
                string myUploadDocumentsStructureXml = GetAllDocumentForUploading(ExamInstanceId, ref uploadDocuments);

                if (myUploadDocumentsStructureXml.StartsWith("<return>"))
                {
                    zippedDocuments = null;

                    if (uploadDocuments.UploadedDocuments.Count > 0)
                    {
                        return UploadDocumentsForExamSessionForSecureClient(uploadDocuments, ref zippedDocuments);
                    }
                    else
                    {
                        return m_helperMethods.BuildSuccessfulResult("No documents to upload");
                    }
                }
                else
                {
                    return myUploadDocumentsStructureXml;
                }
            }
            catch (Exception ex)
            {
                m_logger.LogException(ex, "SetUploadedDocument");
                return m_helperMethods.BuildFullReturn("Upload Exam Data", 0);
            }
        }

        /// <summary>
        /// Reads the documents (the data call also sets their syncing state) and their chunks for
        /// the instance, then builds the collection from two data readers. Returns its XML as a
        /// success result when the collection has a document list, otherwise as a full return with
        /// code 1; errors give a full return with code 0 and leave the collection null. Both
        /// DataSets are disposed in finally, on error too.
        /// </summary>
        private string GetAllDocumentForUploading(int examSessionId, ref UploadDocumentsCollection uploadDocuments)
        {
            string returnValue = "";

            DataSet UploadDocumentsContainer = null;
            DataSet UploadDocumentsChunksContainer = null;
            uploadDocuments = null;

            try
            {
                m_data.GetAllDocumentsForUploadingAndSetSyncingState(examSessionId, out UploadDocumentsContainer);
                m_data.GetAllDataChunksForUploadingByExamSessionId(examSessionId, out UploadDocumentsChunksContainer);

                using (var dtrUploadDocumentsContainer = UploadDocumentsContainer.CreateDataReader())
                using (var dtrUploadDocumentsChunksContainer = UploadDocumentsChunksContainer.CreateDataReader())
                {
                    uploadDocuments = new SecureClientCore.Model.UploadDocument.UploadDocumentsCollection(dtrUploadDocumentsContainer, dtrUploadDocumentsChunksContainer);

                    if (uploadDocuments.UploadedDocuments is object)
                    {
                        returnValue = m_helperMethods.BuildSuccessfulResult(uploadDocuments.ToXml());
                    }
                    else
                    {
                        returnValue = m_helperMethods.BuildFullReturn(uploadDocuments.ToXml(), 1);
                    }
                }
            }
            catch (Exception ex)
            {
                m_logger.LogError(string.Format(@"Method : getUploadDocument() General errors : {0}", ex.Message), "x001Local");

                returnValue = m_helperMethods.BuildFullReturn("Upload Candidate Documents", 0);
            }
            finally
            {
                if (UploadDocumentsContainer is object)
                {
                    UploadDocumentsContainer.Dispose();
                }

                if (UploadDocumentsChunksContainer is object)
                {
                    UploadDocumentsChunksContainer.Dispose();
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Builds the upload XML and the zip bytes: each document is serialised into an
        /// uploadDocuments element, its file and chunks are staged on disk, the staged folder is
        /// zipped, and the zip is read into memory. Failures are logged and return a full result
        /// with code 0.
        /// </summary>
        private string UploadDocumentsForExamSessionForSecureClient(UploadDocumentsCollection uploadDocuments, ref byte[] zippedDocuments)
        {
            try
            {
                zippedDocuments = null;
                var uc = new FastZip();
                var results = uploadDocuments.UploadedDocuments;
                string filter = uploadDocuments.Filter;
                var sr = new StringBuilder();
                sr.Append(@"<?xml version=""1.0"" encoding=""utf-8""?>");
                sr.Append("<uploadDocuments>");
                // Files are staged in an Upload subfolder of the cache path, created when missing.
                string uploadFolder = Path.Combine(m_constants.LOCAL_UPLOADED_DOCUMENTS_CACHE_PATH, "Upload");

                if (!Directory.Exists(uploadFolder))
                {
                    Directory.CreateDirectory(uploadFolder);
                }

                string chunkFileName;
                string structureXml;
                CUploadChunk[] uploadChunks;
                int z;
                CUploadChunk splitChunk;
                System.IO.FileInfo[] files;
                foreach (CUploadDocument uploadDocument in results)
                {
                    structureXml = CUploadDocumentSerializationHelper.SerializeUploadDocument(uploadDocument);
                    sr.Append(structureXml);
                    // Documents in the UploadPartial state are described in the XML but get no
                    // file or chunk files in the zip.
                    if (uploadDocument.DocumentState != "UploadPartial")
                    {
                        if (uploadDocument.Document is object)
                        {
                            File.WriteAllBytes(Path.Combine(uploadFolder, uploadDocument.FileNameForZip), uploadDocument.Document);
                        }

                        uploadChunks = uploadDocument.Chunks;
                        // Each chunk is written as text to a file named from the document's zip
                        // name and chunk id.
                        for (z = 0; z <= uploadChunks.Length - 1; z++)
                        {
                            splitChunk = uploadChunks[z];
                            chunkFileName = CUploadChunkFileNameHelper.GetFilename(uploadDocument.FileNameForZip, splitChunk.ChunkId);
                            File.WriteAllText(Path.Combine(uploadFolder, chunkFileName), splitChunk.Content);
                        }
                    }
                }

                string zippedDocument = Path.Combine(m_constants.LOCAL_UPLOADED_DOCUMENTS_CACHE_PATH, m_keycode + ".zip");
                uc.Password = "";
                // Zips the Upload folder recursively, with the collection filter choosing the
                // files, into <keycode>.zip in the cache folder.
                uc.CreateZip(zippedDocument, uploadFolder, true, filter);
                // Only files directly in the Upload folder are deleted; subfolders and the folder
                // itself stay.
                if (Directory.Exists(uploadFolder))
                {
                    var directoryInfo = new DirectoryInfo(uploadFolder);
                    files = directoryInfo.GetFiles();
                    for (z = 0; z <= files.Length - 1; z++)
                    {
                        files[z].Delete();
                    }
                }

                // The zip is read into memory and then deleted, so afterwards the bytes exist only
                // in zippedDocuments.
                zippedDocuments = File.ReadAllBytes(zippedDocument);
                if (File.Exists(zippedDocument))
                {
                    File.Delete(zippedDocument);
                }

                // The zippedDocument element is left empty; the bytes go back separately through
                // the ref parameter.
                sr.Append("</uploadDocuments>");
                sr.Append("<zippedDocument>");
                sr.Append("</zippedDocument>");

                return sr.ToString();
            }
            catch (Exception ex)
            {
                m_logger.LogError(string.Format(@"Method : UploadDocumentsForExamSessionForSecureClient() - General errors : {0}", ex.Message), "x001Local");
                return m_helperMethods.BuildFullReturn("Upload Candidate Documents", 0);
            }
        }

        /// <summary>
        /// Asks the service to package candidate documents and returns the number of
        /// UploadedDocument nodes in the reply, passing the node list out by ref. An admin-console
        /// download returns 0 without a request. Offline throws DocumentDownloadError; a reply not
        /// starting with &lt;return&gt; and web, XML or IO failures throw
        /// CandidateDocumentsDownloadError.
        /// </summary>
        private int DownloadDocuments(ref XmlNodeList candidateDocumentNodes)
        {
            int numberOfDocumentsToDownload;

            try
            {
                numberOfDocumentsToDownload = 0;
                if (SecureClientCore.Utility.CConnection.GetInstance().IsConnected)
                {
                    if (IsAdvDownload == false)
                    {
                        string documentsPackageResult = m_assessmentServiceResolver.GetByKeycode(Keycode).CreatePackageForDocumentInstance(_candidateTokenStorage.Token, m_ExamInstanceId);
                        if (!documentsPackageResult.StartsWith("<return>"))
                        {
                            m_logger.LogCriticalError("DownloadDocuments" + documentsPackageResult, "DownloadDocuments", "");
                            throw new CCoreException(EErrorCodes.CandidateDocumentsDownloadError);
                        }

                        var docXmlDoc = new XmlDocument();
                        docXmlDoc.LoadXml(documentsPackageResult);
                        XmlNodeList candidateDocuments = null;

                        try
                        {
                            // A failure selecting the nodes is logged and counted as zero
                            // documents instead of stopping the download.
                            candidateDocuments = docXmlDoc.SelectNodes("asm/entity/UploadedDocuments/UploadedDocument");
                            numberOfDocumentsToDownload = candidateDocuments.Count;
                            candidateDocumentNodes = candidateDocuments;
                        }
                        catch (Exception ex)
                        {
                            m_logger.LogException(ex, "DownloadDocuments", "");
                            numberOfDocumentsToDownload = 0;
                        }
                    }

                    return numberOfDocumentsToDownload;
                }
                else
                {
                    throw new CCoreException(EErrorCodes.DocumentDownloadError);
                }
            }
            catch (WebException ex)
            {
                m_logger.LogCriticalError(ex.Message, "DownloadDocuments", "");
                throw new CCoreException(ex.InnerException, EErrorCodes.CandidateDocumentsDownloadError);
            }
            catch (XmlException ex)
            {
                m_logger.LogCriticalError(ex.Message, "DownloadDocuments", "");
                throw new CCoreException(ex.InnerException, EErrorCodes.CandidateDocumentsDownloadError);
            }
            catch (IOException ex)
            {
                string message = ex.Message;
                if (ex.InnerException is object)
                {
                    message += ex.InnerException.Message;
                }

                m_logger.LogCriticalError(message, "DownloadDocuments", "");
                throw new CCoreException(EErrorCodes.CandidateDocumentsDownloadError);
            }
        }

        /// <summary>
        /// Requests the exam content package and returns the number of items, passing the item
        /// nodes out by ref. Offline throws NoInetConnectionAvailable, a reply not starting with
        /// &lt;return&gt; throws ExamDownloadError, and web, XML and IO failures also become
        /// ExamDownloadError.
        /// </summary>
        private int DownloadExam(ref XmlNodeList examItems, bool isPrecacheMode = false)
        {
            try
            {
                string examPackage = "";

                if (SecureClientCore.Utility.CConnection.GetInstance().IsConnected)
                {
                    // Admin-console downloads use m_token and the console package call; candidate
                    // downloads use the shared token and pass the precache flag. Both send the
                    // local machine data.
                    examPackage = IsAdvDownload ? m_assessmentServiceResolver.GetByKeycode(Keycode).CreateContentPackageForExamInstanceForAdminConsole(m_token, m_ExamInstanceId, m_helperMethods.LocalMachineData) : m_assessmentServiceResolver.GetByKeycode(Keycode).CreateContentPackageForExamInstance(_candidateTokenStorage.Token, m_ExamInstanceId, m_helperMethods.LocalMachineData, isPrecacheMode);
                }
                else
                {
                    throw new CCoreException(EErrorCodes.NoInetConnectionAvailable);
                }


                if (!examPackage.StartsWith("<return>"))
                {
                    m_logger.LogCriticalError("DownloadExam" + examPackage, "DownloadExam", "");
                    throw new CCoreException(EErrorCodes.ExamDownloadError);
                }

                var examPackageXml = new XmlDocument();
                examPackageXml.LoadXml(examPackage);

                // Only /asm/item nodes are counted, and an exam with none throws ExamHasNoItems.
                XmlNodeList docItems = examPackageXml.SelectNodes("/asm/item");
                int numberOfItemsToDownload = docItems.Count;

                if (numberOfItemsToDownload == 0)
                {
                    throw new CCoreException(EErrorCodes.ExamHasNoItems);
                }

                examItems = docItems;

                return numberOfItemsToDownload;
            }
            catch (WebException ex)
            {
                m_logger.LogException(ex, "DownloadExam", "");
                throw new CCoreException(ex.InnerException, EErrorCodes.ExamDownloadError);
            }
            catch (XmlException ex)
            {
                m_logger.LogException(ex, "DownloadExam", "");
                throw new CCoreException(ex.InnerException, EErrorCodes.ExamDownloadError);
            }
            catch (IOException ex)
            {
                m_logger.LogException(ex, "DownloadExam", "");
                throw new CCoreException(EErrorCodes.ExamDownloadError);
            }
        }

        /// <summary>
        /// Fetches the per-item keys as a map from item id to key, sending the salted hash of the
        /// instance id. Web and XML failures become ItemEncryptionKeysDownloadError and IO failures
        /// ExamDownloadError; other exceptions pass through.
        /// </summary>
        private Dictionary<string, SecureString> DownloadEncryptionKeys(int itemCount)
        {
            try
            {
                string tokenValue = m_helperMethods.HashStringUTF8(m_ExamInstanceId.ToString(), m_salt);
                return m_assessmentServiceResolver.GetByKeycode(Keycode).GetExamItemEncryptionKeysForSecureClient(_candidateTokenStorage.Token, m_ExamInstanceId, tokenValue);


            }
            catch (WebException ex)
            {
                m_logger.LogCriticalError(ex.Message, "DownloadExamItemEncryptionKeys()", "DownloadExamItemEncryptionKeys()");
                throw new CCoreException(EErrorCodes.ItemEncryptionKeysDownloadError);
            }
            catch (XmlException ex)
            {
                m_logger.LogCriticalError(ex.Message, "DownloadExamItemEncryptionKeys()", "DownloadExamItemEncryptionKeys()");
                throw new CCoreException(EErrorCodes.ItemEncryptionKeysDownloadError);

            }
            catch (IOException ex)
            {

                m_logger.LogCriticalError(ex.Message, "DownloadExamItemEncryptionKeys()", "DownloadExamItemEncryptionKeys()");
                throw new CCoreException(EErrorCodes.ExamDownloadError);
            }

        }

        #region Audio Support between student and admin app

        /// <summary>
        /// Runs DownloadAudioChunks through the retry service with DownloadAudioChunksError as its
        /// error code; web, XML and IO failures become DownloadAudioWebServiceErrorOccurred.
        /// </summary>
        private XmlNodeList DownloadAudio(int documentId, string itemId)
        {
            XmlNodeList audioDocumentXmlNodes;
            try
            {
                audioDocumentXmlNodes = _executionWithRetriesService.ExecuteIfConnected(() => DownloadAudioChunks(documentId, itemId), EErrorCodes.DownloadAudioChunksError, 10);
            }
            catch (WebException ex)
            {
                m_logger.LogCriticalError(ex.Message, "DownloadAudio", "DownloadAudio");
                throw new CCoreException(ex.InnerException, EErrorCodes.DownloadAudioWebServiceErrorOccurred);
            }
            catch (XmlException ex)
            {
                m_logger.LogCriticalError(ex.Message, "DownloadAudio", "DownloadAudio");
                throw new CCoreException(ex.InnerException, EErrorCodes.DownloadAudioWebServiceErrorOccurred);
            }
            catch (IOException ex)
            {
                var message = ex.Message;
                if (ex.InnerException is object)
                {
                    message += ex.InnerException.Message;
                }

                m_logger.LogCriticalError(message, "DownloadAudio", "DownloadAudio");
                throw new CCoreException(EErrorCodes.DownloadAudioWebServiceErrorOccurred);
            }

            return audioDocumentXmlNodes;
        }

        /// <summary>
        /// Requests one document's audio chunks; a reply not starting with &lt;return&gt; is logged
        /// and thrown, otherwise the result/data nodes are returned, one per chunk.
        /// </summary>
        private XmlNodeList DownloadAudioChunks(int documentId, string itemId)
        {
            string chunkResult = m_assessmentServiceResolver.GetByKeycode(Keycode).DownloadAudioChunks(_candidateTokenStorage.Token, documentId, itemId, m_ExamInstanceId);
            if (!chunkResult.StartsWith("<return>"))
            {
                m_logger.LogCriticalError(string.Format(@"DownloadAudioChunks(). Error returned from web service : {0}", chunkResult), @"DownloadAudioChunks()", @"DownloadAudioChunks()");
                throw new CCoreException(EErrorCodes.DownloadAudioWebServiceErrorOccurred);
            }

            var chunkXMLResult = new XmlDocument();
            chunkXMLResult.LoadXml(chunkResult);

            return chunkXMLResult.SelectNodes("result/data");
        }

        /// <summary>
        /// Stores each chunk node under the document's content id. ordering, chunkValue and
        /// responseChunkId are required and the two numbers must be integers; an insert returning 0
        /// throws AudioNodesNotStored, and chunks stored before it stay in place.
        /// </summary>
        private void StoreAudioChunks(int chunkContentId, ref XmlNodeList audioNodes)
        {
            foreach (XmlNode audioNode in audioNodes)
            {
                var orderingNode = audioNode.SelectSingleNode("ordering");
                if (orderingNode is null)
                {
                    throw new CCoreException(EErrorCodes.OrderingOfTheAudioChunkDoesntExist);
                }

                int ordering = int.Parse(orderingNode.InnerText);

                var chunkValueNode = audioNode.SelectSingleNode("chunkValue");
                if (chunkValueNode is null)
                {
                    throw new CCoreException(EErrorCodes.ValueOfTheAudioChunkDoesntExist);
                }

                string chunkValue = chunkValueNode.InnerText;

                var responseChunkIdNode = audioNode.SelectSingleNode("responseChunkId");
                if (responseChunkIdNode is null)
                {
                    throw new CCoreException(EErrorCodes.ResponseChunkIdOfTheAudioChunkDoesntExist);
                }

                int responseChunkId = int.Parse(responseChunkIdNode.InnerText);

                if (m_data.InsertAudioChunk(chunkContentId, responseChunkId, ordering, chunkValue, -1) == 0)
                {
                    throw new CCoreException(EErrorCodes.AudioNodesNotStored);
                }
            }
        }
        #endregion

        #endregion

        #region IDisposable Support
        /// <summary>
        /// Explicit disposal drops the data layer and structure references; finalizer disposal only
        /// sets the flag. Later calls change nothing further.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_isDisposed)
            {
                if (disposing)
                {
                    m_data = null;
                    m_StructureXml = null;
                }
            }
            this._isDisposed = true;
        }
        #endregion
    }
}
