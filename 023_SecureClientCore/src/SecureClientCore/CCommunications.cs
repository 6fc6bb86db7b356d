/*
 * Builds the client's communications object from injected services, passes most of them to the
 * CCommunicationsCommon base, and holds the state flags and events that the rest of the partial
 * class uses. The three constructors differ only in what they supply to the base: default
 * encryption and marking objects, caller-supplied ones, or an extra CServerCommunications
 * instance. Assigning SyncController subscribes EventHandlerGetSecureClientInformation to the
 * controller's Changed event, and Dispose removes that subscription. On shutdown, killAllThreads
 * stops the driver-wait, process-monitoring, data-sender and listener threads, and Dispose stops
 * process monitoring again and logs any failure.
 */
namespace SecureClientCore
{
    using TelreVik;
    using Easy.MessageHub;
    using Surpass.Common.Encryption;
    using FontAwesome.Sharp;
    using System;
    using System.Diagnostics;
    using System.Security.Principal;
    using System.Threading;
    using System.Windows.Forms;
    using SecureClientCore.Sync;
    using SecureClientCore.Utility;
    using SecureClientCore.Enums;
    using SecureClientCore.Logging;
    using SecureClientCore.CommandLineArgs;
    using SecureClientCore.Attachments;
    using SecureClientCore.Local;
    using SecureClientCore.Web;
    using SecureClientCore.Local.Storages;
    using SecureClientCore.Utility.ExecutionWithRetries;

	using Autofac.Extras.AggregateService;
	using CefSharp;
	using CefSharp.WinForms;
	using CefSharp.WinForms.Internals;
	using Surpass.BusinessLogic.Marking;
	using Surpass.Common.CustomEditors;
	using Surpass.Common.CustomEditors.CustomEditorForm;
	using Surpass.Common.DesktopManagement;
	using Surpass.Common.Errors;
	using Surpass.Common.Hashing;
	using Surpass.Common.Model;
	using Surpass.Common.Signature;
	using Surpass.Common.Utility.Xml;
	using SecureClientCore.Data;

    public partial class CCommunications : CCommunicationsCommon, ICommunications, System.IDisposable
    {
        /// <summary>
        /// One generator per instance; new Random objects created in quick succession on .NET
        /// Framework can share a time-based seed and repeat values.
        /// </summary>
        private Random random = new Random();

        /// <summary>
        /// Handlers receive how the client is exiting plus a free-text description of the state it
        /// was in at that moment.
        /// </summary>
        public delegate void RaiseQuitEventHandler(SecureClientCore.Enums.EExitType quitType, string currentState);

        public event RaiseQuitEventHandler RaiseQuit;

        public bool ExamTotalTimeIsComplete { get; set; }

        /// <summary>
        /// Forwards straight to the RaiseQuit subscribers; a call with no arguments reports
        /// EExitType.Quit and an empty state string.
        /// </summary>
        public void RaiseQuitEvent(SecureClientCore.Enums.EExitType quitType = SecureClientCore.Enums.EExitType.Quit, string currentState = "")
        {
            this.RaiseQuit(quitType, currentState);
        }

        public event LaunchAudioSettingsEventHandler LaunchAudioSettingsControl;

        /// <summary>
        /// Exposes the same m_localExam object that the constructors pass to the base class, so
        /// replacing it here changes the exam the shared code works on.
        /// </summary>
        public SecureClientCore.Local.ILocalExam LocalExam
        {
            get
            {
                return this.m_localExam;
            }
            set
            {
                this.m_localExam = value;
            }
        }

        public event RequestSecureClientScoreReportWindowDelegate RequestSecureClientScoreReportWindow;

        /// <summary>
        /// A plain flag that starts false; this file only stores it and never reads it to change
        /// behaviour.
        /// </summary>
        public bool AllowAsyncCalls
        {
            get
            {
                return m_allowAsyncCalls;
            }
            set
            {
                m_allowAsyncCalls = value;
            }
        }

        /// <summary>
        /// Starts false and is only stored here; whatever locked-mode behaviour exists depends on
        /// other code reading this flag.
        /// </summary>
        public bool IsLockedMode
        {
            get
            {
                return m_isLockedMode;
            }

            set
            {
                m_isLockedMode = value;
            }
        }

