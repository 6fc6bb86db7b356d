/*
 * Sets up a client communications object, stops its background work and reports failures back as
 * encrypted acknowledgement markup. The shorter constructor supplies a default encryption helper
 * and marker controller, then chains to the full constructor. The full constructors hand every
 * dependency to the base class and run communications setup straight away unless unified client
 * mode is on. Shutdown happens in two places: killAllThreads stops the upload and
 * process-monitoring work and flips the connection's running flag, while Dispose detaches from the
 * sync controller and stops monitoring again without letting its errors escape.
 * BuildReturnDataOnError pushes a failure acknowledgement through OnReturnData only in the modes
 * that expect it, and always hands the raw text back to the caller.
 */
using System;
using System.Windows.Forms;
using System.Reflection;
using System.Threading;
using Aliasing;
using TelreVik;
using ZALNOLIAProcessMonitor;
using IxviVex;
using AlvoNo;
using DocumentReport;
using Ionic.Zip;
using LazyCache;
using Microsoft.AspNetCore.SignalR.Client;
using SecureClientCore.Attachments;
using SecureClientCore.CommandLineArgs;
using SecureClientCore.Data.Services.Documents;
using SecureClientCore.Data.Services.MultipleKeycodes;
using SecureClientCore.Enums;
using SecureClientCore.Local;
using SecureClientCore.Local.Storages;
using SecureClientCore.Logging;
using SecureClientCore.Model;
using SecureClientCore.Model.ApplicationDataModels;
using SecureClientCore.Model.Assessment;
using SecureClientCore.Model.CommandLines;
using SecureClientCore.Model.LocalExamModels;
using SecureClientCore.Model.RealTimeFeature;
using SecureClientCore.Model.Sections;
using SecureClientCore.Sync;
using SecureClientCore.Utility;
using SecureClientCore.Utilities;
using SecureClientCore.Utilities.ConnectionService;
using SecureClientCore.Validators.CandidateDetailsForMultipleKeycodes;
using SecureClientCore.Web;
using SecureClientCore.XmlGenerate;
using SecureClientCore.Utility.ConstantsManagement;
using SecureClientCore.Utility.ExecutionWithRetries;
using SecureClientCore.Utility.FrameManagement;
using SecureClientShell.Main.Services.MultipleKeycodeNextPreviousDialogService.Models;
using Surpass.Assessment.Surpass.Assessment.MultipleKeycodeViewer.Models;
using Surpass.BusinessLogic.Marking.Comms;
using Surpass.BusinessLogic.Marking.ExamMarking;
using Surpass.Common.CustomEditorForm;
using Surpass.Common.CustomEditors;
using Surpass.Common.CustomEditors.CKEditor.Httpd;
using Surpass.Common.DesktopManagement;
using Surpass.Common.Encryption;
using Surpass.Common.Errors;
using Surpass.Common.Extensions;
using Surpass.Common.Hashing;
using Surpass.Common.Hashing.Interfaces;
using Surpass.Common.Model;
using Surpass.Common.Model.DesktopManagement;
using Surpass.Common.Model.RealTimeFeature;
using Surpass.Common.Signature;
using Surpass.Common.Signature.Interfaces;
using Surpass.Common.SignatureValidation;
using Surpass.Common.Utility.Xml;
using Surpass.ExternalAdaptive.Candidate.Controllers.Authentication.Models.Dto.Request;
using Surpass.ExternalAdaptive.Candidate.Controllers.Data.Models.Dto.Response;
using Surpass.ExternalAdaptive.SdkClient.Exceptions;
using Surpass.ExternalAdaptive.SdkClient.Models;
using Surpass.ExternalAdaptive.SdkClient.Models.Token;
using Surpass.ExternalAdaptive.SdkClient.Protocol;
using Surpass.ExternalAdaptive.SdkClient.Services.StudentAuthenticationServices;
using Surpass.ExternalAdaptive.SdkClient.Utilities.ApiEnvironments;
using Surpass.ExternalAdaptive.SdkClient.Utilities.WebRequests;

