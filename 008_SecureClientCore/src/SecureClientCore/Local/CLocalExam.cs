using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using TelreVik;
using Surpass.BusinessLogic.QuestionPicker.Framework.Interfaces;
using Surpass.Common.DesktopManagement;
using Surpass.Common.Hashing;
using SecureClientCore.Attachments;
using SecureClientCore.Model.ExamStructure;
using SecureClientCore.StyleProfile;
using SecureClientCore.TimeExtension;
using SecureClientCore.Utility;

namespace SecureClientCore.Local
{
    /// <summary>
    /// Provides a local exam.
    /// </summary>
    public partial class CLocalExam : CLocalExamBase, ILocalExam, IDisposable
    {
        #region Private fields

        private string m_lastItemPath;

        private string m_lastToolPath;

        private readonly string m_UserID;

        private int m_examAlreadyDownloaded = 0;

        private bool m_isExamDurationChanged = false;

        private string m_secureFileAttachLocation;

        private string m_savedSecureFileAttachLocation;

        private string m_secureFileAttachedPath;

        private string m_secureFileAtatchedOrignalPath;

        /// <summary>
        /// Readonly with an initial 0, so it stays 0 unless a constructor assigns it.
        /// </summary>
        private readonly int m_uploadedSecureFileId = 0;

        /// <summary>
        /// Readonly fixes only the list reference. Its entries can still be added or removed, and
        /// duplicate ints are allowed.
        /// </summary>
        private readonly List<int> m_DoNotPromptOnNavigate = new List<int>();

        /// <summary>
        /// Readonly, so this thread can only be assigned in a declaration or constructor. The same
        /// reference is kept for the life of the exam.
        /// </summary>
        private readonly Thread m_secureFileProcessMonitoringThread;

        private readonly IAttachmentController m_attachmentController;

        private readonly IHelperMethods m_helperMethods;

        private readonly IExamMarkingReader m_ExamReader;

        private bool m_loadingTool;

        private bool m_loadingGroupedItems;

        /// <summary>
        /// Readonly, so it keeps its default of false unless a constructor assigns it.
        /// </summary>
        private readonly bool m_ctrlButtonClicked;

        private StyleProfileManifest m_styleProfileManifest;

        private bool m_allowCloseWithoutSubmit;
        private bool m_isSetInBackAfterPaused;

        private List<GroupedItemReference> m_groupedItemReferences;
        private readonly IQuestionPickerAdapterFactory m_questionPickerAdapterFactory;

        private XDocument m_structureXDocument;

        private readonly IExamSectionParser m_examSectionParser;

        private readonly IResumeCodeHashGenerator m_resumeCodeHashGenerator;

        private readonly IDesktopProcessManager m_desktopProcessManager;

        private readonly IExamStructureStorage m_examStructureStorage;

        private readonly IItemWorkspaceManager m_itemWorkspaceManager;

        private readonly ILockDownClass m_lockDownClass;

        private const string ProcessStarted = "ProcessStarted";

        private const string ProcessStopped = "ProcessStopped";

        /// <summary>
        /// The ISO 639-1 code for English.
        /// </summary>
        private const string DefaultLanguage = "en";

        /// <summary>
        /// Locking needs the same instance every time, or threads would lock different objects and
        /// not exclude each other. Being readonly, it can only be assigned in a declaration or
        /// constructor.
        /// </summary>
        private readonly object _saveLockObject;

        private bool _isDisposed;

        /// <summary>
        /// Readonly fixes only the dictionary reference, not its contents. Each int key maps to at
        /// most one section.
        /// </summary>
        private readonly Dictionary<int, IExamSection> m_examSections;

        private string _examLanguage;

        private ITimeExtension m_timeExtension;

        private IFileSystemHelper fileSystemHelper;
        #endregion Private fields

        #region Protected constants

        /// <summary>
        /// Standard naming of total scheduled break time.
        /// </summary>
        protected const string ATTRIBUTE_NAV_TOTAL_SCHEDULEDBREAKTIME = "totalScheduledBreakTimeUsed";

        /// <summary>
        /// Standard naming of total unscheduled break time.
        /// </summary>
        protected const string ATTRIBUTE_NAV_TOTAL_UNSCHEDULEDBREAKTIME = "totalUnscheduledBreakTimeUsed";

        #endregion Protected constants

        #region Public Events

        /// <summary>
        /// Describes a method that will handle the <see cref="ReportSecureFileAttachResponse"/> event notifications.
        /// </summary>
        /// <param name="secureFileResponse">The status indicator while loading files.</param>
        public delegate void ReportSecureFileAttachResponseHandler(string secureFileResponse);

        /// <summary>
        /// Describes a method that will handle the <see cref="ReportOpenAttachmentFailure"/> event notifications.
        /// </summary>
        /// <param name="messageText">Error message when file is unable to open.</param>
        /// <param name="caption">Title of the message.</param>
        /// <param name="buttons">Location of string buttons.</param>
        /// <param name="icon">Depicts a warning alert.</param>
        public delegate void ReportOpenAttachmentFailureHandler(string messageText, string caption, DialogResult buttons, MessageBoxIcon icon);

        /// <summary>
        /// The event raised containing status indicator messages while loading files.
        /// </summary>
        /// <returns>A <see cref="ReportSecureFileAttachResponseHandler"/> with the status indicator message.</returns>
        public event ReportSecureFileAttachResponseHandler ReportSecureFileAttachResponse;

        /// <summary>
        /// The event raised containing error message while unable to open attachments.
        /// </summary>
        /// <returns>A <see cref="ReportOpenAttachmentFailureHandler"/> with the error message.</returns>
        public event ReportOpenAttachmentFailureHandler ReportOpenAttachmentFailure;

        /// <summary>
        /// Event raised indicating that setup has completed and the local exam can be stared when the start exam button 
        /// is clicked.
        /// </summary>
        public event EventHandler SetupCompleted;

        /// <summary>
        /// Event raised indicating that Exam View has opened an Attachment
        /// </summary>
        public event EventHandler AttachmentOpen;

        /// <summary>
        /// Handlers receive a string argument. With no subscribers this field-like event is null,
        /// so raising it needs a null check.
        /// </summary>
        public event EventHandler<string> HtmlResilenceAttachedAutoSaved;

        #endregion Public Events
    }
}