        /// <summary>
        /// Lock object kept for the whole lifetime of the instance so that any code locking on it
        /// synchronises with the same monitor.
        /// </summary>
        private readonly object m_flexThreadLockerForUploadResults = new object();
        private const string FAKE_CLIENT_INFORMATION = "fakeClientInformationToBeReplaced";
        private const string QUESTION_TITLE_DISPLAY_MODE_DEFAULT_VALUE = "Name";
        private Thread m_uploadAllCachedSubmittedExamsThread;
        private string m_language = "";
        private bool m_langFixed;
        private bool m_isServerCommunicationThreadRunning;
        private bool m_isOfflineAtSubmission;

        private bool m_isLockedMode = false;
        
        private string m_savedSupportedFileTypes = "";
        private string m_savedDocId = "";
        private string m_savedItemId = "";
        private string m_savedExamSessionId = "";
        private double m_savedMaxFileSize;
        private string m_savedReturnStringSaveAttachment;        
        private string[] m_savedFileTypesArray;

        private string m_colourPrefForegroundColour;
        private string m_colourPrefBackgroundColour;
        
        private bool m_allowAsyncCalls = false;        

        private readonly SecureClientCore.Utility.IKeycodeCmsLookup m_aKeycodeCmsLookup;
        private System.Windows.Forms.SaveFileDialog m_fileDialog;

        /// <summary>
        /// The setter is the only place the Changed subscription is made, so a controller passed in
        /// any other way does not notify this object.
        /// </summary>
        public SecureClientCore.Sync.ISyncController SyncController
        {
            get
            {
                return m_syncController;
            }
            set
            {
                m_syncController = value;
                // Subscribed after storing the field, so Dispose can find and unsubscribe this
                // same controller through m_syncController.
                m_syncController.Changed += EventHandlerGetSecureClientInformation;
            }
        }

        private CProcessMonitoring m_processMontoringClass;
        private SecureClientCore.Sync.ISyncController m_syncController = null; 
        private System.Threading.Thread m_commsCheckThread;

        /// <summary>
        /// Fixed at construction; each constructor assigns it and nothing else can change it later.
        /// </summary>
        private readonly bool m_masterConnection;

        private readonly SecureClientCore.Attachments.IAttachmentController AttachmentController;

        private bool m_deferredJsonExists = false;

        private readonly SecureClientCore.Utility.IQuestionPickerAdapterFactory m_questionPickerAdapterFactory = null;

        private readonly SecureClientCore.Web.IAssessmentServiceResolver m_assessmentServiceResolver;       

        /// <summary>
        /// Convenience overload: it creates a StandardEncryption configured from the global
        /// ENCRYPT_FLEX_CALLS constant and a fresh ExamMarkerController, then chains to the next
        /// constructor, which does all of the work.
        /// </summary>
        public CCommunications(
            SecureClientCore.Utility.IConstants constants,
            bool masterConnection,
            SecureClientCore.Web.IAssessmentService anAssessmentService,
            SecureClientCore.Local.ILocalExam localExam,
            SecureClientCore.Utility.IKeycodeCmsLookup aKeycodeCmsLookup,
            SecureClientCore.Utility.IQuestionPickerAdapterFactory questionPickerAdapterFactory,
            Surpass.Common.DesktopManagement.IDesktopProcessManager desktopProcessManager,
            SecureClientCore.CommandLineArgs.ICommandLineArgs commandLineArgs,
            SecureClientCore.Web.IInvigilateService invigilateService,
            SecureClientCore.Utility.IConnection connection,
            SecureClientCore.Attachments.IAttachmentController attachmentController,
            SecureClientCore.Data.Services.Documents.IDocumentsService documentsService,
            SecureClientCore.Web.IAssessmentServiceResolver assessmentServiceResolver,
            SecureClientCore.Local.Storages.ICandidateTokenStorage candidateTokenStorage,
            SecureClientCore.Utility.ExecutionWithRetries.IExecutionWithRetriesService executionWithRetriesService,
            SecureClientCore.Utility.IAdvancedEncryptionKeyProvider advancedEncryptionKeyProvider,
            SecureClientCore.Utility.IEncryptionConstants encryptionConstants)
            : this(constants, masterConnection, anAssessmentService, localExam, aKeycodeCmsLookup, new StandardEncryption(ConstantsFactory.GetConstants().ENCRYPT_FLEX_CALLS), new ExamMarkerController(), questionPickerAdapterFactory, desktopProcessManager, commandLineArgs, invigilateService, connection, attachmentController, documentsService, assessmentServiceResolver, candidateTokenStorage, executionWithRetriesService, advancedEncryptionKeyProvider, encryptionConstants)
        {
            
        }