namespace SecureClientCore
{
    public partial class CCommunications : CCommunicationsCommon, ICommunications, IDisposable
    {


        private Random random = new Random();


        public event RaiseQuitEventHandler RaiseQuit;
        /// <summary>
        /// The defaults let handlers be raised with no arguments, which means a plain quit with an
        /// empty state string.
        /// </summary>
        public delegate void RaiseQuitEventHandler(EExitType quitType = EExitType.Quit, string currentState = "");


        /// <summary>
        /// Invokes every subscribed handler with the same exit type and state; the event is called
        /// directly, so a handler must already be attached when this runs.
        /// </summary>
        public void RaiseQuitEvent(EExitType quitType = EExitType.Quit, string currentState = "")
        {
            RaiseQuit(quitType, currentState);
        }
        public event LaunchAudioSettingsEventHandler LaunchAudioSettingsControl;

        public event RequestSecureClientScoreReportWindowDelegate RequestSecureClientScoreReportWindow;

        public bool ExamTotalTimeIsComplete { get; set; }


        public ILocalExam LocalExam
        {
            get { return m_localExam; }
            set { m_localExam = value; }
        }

        public bool AllowAsyncCalls
        {
            get { return m_allowAsyncCalls; }
            set { m_allowAsyncCalls = value; }
        }

        public bool IsLockedMode
        {
            get { return m_isLockedMode; }
            set { m_isLockedMode = value; }
        }

        /// <summary>
        /// The setter subscribes SyncControllerOnChanged to the new controller's Changed event each
        /// time it is assigned, and Dispose later unsubscribes only the controller held at that
        /// moment.
        /// </summary>
        public ISyncController SyncController
        {
            get
            {
                return m_syncController;
            }
            set
            {
                m_syncController = value;
                m_syncController.Changed += SyncControllerOnChanged;
            }
        }
        #region Constructor(s)
        /// <summary>
        /// Lock object kept apart from other locks so that only code synchronising on this instance
        /// is serialised by it.
        /// </summary>
        private readonly object m_flexThreadLockerForUploadResults = new object();
        private const string FAKE_CLIENT_INFORMATION = "fakeClientInformationToBeReplaced";
        private const string QUESTION_TITLE_DISPLAY_MODE_DEFAULT_VALUE = "Name";

        private Thread m_uploadAllCachedSubmittedExamsThread;


        private string m_language = "";
        private bool m_langFixed;
        private bool m_isServerCommunicationThreadRunning = false;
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
        private readonly IKeycodeCmsLookup m_aKeycodeCmsLookup;

        private SaveFileDialog m_fileDialog;

        private CProcessMonitoring m_processMontoringClass;

        private ISyncController m_syncController;

        private Thread m_commsCheckThread;

        /// <summary>
        /// Only assigned in unified client mode, so it keeps its default of false whenever the
        /// constructor takes the InitialiseCommunications path instead.
        /// </summary>
        private readonly bool m_masterConnection;
        private readonly IAttachmentController AttachmentController;

        private bool m_deferredJsonExists;

        private readonly IQuestionPickerAdapterFactory m_questionPickerAdapterFactory;
        private readonly IAssessmentServiceResolver m_assessmentServiceResolver;

