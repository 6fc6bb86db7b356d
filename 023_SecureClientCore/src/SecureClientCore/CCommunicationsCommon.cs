namespace SecureClientCore
{
    using System;
    using System.Windows.Forms;
    using Surpass.Common.DesktopManagement;
    using Surpass.Common.Encryption;
    using SecureClientCore.Attachments;
    using SecureClientCore.CommandLineArgs;
    using SecureClientCore.Data;
    using SecureClientCore.Data.Services.Documents;
    using SecureClientCore.Local;
    using SecureClientCore.Local.Storages;
    using SecureClientCore.Logging;
    using SecureClientCore.Utility;
    using SecureClientCore.Utility.ExecutionWithRetries;
    using SecureClientCore.Web;
    using Surpass.Common.Windows.UnmanagedDlls;

    /// <summary>
    /// What the communication layers (the candidate's CCommunications and the admin console's CAdminCommunications)
    /// share: the services they are built with, and the return of a call's result to the delivery page through
    /// the ReturnData event.
    /// </summary>
    public abstract class CCommunicationsCommon : IDisposable
    {
        public delegate void ReturnDataEventHandler(string data);

        /// <summary>
        /// Raised with the data a call hands back to the delivery page.
        /// </summary>
        public event ReturnDataEventHandler ReturnData;

        protected readonly IConstants m_constants;
        protected IHelperMethods m_helper;
        protected ILocalExam m_localExam;
        protected readonly StandardEncryption m_standardEncryption;
        protected readonly IExamMarkerController m_examMarkerController;
        protected readonly IDesktopProcessManager m_desktopProcessManager;
        protected readonly ICommandLineArgs m_commandLineArgs;
        protected readonly IInvigilateService m_invigilateService;
        protected readonly IConnection m_connection;
        protected readonly IDocumentsService m_documentsService;
        protected readonly IAssessmentService m_assessmentServiceWeb;
        protected readonly CServerCommunications m_serverCommunications;
        protected readonly ICandidateTokenStorage m_candidateTokenStorage;
        protected readonly IExecutionWithRetriesService m_executionWithRetriesService;
        protected readonly IAdvancedEncryptionKeyProvider m_advancedEncryptionKeyProvider;
        protected readonly IEncryptionConstants m_encryptionConstants;
        protected readonly CLocalAdmin m_localAdmin;
        protected readonly CSecureClientAliasingController m_aliasingController = new CSecureClientAliasingController();
        protected readonly object m_flexThreadLocker = new object();
        protected CClientInformation m_currentClientInformation = new CClientInformation();
        protected OpenFileDialog m_openFileDialog;
        protected string m_adminConsoleUserName = string.Empty;
        protected string m_adminConsolePassword = string.Empty;

        protected CCommunicationsCommon(
            IConstants constants,
            IAssessmentService assessmentService,
            ILocalExam localExam,
            StandardEncryption standardEncryption,
            IExamMarkerController examMarkerController,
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
            : this(constants, assessmentService, localExam, standardEncryption, examMarkerController, desktopProcessManager,
                commandLineArgs, invigilateService, connection, attachmentController, documentsService, assessmentServiceResolver,
                new CServerCommunications(localExam, connection, documentsService, assessmentServiceResolver),
                candidateTokenStorage, executionWithRetriesService, advancedEncryptionKeyProvider, encryptionConstants)
        {
        }

        protected CCommunicationsCommon(
            IConstants constants,
            IAssessmentService assessmentService,
            ILocalExam localExam,
            StandardEncryption standardEncryption,
            IExamMarkerController examMarkerController,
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
        {
            m_constants = constants;
            m_assessmentServiceWeb = assessmentService;
            m_localExam = localExam;
            m_standardEncryption = standardEncryption;
            m_examMarkerController = examMarkerController;
            m_desktopProcessManager = desktopProcessManager;
            m_commandLineArgs = commandLineArgs;
            m_invigilateService = invigilateService;
            m_connection = connection;
            m_documentsService = documentsService;
            m_serverCommunications = serverCommunications;
            m_candidateTokenStorage = candidateTokenStorage;
            m_executionWithRetriesService = executionWithRetriesService;
            m_advancedEncryptionKeyProvider = advancedEncryptionKeyProvider;
            m_encryptionConstants = encryptionConstants;
            m_helper = new CHelperMethods(new UnmanagedDllFactory());
            m_localAdmin = new CLocalAdmin(examMarkerController, m_helper, DataBaseQueries.GetInstance());
        }

        /// <summary>
        /// The folder of the delivery page's files.
        /// </summary>
        public string AssessmentDeliveryPath { get; set; }

        public IHelperMethods HelperMethods
        {
            get { return m_helper; }
        }

        /// <summary>
        /// Hands a call's result back: raised as ReturnData (wrapped in a log event, the data encrypted) unless the
        /// page is the HTML delivery, which takes the returned string itself.
        /// </summary>
        protected string buildReturnData(string returnData, string functionName)
        {
            if (m_commandLineArgs is not { IsHtmlResilence: true } || m_commandLineArgs.IsFlashMode)
            {
                var logEvent = new CLogEvent(functionName);
                logEvent.Append(returnData);

                OnReturnData(logEvent.ToString().Replace("</LogData>", $@"{m_standardEncryption.Encrypt(returnData)}</LogData>"));
            }

            return returnData;
        }

        /// <summary>
        /// Hands an admin console call's error back to the page as an error message.
        /// </summary>
        protected string buildReturnDataOnErrorForAdminConsole(string returnData)
        {
            var logEvent = new CLogEvent("Call admin console returndata");
            logEvent.Append("Error Occurred");

            OnReturnData(logEvent.ToString().Replace("<MessageType>0</MessageType>", "<MessageType>1</MessageType>")
                .Replace("</LogData>", $@"{m_standardEncryption.Encrypt(returnData)}</LogData>"));

            return returnData;
        }

        protected void OnReturnData(string data)
        {
            ReturnData?.Invoke(data);
        }

        public virtual void Dispose()
        {
            m_openFileDialog?.Dispose();
            m_openFileDialog = null;
        }
    }
}