        /// <summary>
        /// Lets callers or tests supply their own encryption and marker controller; everything
        /// except the fields set below goes to the base constructor.
        /// </summary>
        public CCommunications(
            SecureClientCore.Utility.IConstants constants,
            bool masterConnection,
            SecureClientCore.Web.IAssessmentService anAssessmentService, 
            SecureClientCore.Local.ILocalExam localExam, 
            SecureClientCore.Utility.IKeycodeCmsLookup aKeycodeCmsLookup,
            Surpass.Common.Encryption.StandardEncryption standardEncryption,
            IExamMarkerController examMarkerController,
            SecureClientCore.Utility.IQuestionPickerAdapterFactory questionPickerAdapterFactory,
            Surpass.Common.DesktopManagement.IDesktopProcessManager desktopProcessManager,
            SecureClientCore.CommandLineArgs.ICommandLineArgs commandLineArgs,
            SecureClientCore.Web.IInvigilateService invigilateService,
            SecureClientCore.Utility.IConnection connection,
            SecureClientCore.Attachments.IAttachmentController attachmentController,
            SecureClientCore.Data.Services.Documents.IDocumentsService documentsService,
            SecureClientCore.Web.IAssessmentServiceResolver assessmentServiceResolver,
            SecureClientCore.Local.Storages.ICandidateTokenStorage candidateTokenStorage,
            SecureClientCore.Utility.ExecutionWithRetries.IExecutionWithRetriesService executionWithRetriesService,
            SecureClientCore.Utility.IAdvancedEncryptionKeyProvider advancedEncryptionKeyProvider,
            SecureClientCore.Utility.IEncryptionConstants encryptionConstants) : base(constants, anAssessmentService, localExam,standardEncryption, examMarkerController, desktopProcessManager, commandLineArgs, invigilateService, connection, attachmentController, documentsService, assessmentServiceResolver, candidateTokenStorage, executionWithRetriesService, advancedEncryptionKeyProvider, encryptionConstants)
        {
            this.m_masterConnection = masterConnection;
            this.AttachmentController = attachmentController;

            this.m_aKeycodeCmsLookup = aKeycodeCmsLookup;

            // The check reads the global ConstantsFactory value, not the constants parameter; in
            // unified client mode monitoring is never started, so m_processMontoringClass stays
            // null, and later null checks depend on that.
            if (!ConstantsFactory.GetConstants().UNIFIED_CLIENT_MODE)
            {
                InitProcessMonitoring();
            }

            m_questionPickerAdapterFactory = questionPickerAdapterFactory;

            this.m_assessmentServiceResolver = assessmentServiceResolver; 
        }