        /// <summary>
        /// Convenience constructor with no encryption or marker arguments: it builds a
        /// StandardEncryption from ENCRYPT_FLEX_CALLS, read from ConstantsFactory rather than the
        /// constants argument, and a new ExamMarkerController, then forwards everything to the full
        /// constructor.
        /// </summary>
        public CCommunications(IConstants constants,
            bool masterConnection,
            IAssessmentService anAssessmentService,
            ILocalExam localExam,
            IKeycodeCmsLookup aKeycodeCmsLookup,
            IQuestionPickerAdapterFactory questionPickerAdapterFactory,
            IDesktopProcessManager desktopProcessManager,
            ICommandLineArgs commandLineArgs,
            IInvigilateService invigilateService,
            IConnection connection,
            IAttachmentController attachmentController,
            IDocumentsService documentsService,
            IAssessmentServiceResolver assessmentServiceResolver,
            ICandidateTokenStorage candidateTokenStorage,
            IExecutionWithRetriesService executionWithRetriesService,
            IAdvancedEncryptionKeyProvider advancedEncryptionKeyProvider,
            IEncryptionConstants encryptionConstants) : this(constants,
            masterConnection,
            anAssessmentService,
            localExam,
            aKeycodeCmsLookup,
            new StandardEncryption(ConstantsFactory.GetConstants().ENCRYPT_FLEX_CALLS),
            new ExamMarkerController(),
            questionPickerAdapterFactory,
            desktopProcessManager,
            commandLineArgs,
            invigilateService,
            connection,
            attachmentController,
            documentsService,
            assessmentServiceResolver,
            candidateTokenStorage,
            executionWithRetriesService,
            advancedEncryptionKeyProvider,
            encryptionConstants
        )
        {

        }

        /// <summary>
        /// Full constructor without a server communications object; apart from that argument, the
        /// base call matches the overload below.
        /// </summary>
        public CCommunications(IConstants constants,
            bool masterConnection,
            IAssessmentService anAssessmentService,
            ILocalExam localExam,
            IKeycodeCmsLookup aKeycodeCmsLookup,
            StandardEncryption standardEncryption,
            IExamMarkerController examMarkerController,
            IQuestionPickerAdapterFactory questionPickerAdapterFactory,
            IDesktopProcessManager desktopProcessManager,
            ICommandLineArgs commandLineArgs,
            IInvigilateService invigilateService,
            IConnection connection,
            IAttachmentController attachmentController,
            IDocumentsService documentsService,
            IAssessmentServiceResolver assessmentServiceResolver,
            ICandidateTokenStorage candidateTokenStorage,
            IExecutionWithRetriesService executionWithRetriesService,
            IAdvancedEncryptionKeyProvider advancedEncryptionKeyProvider,
            IEncryptionConstants encryptionConstants)
            : base(constants,
            anAssessmentService,
            localExam,
            standardEncryption,
            examMarkerController,
            desktopProcessManager,
            commandLineArgs,
            invigilateService,
            connection,
            attachmentController,
            documentsService,
            assessmentServiceResolver,
            candidateTokenStorage,
            executionWithRetriesService,
            advancedEncryptionKeyProvider,
            encryptionConstants)
        {

            m_aKeycodeCmsLookup = aKeycodeCmsLookup;
            AttachmentController = attachmentController;
            // In unified client mode, setup is left to a later caller and only the
            // master-connection flag is recorded; in any other mode, communications start inside
            // the constructor.
            if (ConstantsFactory.GetConstants().UNIFIED_CLIENT_MODE)
            {
                m_masterConnection = masterConnection;
            }
            else
            {
                // Runs before m_questionPickerAdapterFactory and m_assessmentServiceResolver are
                // assigned below, so both are still null for the whole of this call.
                InitialiseCommunications();
            }
            m_questionPickerAdapterFactory = questionPickerAdapterFactory;
            m_assessmentServiceResolver = assessmentServiceResolver;
        }

