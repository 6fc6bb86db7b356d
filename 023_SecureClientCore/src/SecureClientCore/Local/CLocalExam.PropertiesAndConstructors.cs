/*
 * Holds the events, properties and constructors of CLocalExam. The short constructor supplies a
 * default parser, hash generator, logger singleton and storage, then chains to the full
 * constructor. The full constructor empties the path fields, creates the collections, stores the
 * injected services and subscribes to attachment and desktop-process events. Process start and
 * stop events become user-interaction log entries, and an attachment process exit can trigger a
 * save of its secure file. Some properties build their value lazily: the time extension manager,
 * the file system helper and the candidate token, which is fetched from the server when storage
 * has none.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Xml;
using System.Xml.Linq;
using SecureClientCore.CDNResources;
using SecureClientCore.CommandLineArgs;
using SecureClientCore.Data;
using SecureClientCore.Data.FileStorage;
using SecureClientCore.Local.Enums;
using SecureClientCore.Local.Storages;
using SecureClientCore.Web;
using SecureClientCore.Utility;
using Surpass.Common.Utility;
using Surpass.Common.Errors;
using Logger = SecureClientCore.Logging.Logger;
using SecureClientCore.Attachments;
using SecureClientCore.Sync;
using TelreVik;
using Surpass.BusinessLogic.QuestionPicker.Framework.Interfaces;
using SecureClientCore.Utility.ExecutionWithRetries;
using Surpass.BusinessLogic.QuestionPicker.Branching.Utility;
using Surpass.Common.DesktopManagement;
using Surpass.Common.Hashing;
using SecureClient.Common;
using SecureClientCore.Data.Services.Documents;
using SecureClientCore.Model.ExamStructure;
using SecureClientCore.TimeExtension;
using SecureClientCore.StyleProfile;

namespace SecureClientCore.Local
{
    public partial class CLocalExam : CLocalExamBase, ILocalExam, IDisposable
    {
        #region Events
        /// <summary>
        /// Raises AttachmentOpen with an empty EventArgs. The null check skips the call when
        /// nothing has subscribed.
        /// </summary>
        private void BrowserWindowOpenedEvent()
        {
            if (AttachmentOpen != null)
            {
                AttachmentOpen(this, new EventArgs());
            }
        }

        /// <summary>
        /// Subscription runs without a lock. Each accessor reads the delegate, builds a new
        /// invocation list and swaps it in with CompareExchange only if the field still holds the
        /// value that was read. Otherwise it retries with the newer value, so concurrent add and
        /// remove calls do not overwrite each other.
        /// </summary>
        public event EventHandler<String> StyleSettingChanged
        {
            add
            {
                EventHandler<string> current = m_styleSettingChanged;
                EventHandler<string> previous;
                do
                {
                    previous = current;
                    EventHandler<string> combined = (EventHandler<string>)Delegate.Combine(previous, value);
                    // CompareExchange returns the field's value from before the call. Equality
                    // with previous means the swap happened and the loop ends.
                    current = Interlocked.CompareExchange(ref m_styleSettingChanged, combined, previous);
                } while (current != previous);
            }
            remove
            {
                EventHandler<string> current = m_styleSettingChanged;
                EventHandler<string> previous;
                do
                {
                    previous = current;
                    // Delegate.Remove drops the last occurrence of value from the list and leaves
                    // the list unchanged if value is absent. Removing the only handler yields
                    // null.
                    EventHandler<string> removed = (EventHandler<string>)Delegate.Remove(previous, value);
                    current = Interlocked.CompareExchange(ref m_styleSettingChanged, removed, previous);
                } while (current != previous);
            }
        }

        /// <summary>
        /// Reads the backing field directly and passes the styling string as the event argument to
        /// every subscribed handler.
        /// </summary>
        public void styleSettingChanged(string styling)
        {
            if (m_styleSettingChanged != null)
            {
                m_styleSettingChanged(this, styling);
            }
        }
        #endregion

        #region Properties

        public int ErrorCodeOnUpload { get; private set; }

        public AttachedFilesStorage AttachedFilesStorage { get; private set; }

        /// <summary> A reference to the variable which contains the exam structure, in xml format
        /// </summary>
        public XmlDocument StructureXml
        {
            get { return m_StructureXml; }
            set { m_StructureXml = value; }
        }

        /// <summary>
        /// Forwards a browser loading notification string to m_htmlResilenceEventHandler
        /// subscribers, doing nothing when there are none.
        /// </summary>
        private void OnBrowserLoadingNotification(string a)
        {
            if (m_htmlResilenceEventHandler != null)
            {
                m_htmlResilenceEventHandler(this, a);
            }
        }

        /// <summary>
        /// Picks a folder prefix and appends fileId by plain concatenation, with no separator
        /// inserted. LoadingTool is checked first, so it wins over LoadingGroupedItems. For
        /// example, a tool path "C:\\t\\" with id "a.png" gives "C:\\t\\a.png".
        /// </summary>
        public string GetAttachedFilePath(string fileId)
        {
            if (LoadingTool)
            {
                return m_lastToolPath + fileId;
            }
            if (LoadingGroupedItems)
            {
                // Uses the FilePath of the grouped reference whose ItemId equals fileId. If none
                // matches, Find returns null and reading FilePath throws NullReferenceException. A
                // null fileId throws on Equals.
                return m_groupedItemReferences.Find(x => fileId.Equals(x.ItemId)).FilePath + fileId;

            }
            else
            {
                return m_lastItemPath + fileId;
            }
        }



        /// <summary> Authentication token allocated to the client by the server</summary>
        public string Token
        {
            get { return m_token; }

            set { m_token = value; }
        }

        /// <summary> Flag which enables/disables logging of events
        /// </summary>
        public bool EnableLogging
        {
            get { return m_enableLogging; }
            set { m_enableLogging = value; }
        }

        public bool ExamDurationChanged
        {
            get { return m_isExamDurationChanged; }
            set { m_isExamDurationChanged = value; }
        }

        /// <summary>
        /// The getter fills the token on demand. When storage holds a null or empty token,
        /// SetTokenAndExamInstanceIdFromServer runs first, and the getter then returns whatever
        /// storage holds afterwards.
        /// </summary>
        public string CandidateToken
        {
            get
            {
                if (string.IsNullOrEmpty(_candidateTokenStorage.Token))
                {
                    SetTokenAndExamInstanceIdFromServer();
                }
                return _candidateTokenStorage.Token;
            }
            // Writes straight to the shared candidate token storage, so a non-empty value here
            // stops the getter from contacting the server.
            set { _candidateTokenStorage.Token = value; }
        }

        public string AttachedDocumentsFilter
        {
            get { return m_attachedDocumentsFilter; }
        }

        public string SecureFileAttachOrignalPath
        {
            get { return m_secureFileAtatchedOrignalPath; }

            set { m_secureFileAtatchedOrignalPath = value; }
        }

        /// <summary>
        /// While a tool is loading, this returns the tool attach location; otherwise it returns the
        /// saved location. Both start as empty strings, not null.
        /// </summary>
        public String SecureFileAttachLocation
        {
            get
            {
                if (LoadingTool)
                    return m_secureFileAttachLocation;
                else
                    return m_savedSecureFileAttachLocation;
            }
        }

        public bool LoadingTool
        {
            get { return m_loadingTool; }

            set { m_loadingTool = value; }
        }

        public bool LoadingGroupedItems
        {
            get { return m_loadingGroupedItems; }
        }

        public String SecureFileAttachPath
        {
            get { return m_secureFileAttachedPath; }

            set { m_secureFileAttachedPath = value; }
        }

        /// <summary>
        /// When no manifest is set, a fresh empty manifest is built on every call and is not
        /// stored. Changes made to it are therefore not kept.
        /// </summary>
        public StyleProfileManifest StyleProfileManifest
        {
            get
            {
                return m_styleProfileManifest ?? new StyleProfileManifest();

            }
        }

        public bool AllowCloseWithoutSubmit
        {
            get
            {
                return m_allowCloseWithoutSubmit;
            }
        }

        /// <summary>
        /// The first read creates a CTimeExtension from the data layer, the encryptor, the
        /// local-data password and the logger singleton. It assigns it to the field, so later reads
        /// reuse it. The setter allows another implementation to be supplied.
        /// </summary>
        public ITimeExtension TimeExtensionManager
        {
            get
            {
                return m_timeExtension = m_timeExtension ?? new CTimeExtension(m_data, m_Encryptor, m_EncryptionPasswordForLocalData, Logger.GetInstance());
            }

            set { m_timeExtension = value; }
        }

        /// <summary>
        /// Creates a FileSystemHelper on first read and caches it. A value set beforehand is used
        /// instead.
        /// </summary>
        public IFileSystemHelper FileSystemHelper
        {
            get
            {
                return fileSystemHelper = fileSystemHelper ?? new FileSystemHelper();
            }
            set { fileSystemHelper = value; }
        }

        public SecureClientUISettings SecureClientUISettings { get; set; }

        /// <summary>
        /// Exam language used for stemming
        /// </summary>
        public string ExamLanguage
        {
            get
            {
                return _examLanguage;
            }
            // Setting the same value is a no-op, so NotifyExamLanguageChanged fires only on a real
            // change. The field is updated before notifying, so handlers that read ExamLanguage
            // see the new value.
            set
            {
                if (_examLanguage == value)
                {
                    return;
                }
                _examLanguage = value;
                NotifyExamLanguageChanged(value);
            }
        }

        #endregion

        /// <summary>
        /// Builds the default ExamSectionParser, ResumeCodeHashGenerator, Storage and logger
        /// singleton, and passes every other argument unchanged to the full constructor.
        /// </summary>
        public CLocalExam(IConstants constants, IAssessmentService anAssessmentService, IAssessmentServiceResolver anAssessmentServiceResolver, IData aDataRef, IStyleProfileController styleProfile, ICDNResourceController cdnResourceController, IExamMarkerController examMarkerController, IHelperMethods helperMethods, IQuestionPickerAdapterFactory questionPickerAdapterFactory, IDesktopProcessManager desktopProcessManager, ICommandLineArgs commandLineArgs, IInvigilateService invigilateService,
            ILockDownClass lockDownClass, IAttachmentController attachmentController, IDocumentsService documentsService, ICandidateTokenStorage candidateTokenStorage, IExecutionWithRetriesService executionWithRetriesService, IAdvancedEncryptionKeyProvider advancedEncryptionKeyProvider, IEncryptionConstants encryptionConstants, IExamStructureStorage examStructureStorage = null, IItemWorkspaceManager itemWorkspaceManager = null, bool shouldResisterExitEvent = true)
            : this(constants, anAssessmentService, anAssessmentServiceResolver, aDataRef, styleProfile, cdnResourceController, examMarkerController,
               helperMethods, questionPickerAdapterFactory, new ExamSectionParser(), new ResumeCodeHashGenerator(),
               desktopProcessManager, commandLineArgs, Logger.GetInstance(), invigilateService, lockDownClass, new Storage(), attachmentController, documentsService, candidateTokenStorage, executionWithRetriesService, advancedEncryptionKeyProvider, encryptionConstants, examStructureStorage, itemWorkspaceManager, shouldResisterExitEvent)
        {

        }

        /// <summary>
        /// The base class receives the shared services: assessment service, data, logger, storage,
        /// token storage, retry service and encryption providers. The exam-specific collaborators
        /// are stored on this class.
        /// </summary>
        public CLocalExam(IConstants constants, IAssessmentService anAssessmentService, IAssessmentServiceResolver anAssessmentServiceResolver, IData aDataRef, IStyleProfileController styleProfile,
            ICDNResourceController cdnResourceController, IExamMarkerController examMarkerController, IHelperMethods helperMethods,
            IQuestionPickerAdapterFactory questionPickerAdapterFactory, IExamSectionParser examSectionParser,
            IResumeCodeHashGenerator resumeCodeHashGenerator, IDesktopProcessManager desktopProcessManager,
            ICommandLineArgs commandLineArgs, ILogger logger, IInvigilateService invigilateService, ILockDownClass lockDownClass, IStorage storage,
            IAttachmentController attachmentController, IDocumentsService documentsService, ICandidateTokenStorage candidateTokenStorage,
            IExecutionWithRetriesService executionWithRetriesService, IAdvancedEncryptionKeyProvider advancedEncryptionKeyProvider, IEncryptionConstants encryptionConstants, IExamStructureStorage examStructureStorage = null, IItemWorkspaceManager itemWorkspaceManager = null, bool shouldResisterExitEvent = true) : base(constants, anAssessmentService, anAssessmentServiceResolver, aDataRef, logger, invigilateService, storage, helperMethods, commandLineArgs, documentsService, candidateTokenStorage, executionWithRetriesService, advancedEncryptionKeyProvider, encryptionConstants)
        {
            // Path and location fields start as empty strings, so GetAttachedFilePath and
            // SecureFileAttachLocation concatenate or return "" rather than null before a path is
            // set.
            m_lastItemPath = "";
            m_lastToolPath = "";
            m_UserID = "";
            m_isExamDurationChanged = true;
            m_secureFileAttachLocation = "";
            m_savedSecureFileAttachLocation = "";
            m_secureFileAttachedPath = "";
            m_secureFileAtatchedOrignalPath = "";
            m_DoNotPromptOnNavigate = new List<int>();
            // m_ExamReader comes from the ExamMarkingReader singleton, so every instance that
            // reaches this point is given the instance GetInstance returns.
            m_ExamReader = ExamMarkingReader.GetInstance();
            m_groupedItemReferences = new List<GroupedItemReference>();
            // The dedicated lock object for save operations is created here, before any event
            // subscription can call into this instance.
            _saveLockObject = new object();
            m_examSections = new Dictionary<int, IExamSection>();

            AttachedFilesStorage = new AttachedFilesStorage();
            m_lockDownClass = lockDownClass;
            m_styleProfile = styleProfile;
            _cdnResourceController = cdnResourceController;
            m_examMarkerController = examMarkerController;
            m_helperMethods = helperMethods;
            m_questionPickerAdapterFactory = questionPickerAdapterFactory;
            m_resumeCodeHashGenerator = resumeCodeHashGenerator;
            m_desktopProcessManager = desktopProcessManager;
            m_examStructureStorage = examStructureStorage;
            m_itemWorkspaceManager = itemWorkspaceManager;
            m_attachmentController = attachmentController;
            // These subscriptions make the attachment controller hold a reference to this
            // instance. Open failures and process list changes are forwarded from then on.
            m_attachmentController.ReportOpenAttachmentFailure += m_attachmentController_ReportOpenAttachmentFailure;
            m_attachmentController.ProcessListChanged += m_attachmentController_ProcessListChanged;

            // Passing false for shouldResisterExitEvent leaves ProcessExited unsubscribed, so
            // attachment process exits then never reach m_attachmentController_ProcessExited and
            // no save is triggered from here.
            if (shouldResisterExitEvent)
            {
                m_attachmentController.ProcessExited += m_attachmentController_ProcessExited;
            }
            // Outside unified client mode, leftover exam processes are cleaned up. Any exception
            // is only logged as a warning, so construction still completes.
            if (!m_constants.UNIFIED_CLIENT_MODE)
            {
                try
                {
                    //Clean all running processes related to exam - to prevent conflict on starting a new one in same app domain
                    CleanPreviouslyRunningProcess(null);
                }
                catch (Exception ex)
                {
                    m_logger.LogWarning(ex.Message, DebugInformation.CLocalExam_LocalExamLogWriter_0, DebugInformation.CLocalExam_LocalExamLogWriter_1, 100);
                }
            }

            m_examSectionParser = examSectionParser;
            // Subscribes to desktop process start and stop so that opening or closing a monitored
            // process is written to the exam log.
            RegisterForDesktopProcessEvents();
        }

        private void RegisterForDesktopProcessEvents()
        {
            m_desktopProcessManager.ProcessStarted += DesktopProcess_Started;
            m_desktopProcessManager.ProcessStopped += DesktopProcess_Stopped;
        }

        /// <summary>
        /// Maps the stopped process type to a "closed" log event and records its window title and
        /// process name. An unmapped type throws from the conversion.
        /// </summary>
        void DesktopProcess_Stopped(object sender, MonitoredProcessEventArgs eventArgs)
        {
            EExamLogEventTypeArgs examLogEventTypeArgs = ConvertMonitoredProcessTypeToLogEvent(eventArgs.MonitoredProcessType);
            CreateAndSetUpLogMetadata(DebugInformation.CLocalExam_DesktopProcessStopped_Performed_On_BTLSPM, eventArgs.MainWindowTitle, eventArgs.ProcessName, examLogEventTypeArgs);
        }

        /// <summary>
        /// Maps the started process type to an "opened" log event and records its window title and
        /// process name.
        /// </summary>
        void DesktopProcess_Started(object sender, MonitoredProcessEventArgs eventArgs)
        {
            EExamLogEventTypeArgs examLogEventTypeArgs = ConvertMonitoredProcessTypeToLogEvent_ProcessStart(eventArgs.MonitoredProcessType);
            CreateAndSetUpLogMetadata(DebugInformation.CLocalExam_OnProcessCreation_Performed_On_BTLSPM, eventArgs.MainWindowTitle, eventArgs.ProcessName, examLogEventTypeArgs);
        }

        /// <summary>
        /// Nothing is logged while Keycode equals String.Empty. A null Keycode does not equal
        /// String.Empty, so it passes this check.
        /// </summary>
        private void CreateAndSetUpLogMetadata(string actionType, string windowTitle, string processName, EExamLogEventTypeArgs examLogEventTypeArgs)
        {
            if (Keycode == String.Empty)
                return;

            // The window title and process name are stored under the keys "wndTitle" and
            // "processName". XmlHelper turns them, with the action type, into the XML handed to
            // SetUpUserInteractionLogEvent.
            Dictionary<string, object> dataToStore = new Dictionary<string, object>
            {
                {"wndTitle", windowTitle},
                {"processName", processName}
            };

            SetUpUserInteractionLogEvent(XmlHelper.GetResponseXml(actionType, dataToStore),
                examLogEventTypeArgs);
        }

        /// <summary>
        /// Only LaunchedPlayer and StandardCalculator map to close events. Any other type throws an
        /// Exception whose message is formatted with the type.
        /// </summary>
        private EExamLogEventTypeArgs ConvertMonitoredProcessTypeToLogEvent(MonitoredProcessType processType)
        {
            EExamLogEventTypeArgs examLogEventTypeArgs;
            switch (processType)
            {
                case MonitoredProcessType.LaunchedPlayer:
                    examLogEventTypeArgs = EExamLogEventTypeArgs.LAUNCHED_PLAYER_WINDOW_CLOSED;
                    break;
                case MonitoredProcessType.StandardCalculator:
                    examLogEventTypeArgs = EExamLogEventTypeArgs.STANDARD_CALCULATOR_CLOSED;
                    break;
                default:
                    throw new Exception(String.Format(DebugInformation.CLocalExam_MonitoredProcessTypeToLogEvent_Conversion_Failed, processType));
            }
            return examLogEventTypeArgs;
        }

        /// <summary>
        /// Counterpart for process start: LaunchedPlayer and StandardCalculator map to their opened
        /// events, and every other type throws.
        /// </summary>
        private EExamLogEventTypeArgs ConvertMonitoredProcessTypeToLogEvent_ProcessStart(MonitoredProcessType processType)
        {
            EExamLogEventTypeArgs examLogEventTypeArgs;
            switch (processType)
            {
                case MonitoredProcessType.LaunchedPlayer:
                    examLogEventTypeArgs = EExamLogEventTypeArgs.LAUNCHED_PLAYER_OPENED;
                    break;
                case MonitoredProcessType.StandardCalculator:
                    examLogEventTypeArgs = EExamLogEventTypeArgs.STANDARD_CALCULATOR_OPENED;
                    break;
                default:
                    throw new Exception(string.Format(DebugInformation.CLocalExam_MonitoredProcessTypeToLogEvent_ProcessStart_Conversion_Failed, processType));
            }
            return examLogEventTypeArgs;
        }

        /// <summary>
        /// Relays the error code and message to ReportOpenAttachmentFailure subscribers. The stack
        /// trace is received but not passed on.
        /// </summary>
        void m_attachmentController_ReportOpenAttachmentFailure(EErrorCodes errorCode, string errorMessage, string errorStackTrace)
        {
            if (ReportOpenAttachmentFailure != null)
            {
                ReportOpenAttachmentFailure(errorCode, errorMessage);
            }
        }

        /// <summary>
        /// Any change to the attachment controller's process list is relayed through
        /// NotifyProcessChanged.
        /// </summary>
        void m_attachmentController_ProcessListChanged(object sender, System.EventArgs e)
        {
            NotifyProcessChanged();
        }

        /// <summary>
        /// Processes that do not need saving on exit are ignored. A CustomEditorProcessWrapper
        /// first saves itself, and the secure file is then saved by document id through
        /// SaveSecureFileAttach.
        /// </summary>
        void m_attachmentController_ProcessExited(object sender, ProcessExitedEventArgs e)
        {
            bool RequiresSaveOnExit = e.Process.RequiresSaveOnExit;

            if (RequiresSaveOnExit == false)
                return;

            if (e.Process is CustomEditorProcessWrapper)
            {
                e.Process.Save();
            }

            // The flag is read again from the process rather than from the local copy. If Save has
            // cleared it, the SaveSecureFileAttach call is skipped.
            if (e.Process.RequiresSaveOnExit == false)
                return;

            SaveSecureFileAttach(e.Process.DocId, false, true);
        }

    }
}