        /// <summary>
        /// Same setup as the previous overload, but it hands an existing CServerCommunications to
        /// the base constructor instead of letting the base provide its own.
        /// </summary>
        public CCommunications(
            SecureClientCore.Utility.IConstants constants,
            bool masterConnection,
            SecureClientCore.Web.IAssessmentService anAssessmentService,
            SecureClientCore.Local.ILocalExam localExam,
            SecureClientCore.Utility.IKeycodeCmsLookup aKeycodeCmsLookup,
            Surpass.Common.Encryption.StandardEncryption standardEncryption,
            IExamMarkerController examMarkerController,
            SecureClientCore.Utility.IQuestionPickerAdapterFactory questionPickerAdapterFactory,
            Surpass.Common.DesktopManagement.IDesktopProcessManager desktopProcessManager,
            SecureClientCore.CommandLineArgs.ICommandLineArgs commandLineArgs,
            SecureClientCore.Web.IInvigilateService invigilateService,
            SecureClientCore.Utility.IConnection connection,
            SecureClientCore.Attachments.IAttachmentController attachmentController,
            SecureClientCore.Data.Services.Documents.IDocumentsService documentsService,
            SecureClientCore.Web.IAssessmentServiceResolver assessmentServiceResolver,
            CServerCommunications serverCommunications,
            SecureClientCore.Local.Storages.ICandidateTokenStorage candidateTokenStorage,
            SecureClientCore.Utility.ExecutionWithRetries.IExecutionWithRetriesService executionWithRetriesService,
            SecureClientCore.Utility.IAdvancedEncryptionKeyProvider advancedEncryptionKeyProvider,
            SecureClientCore.Utility.IEncryptionConstants encryptionConstants) : base(constants, anAssessmentService, localExam, standardEncryption, examMarkerController, desktopProcessManager, commandLineArgs, invigilateService, connection, attachmentController, documentsService, assessmentServiceResolver, serverCommunications, candidateTokenStorage, executionWithRetriesService, advancedEncryptionKeyProvider, encryptionConstants)
        {
            // The field assignments match the other constructor, so both paths leave the object in
            // the same state apart from the server communications given to the base.
            this.m_aKeycodeCmsLookup = aKeycodeCmsLookup;
            this.m_masterConnection = masterConnection;
            this.AttachmentController = attachmentController;

            if (!ConstantsFactory.GetConstants().UNIFIED_CLIENT_MODE)
            {
                InitProcessMonitoring();
            }

            m_questionPickerAdapterFactory = questionPickerAdapterFactory;

            this.m_assessmentServiceResolver = assessmentServiceResolver;
        }

        /// <summary>
        /// Stops background work in a fixed order: first the driver-wait thread, then process
        /// monitoring, then the data-queue sender and the common-server listener on the CConnection
        /// singleton. Each is skipped if it is null.
        /// </summary>
        public void killAllThreads(bool applicationExit)
        {
            // Thread.Abort is supported only on .NET Framework; on .NET Core and later it throws
            // PlatformNotSupportedException.
            if(WaitForDriversThreadHandler != null)
                WaitForDriversThreadHandler.Abort();
            if (m_processMontoringClass != null)
                m_processMontoringClass.KillProccessMonitoringThread();
            // The getter is called twice, once for the null check and once for the stop call; both
            // calls must return the same sender for the stop to reach the thread that was checked.
            if (CConnection.GetInstance().GetDataQueueSender() != null)
                CConnection.GetInstance().GetDataQueueSender().StopDataSenderThread();
            if (CConnection.GetInstance().GetCommonServerCommunicator() != null)
                CConnection.GetInstance().GetCommonServerCommunicator().StopCommonServerListeningThread();
            // IsRunning is set to the opposite of applicationExit: passing true (the app is
            // closing) leaves the connection marked not running, while passing false leaves it
            // marked running, for example when threads are stopped without exiting.
            CConnection.GetInstance().IsRunning = false == applicationExit;
        }

        /// <summary>
        /// Overrides the base Dispose so that the base cleanup runs first, followed by this class's
        /// own event and thread cleanup.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();

            if (m_syncController != null) 
            {
                // Unsubscribing stops the controller from keeping this object alive and from
                // calling its handler after disposal.
                m_syncController.Changed -= EventHandlerGetSecureClientInformation;
            }

            // Errors while stopping the monitoring thread are logged and swallowed, so Dispose
            // always returns normally even if this step fails.
            try
            {
                if (m_processMontoringClass != null)
                {
                    m_processMontoringClass.KillProccessMonitoringThread();
                }
            }
            catch(System.Exception e1)
            {
                // Both a technical message and a user-facing message are passed to the logger
                // along with the exception; no rethrow follows.
                SecureClientCore.Logging.Logger.GetInstance().LogException(e1, "Error killing Process monitoring thread", "Unable to kill process monitoring thread", 13);
            }
            
        }
    }
}