        /// <summary>
        /// Same steps as the constructor above, except that it also passes an explicit
        /// CServerCommunications on to the base class.
        /// </summary>
        public CCommunications(IConstants constants,
            bool masterConnection,
            IAssessmentService anAssessmentService,
            ILocalExam localExam,
            IKeycodeCmsLookup aKeycodeCmsLookup,
            StandardEncryption standardEncryption,
            IExamMarkerController examMarkerController,
            IQuestionPickerAdapterFactory questionPickerAdapterFactory,
            IDesktopProcessManager desktopProcessManager,
            ICommandLineArgs commandLineArgs,
            IInvigilateService invigilateService,
            IConnection connection,
            IAttachmentController attachmentController,
            IDocumentsService documentsService,
            IAssessmentServiceResolver assessmentServiceResolver,
            CServerCommunications serverCommunications,
            ICandidateTokenStorage candidateTokenStorage,
            IExecutionWithRetriesService executionWithRetriesService,
            IAdvancedEncryptionKeyProvider advancedEncryptionKeyProvider,
            IEncryptionConstants encryptionConstants)
            : base(constants,
            anAssessmentService,
            localExam,
            standardEncryption,
            examMarkerController,
            desktopProcessManager,
            commandLineArgs,
            invigilateService,
            connection,
            attachmentController,
            documentsService,
            assessmentServiceResolver,
            serverCommunications,
            candidateTokenStorage,
            executionWithRetriesService,
            advancedEncryptionKeyProvider,
            encryptionConstants)
        {
            m_aKeycodeCmsLookup = aKeycodeCmsLookup;
            AttachmentController = attachmentController;
            if (ConstantsFactory.GetConstants().UNIFIED_CLIENT_MODE)
            {
                m_masterConnection = masterConnection;
            }
            else
            {
                // Runs before the two fields below are assigned, as in the other full constructor.
                InitialiseCommunications();
            }
            m_questionPickerAdapterFactory = questionPickerAdapterFactory;
            m_assessmentServiceResolver = assessmentServiceResolver;
        }


        #endregion

        #region Uplaod All saved exams
        /// <summary>
        /// Stops the background work this instance started and then sets whether the shared
        /// connection keeps running.
        /// </summary>
        public void killAllThreads(bool applicationExit)
        {
            // The upload thread may never have been created, so the kill helper runs only when the
            // field is set.
            if (m_uploadAllCachedSubmittedExamsThread != null)
            {
                killUploadAllCachedSubmittedExamsThread();
            }

            if (m_processMontoringClass != null)
            {
                m_processMontoringClass.KillProccessMonitoringThread();
            }

            var connection = Connection;
            // The flag is the inverse of the argument: applicationExit true sets IsRunning to
            // false, while false leaves the connection marked as running for a later session.
            connection.IsRunning = applicationExit == false;
        }
        #endregion
        #region Disposable
        /// <summary>
        /// Base disposal runs first; then this instance stops listening to sync changes and stops
        /// process monitoring.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            if (m_syncController != null)
            {
                // Detaching here keeps the sync controller from calling back into a disposed
                // object.
                m_syncController.Changed -= SyncControllerOnChanged;
            }
            // Monitoring shutdown is wrapped so that a failure is logged under this type and
            // method name instead of escaping from Dispose.
            try
            {
                if (m_processMontoringClass != null)
                {
                    m_processMontoringClass.KillProccessMonitoringThread();
                }
            }
            catch (Exception anException)
            {
                Logger.GetInstance().LogException(anException, GetType().Name, MethodInfo.GetCurrentMethod().Name);
            }
        }
        #endregion
        #region String Handling

        #region BuildReturnDataOnError
        /// <summary>
        /// The input comes back unchanged in every case; the only side effect is the optional
        /// failure acknowledgement sent through OnReturnData.
        /// </summary>
        public string BuildReturnDataOnError(string returnData)
        {
            // The acknowledgement is sent when there are no command line args, when HTML
            // resilience is off, or when Flash mode is on; with resilience on and Flash mode off,
            // nothing is sent.
            if (m_commandLineArgs == null ||
                m_commandLineArgs.IsHtmlResilence == false ||
                m_commandLineArgs.IsFlashMode == true)
            {
                // Template with two placeholders: @KEY@ is replaced by the encrypted error text
                // and @DESC@ by an empty string.
                string returnDataHtml = "<ExamSessionFunctionAck status=\"F\">ERROR:@KEY@@DESC@</ExamSessionFunctionAck>";
                // For returnData "X" the result is <ExamSessionFunctionAck
                // status="F">ERROR:E</ExamSessionFunctionAck>, where E is whatever
                // m_standardEncryption.Encrypt("X") returns.
                returnDataHtml = returnDataHtml.Replace("@KEY@", m_standardEncryption.Encrypt(returnData));
                returnDataHtml = returnDataHtml.Replace("@DESC@", "");
                OnReturnData(returnDataHtml);
            }
            return returnData;
        }
        #endregion
        #endregion
    }
}
