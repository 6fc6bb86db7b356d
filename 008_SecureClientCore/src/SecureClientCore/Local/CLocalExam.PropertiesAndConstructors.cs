/*
 * Holds the state of a locally running exam: settings, file paths, tokens, style and
 * time-extension helpers, along with the constructors that wire in its collaborators. The longer
 * constructor stores the injected services and subscribes to attachment-controller events. When
 * not in unified client mode, it also clears out processes left from an earlier run. It finishes
 * by hooking desktop process start and stop events, so monitored processes are written to the
 * exam's user-interaction log. The event handlers forward attachment failures, refresh the process
 * log when the process list changes, and save secure file attachments when an editing process
 * exits.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Surpass.Common.CustomEditors.CustomEditorForm;
using Surpass.Common.DesktopManagement;
using Surpass.Common.Hashing;
using Surpass.BusinessLogic.QuestionPicker.Framework.Interfaces;
using Surpass.Common.Model;
using Surpass.Common.Utility.Xml;
using SecureClientCore.Attachments;
using SecureClientCore.CDNResources;
using SecureClientCore.CommandLineArgs;
using SecureClientCore.Data;
using SecureClientCore.Data.FileStorage;
using SecureClientCore.Data.Services.Documents;
using SecureClientCore.Local.Enums;
using SecureClientCore.Local.MetaData;
using SecureClientCore.Local.Result;
using SecureClientCore.Local.Session;
using SecureClientCore.Local.Storages;
using SecureClientCore.Local.Validations;
using SecureClientCore.Local.Validations.Contracts;
using SecureClientCore.Logging;
using SecureClientCore.Model;
using SecureClientCore.Model.ExamStructure;
using SecureClientCore.Model.Html;
using SecureClientCore.StyleProfile;
using SecureClientCore.TimeExtension;
using SecureClientCore.Utility;
using SecureClientCore.Utility.Core;
using SecureClientCore.Utility.Data;
using SecureClientCore.Utility.ExecutionWithRetries;
using SecureClientCore.Web;
using SecureClient.Common;
using Surpass.Common.Signature;
using TelreVik;
using System.Security.Cryptography;
using Newtonsoft.Json.Linq;
using ListOfGroupedItem = System.Collections.Generic.List<System.Tuple<int, bool, SecureClientCore.Web.AssessmentServiceProxyFactory.FullProxyType>>;
using ListOfTuple = System.Collections.Generic.List<System.Tuple<string, string, SecureClientCore.StyleProfile.AttachedDocumentsController.EAttachedDocumentTypes>>;
using SecureClientCore.Local.ResumeCodeGeneration;
using SecureClientCore.Local.Stimulus;
using Surpass.Common.Locking.Interfaces;
using Surpass.Common.Characteristic.Interfaces;

namespace SecureClientCore.Local
{
    public partial class CLocalExam : CLocalExamBase, ILocalExam, IDisposable
    {
        #region Member Variables
        public SecureClientUISettings SecureClientUISettings { get; set; }

        /// <summary>
        /// Setting the language also switches the thread language. Assigning the value it already
        /// holds returns early, so ChangeThreadLanguage runs only on a real change.
        /// </summary>
        public string ExamLanguage
        {
            get
            {
                return _examLanguage;
            }
            set
            {
                if (_examLanguage == value)
                {
                    return;
                }

                _examLanguage = value;
                ChangeThreadLanguage(value);
            }
        }
        #endregion

        #region Safe Event Calling

        /// <summary>
        /// Custom accessors that update the backing delegate bmv without a lock.
        /// </summary>
        public event EventHandler<string> StyleSettingChanged
        {
            // Reads bmv, builds the combined delegate, and swaps it in only if bmv still holds the
            // value that was read. If another thread changed bmv in between, CompareExchange
            // returns that newer value and the loop retries from it, so no concurrent subscription
            // is lost.
            add
            {
                EventHandler<string> handler;
                EventHandler<string> original = bmv;
                do
                {
                    handler = original;
                    EventHandler<string> handler1 = (EventHandler<string>)Delegate.Combine(handler, value);
                    original = Interlocked.CompareExchange(ref bmv, handler1, handler);
                }
                while ((object)original != (object)handler);
            }
            // Uses the same compare-and-swap retry loop as add, but with Delegate.Remove. Removing
            // a handler that was never added leaves the list unchanged.
            remove
            {
                EventHandler<string> handler;
                EventHandler<string> original = bmv;
                do
                {
                    handler = original;
                    EventHandler<string> handler1 = (EventHandler<string>)Delegate.Remove(handler, value);
                    original = Interlocked.CompareExchange(ref bmv, handler1, handler);
                }
                while ((object)original != (object)handler);
            }
        }

        public int ErrorCodeOnUpload { get; private set; }

        #endregion

        public AttachedFilesStorage AttachedFilesStorage { get; private set; }

        /// <summary>
        /// Raises bms with this instance as sender and empty event args. Nothing happens when bms
        /// has no subscribers.
        /// </summary>
        private void setupCompleted()
        {
            if (bms != null)
            {
                bms(this, new EventArgs());
            }
        }

        public XmlDocument StructureXml
        {
            get => m_StructureXml;
            set => m_StructureXml = value;
        }

        /// <summary>
        /// Raises the StyleSettingChanged event through its backing delegate bmv, passing the
        /// styling string through unchanged. Nothing happens when no handler is subscribed.
        /// </summary>
        public void styleSettingChanged(string styling)
        {
            if (bmv != null)
            {
                bmv(this, styling);
            }
        }

        /// <summary>
        /// Invokes bmu with this instance and the given string. It is skipped when bmu is null.
        /// </summary>
        private void htmlResilenceAttachedSaved(string a)
        {
            if (bmu != null)
            {
                bmu(this, a);
            }
        }

        /// <summary>
        /// Builds a path by appending fileId directly to a stored prefix, with no separator added,
        /// so each prefix has to end with one. Tool loading takes priority. Next comes grouped-item
        /// loading, which uses the FilePath of the first grouped reference whose ContentId equals
        /// fileId. Otherwise the last item path is used. For example, prefix "C:\items\" with id
        /// "42" gives "C:\items\42".
        /// </summary>
        public string GetAttachedFilePath(string fileId)
        {
            if (LoadingTool)
            {
                return m_lastToolPath + fileId;
            }

            return LoadingGroupedItems ? m_groupedItemReferences.Find(gIr => gIr.ContentId == fileId).FilePath + fileId : m_lastItemPath + fileId;
        }

        public string Token
        {
            get => m_token;
            set => m_token = value;
        }

        public bool EnableLogging
        {
            get => m_enableLogging;
            set => m_enableLogging = value;
        }

        public bool ExamDurationChanged
        {
            get => m_isExamDurationChanged;

            set => m_isExamDurationChanged = value;
        }

        /// <summary>
        /// Fetches the token lazily. When the stored token is null or empty,
        /// SetTokenAndExamInstanceIdFromServer is called first, and the getter then returns
        /// whatever the storage holds afterwards. The setter writes straight to the storage and
        /// makes no server call.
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
            set => _candidateTokenStorage.Token = value;
        }

        public string AttachedDocumentsFilter => m_attachedDocumentsFilter;

        public string SecureFileAttachOrignalPath
        {
            get => m_secureFileAtatchedOrignalPath;

            set => m_secureFileAtatchedOrignalPath = value;
        }

        /// <summary>
        /// Read-only. While a tool is loading, it returns the tool attach location; otherwise it
        /// returns the saved attach location.
        /// </summary>
        public string SecureFileAttachLocation
        {
            get
            {
                return LoadingTool ? m_secureFileAttachLocation : m_savedSecureFileAttachLocation;
            }
        }

        public bool LoadingTool
        {
            get => m_loadingTool;
            set => m_loadingTool = value;
        }

        /// <summary>
        /// No setter here, so this flag changes only inside the class.
        /// </summary>
        public bool LoadingGroupedItems
        {
            get => m_loadingGroupedItems;
        }

        public string SecureFileAttachPath
        {
            get => m_secureFileAttachedPath;
            set => m_secureFileAttachedPath = value;
        }

        /// <summary>
        /// Never returns null. When no manifest is stored, each call returns a new empty manifest
        /// that is not kept, so changes made to it are not retained.
        /// </summary>
        public StyleProfileManifest StyleProfileManifest => m_styleProfileManifest ?? new StyleProfileManifest();

        public bool AllowCloseWithoutSubmit => m_allowCloseWithoutSubmit;

        /// <summary>
        /// Created on first read from the local data store, the encryptor, the local-data
        /// encryption password and the shared logger. Those fields should already be set before the
        /// first read. The setter can replace the instance, for example with a test double.
        /// </summary>
        public ITimeExtension TimeExtensionManager
        {
            get
            { 
            return m_timeExtension ??
                   (m_timeExtension = new CTimeExtension(m_data, m_Encryptor, m_EncryptionPasswordForLocalData,
                       Logger.GetInstance()));
            }
            set => m_timeExtension = value;
        }
        
        /// <summary>
        /// Created lazily as a FileSystemHelper on first read unless one has already been assigned
        /// through the setter.
        /// </summary>
        public IFileSystemHelper FileSystemHelper
        {
            get 
            {
                return fileSystemHelper ??
                  (fileSystemHelper = new FileSystemHelper());
            }
            set => fileSystemHelper = value;
        }


        #region CTOR
        /// <summary>
        /// Convenience overload that chains to the full constructor. It supplies default instances
        /// for the section parser, the resume-code hash generator and the storage, and it uses the
        /// shared Logger instance.
        /// </summary>
        public CLocalExam(IConstants constants, IAssessmentService anAssessmentService, IAssessmentServiceResolver anAssessmentServiceResolver, IData aDataRef,
            IStyleProfileController styleProfile, ICDNResourceController cdnResourceController, IExamMarkerController examMarkerController,
            IHelperMethods helperMethods, IQuestionPickerAdapterFactory questionPickerAdapterFactory, IDesktopProcessManager desktopProcessManager,
            ICommandLineArgs commandLineArgs, IInvigilateService invigilateService,
            ILockDownClass lockDownClass, IAttachmentController attachmentController,
            IDocumentsService documentsService, ICandidateTokenStorage candidateTokenStorage, IExecutionWithRetriesService executionWithRetriesService,
            IAdvancedEncryptionKeyProvider advancedEncryptionKeyProvider, IEncryptionConstants encryptionConstants
            , IExamStructureStorage examStructureStorage = null, IItemWorkspaceManager itemWorkspaceManager = null,
            bool shouldResisterExitEvent = true)
            : this(constants, anAssessmentService, anAssessmentServiceResolver, aDataRef,
            styleProfile, cdnResourceController, examMarkerController, helperMethods, questionPickerAdapterFactory,
            new ExamSectionParser(), new ResumeCodeHashGenerator(), desktopProcessManager, commandLineArgs, Logger.GetInstance(),
            invigilateService, lockDownClass, new Storage(), attachmentController, documentsService,
            candidateTokenStorage, executionWithRetriesService, advancedEncryptionKeyProvider, encryptionConstants, 
            examStructureStorage, itemWorkspaceManager, shouldResisterExitEvent)
        {
        }

        /// <summary>
        /// CTOR
        /// </summary>
        public CLocalExam(IConstants constants, IAssessmentService anAssessmentService, IAssessmentServiceResolver anAssessmentServiceResolver, IData aDataRef,
            IStyleProfileController styleProfile, ICDNResourceController cdnResourceController, IExamMarkerController examMarkerController,
            IHelperMethods helperMethods, IQuestionPickerAdapterFactory questionPickerAdapterFactory,
            IExamSectionParser examSectionParser, IResumeCodeHashGenerator resumeCodeHashGenerator, IDesktopProcessManager desktopProcessManager,
            ICommandLineArgs commandLineArgs, ILogger logger, IInvigilateService invigilateService,
            ILockDownClass lockDownClass, IStorage storage, IAttachmentController attachmentController,
            IDocumentsService documentsService, ICandidateTokenStorage candidateTokenStorage, IExecutionWithRetriesService executionWithRetriesService, 
            IAdvancedEncryptionKeyProvider advancedEncryptionKeyProvider, IEncryptionConstants encryptionConstants,
            IExamStructureStorage examStructureStorage = null, IItemWorkspaceManager itemWorkspaceManager = null,
            bool shouldResisterExitEvent = true) : base(constants, anAssessmentService, anAssessmentServiceResolver, aDataRef, logger, invigilateService, storage, helperMethods, commandLineArgs, documentsService, candidateTokenStorage, executionWithRetriesService, advancedEncryptionKeyProvider, encryptionConstants)
        {
            // The attachment controller handlers are attached here, before the rest of the fields
            // are assigned. An event raised during construction could therefore reach a handler
            // while later fields are still unset.
            AttachedFilesStorage = new AttachedFilesStorage();

            m_attachmentController = attachmentController;
            m_attachmentController.ReportOpenAttachmentFailure += m_attachmentController_ReportOpenAttachmentFailure;
            m_attachmentController.ProcessListChanged += m_attachmentController_ProcessListChanged;

            m_examStructureStorage = examStructureStorage;
            m_examMarkerController = examMarkerController;
            _cdnResourceController = cdnResourceController;

            m_desktopProcessManager = desktopProcessManager;
            m_lockDownClass = lockDownClass;

            // ProcessExited is subscribed only when requested. Without it, exiting editor
            // processes trigger neither a save nor SaveSecureFileAttach.
            if (shouldResisterExitEvent)
            {
                m_attachmentController.ProcessExited += m_attachmentController_ProcessExited;
            }

            m_DoNotPromptOnNavigate = new List<int>();

            // Cleanup of earlier processes is skipped in unified client mode. In the other mode,
            // any exception during cleanup is logged as a warning with code 97 and construction
            // continues.
            if (!m_constants.UNIFIED_CLIENT_MODE)
            {
                try
                {
                    CleanPreviouslyRunningProcess();
                }
                catch (Exception e)
                {
                    m_logger.LogWarning(e.Message,
                        "SecureClientCore",
                        "There was an error cleaning up previously running processes.", 97);
                    // Edge case for if client crashes mid acf state; Ignore exception we just want to cleanup is possible.
                    // Assessment could still be continued without clean up.
                }
            }

            m_styleProfile = styleProfile;
            m_helperMethods = helperMethods;
            m_ExamReader = ExamMarkingReader.GetInstance();

            m_resumeCodeHashGenerator = resumeCodeHashGenerator;
            m_questionPickerAdapterFactory = questionPickerAdapterFactory;
            m_examSectionParser = examSectionParser;
            m_itemWorkspaceManager = itemWorkspaceManager;
            // The section map starts empty. Process monitoring is hooked last, after every field
            // has been assigned.
            m_examSections = new Dictionary<int, IExamSection>();
            SetupProcessEventMonitor();
        }

        #endregion

        #region Process Monitoring

        /// <summary>
        /// Subscribes to start and stop events from the desktop process manager. Each event is
        /// mapped to an exam log event type and written to the process event log.
        /// </summary>
        private void SetupProcessEventMonitor()
        {
            m_desktopProcessManager.ProcessStarted += DesktopProcessManager_OnProcessStarted;
            m_desktopProcessManager.ProcessStopped += DesktopProcessManager_OnProcessStopped;
        }

        /// <summary>
        /// Only AcfClient and Odbc process types are mapped. Any other type makes the mapping
        /// method throw, and that exception comes out of this handler.
        /// </summary>
        private void DesktopProcessManager_OnProcessStopped(object arg1, MonitoredProcessEventArgs args)
        {
            var exaLogEvent = GetExamLogEventTypeForStoppedProcess(args.MonitoredProcessType);

            SendToProcessEventLog(ProcessStopped, args.MainWindowTitle, args.ProcessName, exaLogEvent);
        }

        private void DesktopProcessManager_OnProcessStarted(object arg1, MonitoredProcessEventArgs args)
        {
            var processStopped = GetExamLogEventTypeForStartProcess(args.MonitoredProcessType);

            SendToProcessEventLog(ProcessStarted, args.MainWindowTitle, args.ProcessName, processStopped);
        }

        /// <summary>
        /// Returns early when Keycode equals the empty string, so no log event is recorded.
        /// Otherwise the two values go into a dictionary, become response XML under the event name,
        /// and are passed on with the event type.
        /// </summary>
        private void SendToProcessEventLog(string eventName, string mainWindowTitle, string processName, EExamLogEventTypeArgs eventType)
        {
            if (Keycode == string.Empty)
            {
                return;
            }

            var data = new Dictionary<string, object>
            {
                {Constants.DATA_ACF_PROCESS_NAME, mainWindowTitle},
                {Constants.DATA_EVENT_TYPE, processName}
            };

            SetUpUserInteractionLogEvent(XmlHelper.GetResponseXml(eventName, data), eventType);
        }

        /// <summary>
        /// Maps AcfClient to AcfClosed and Odbc to ODBCStopped. It throws for any other process
        /// type.
        /// </summary>
        private EExamLogEventTypeArgs GetExamLogEventTypeForStoppedProcess(MonitoredProcessType processName)
        {
            switch (processName)
            {
                case MonitoredProcessType.AcfClient:
                    return EExamLogEventTypeArgs.AcfClosed;
                case MonitoredProcessType.Odbc:
                    return EExamLogEventTypeArgs.ODBCStopped;
                default:
                    throw new Exception($"No Event Type defined for {processName}");
            }
        }

        /// <summary>
        /// Maps AcfClient to AcfStarted and Odbc to ODBCStarted. It throws for any other process
        /// type, as the stop mapping does.
        /// </summary>
        private EExamLogEventTypeArgs GetExamLogEventTypeForStartProcess(MonitoredProcessType processName)
        {
            switch (processName)
            {
                case MonitoredProcessType.AcfClient:
                    return EExamLogEventTypeArgs.AcfStarted;
                case MonitoredProcessType.Odbc:
                    return EExamLogEventTypeArgs.ODBCStarted;
                default:
                    throw new Exception($"No Event Type defined for {processName}");
            }
        }
        #endregion

        /// <summary>
        /// Forwards the error code and message to bmr when it is set. The details argument is not
        /// passed on.
        /// </summary>
        private void m_attachmentController_ReportOpenAttachmentFailure(EErrorCodes errorCode, string message, string details)
        {
            if (bmr != null)
            {
                bmr(errorCode, message);
            }
        }

        #region AttachmentController
        /// <summary>
        /// Any change in the attachment controller's process list triggers a refresh of the process
        /// log.
        /// </summary>
        private void m_attachmentController_ProcessListChanged(object sender, EventArgs e)
        {
            RefreshProcessLog();
        }

        /// <summary>
        /// Only processes flagged RequiresSaveOnExit are handled. Custom editor wrappers skip the
        /// local Save call but still reach SaveSecureFileAttach below. Every other flagged process
        /// is saved first, and then SaveSecureFileAttach runs for its document id.
        /// </summary>
        private void m_attachmentController_ProcessExited(object sender, ProcessExitedEventArgs e)
        {
            if (e.Process.RequiresSaveOnExit)
            {
                if (e.Process is CustomEditorProcessWrapper customEditorProcessWrapper)
                {
                    // no need to do save for SCO based editors. These are SC-aware, hence take care of their own local data save and submission.
                }
                else
                {
                    e.Process.Save();
                }
            }

            // Processes that do not require a save return here, so SaveSecureFileAttach is never
            // called for them.
            if (!e.Process.RequiresSaveOnExit)
            {
                return;
            }

            SaveSecureFileAttach(e.Process.DocId, true, false);
        }
        #endregion AttachmentController

    }
}
