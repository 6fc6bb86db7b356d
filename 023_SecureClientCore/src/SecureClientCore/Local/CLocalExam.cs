/*
 * Declares the events, injected collaborator references, string constants and mutable state of a
 * partial exam class that also implements IDisposable; the members here hold state and run no code
 * of their own.
 */
using TelreVik;
using Surpass.BusinessLogic.QuestionPicker.Framework.Interfaces;
using Surpass.Common.DesktopManagement;
using Surpass.Common.Hashing;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Xml.Linq;
using SecureClientCore.Attachments;
using SecureClientCore.Model.ExamStructure;
using SecureClientCore.StyleProfile;
using SecureClientCore.TimeExtension;
using SecureClientCore.Utility;

namespace SecureClientCore.Local
{
	public partial class CLocalExam : CLocalExamBase, ILocalExam, System.IDisposable
	{
		public event ReportSecureFileAttachResponseHandler ReportSecureFileAttachResponse;

		public event ReportOpenAttachmentFailureHandler ReportOpenAttachmentFailure;

		public event EventHandler SetupCompleted;

		public event EventHandler AttachmentOpen;

		public event EventHandler<string> HtmlResilenceAttachedAutoSaved;

		/// <summary>
		/// Same delegate type as the HtmlResilenceAttachedAutoSaved event, but a plain field, so
		/// the delegate can be stored, compared or cleared as a value.
		/// </summary>
		private EventHandler<string> m_htmlResilenceEventHandler;

		private string m_lastItemPath;

		private string m_lastToolPath;

		private readonly string m_UserID;

		private int m_examAlreadyDownloaded;

		// helps to identify in the exam starting if exam duration has been changed or not
		private bool m_isExamDurationChanged;

		private string m_secureFileAttachLocation;

		private string m_savedSecureFileAttachLocation;

		private string m_secureFileAttachedPath;

		private string m_secureFileAtatchedOrignalPath;

		private readonly int m_uploadedSecureFileId;

		/// <summary>
		/// Only the list reference is readonly; its contents can still be added to or removed after
		/// construction.
		/// </summary>
		private readonly List<int> m_DoNotPromptOnNavigate;

		/// <summary>
		/// Readonly fields can be assigned only in a field initializer or a constructor, so this
		/// thread reference cannot be replaced later.
		/// </summary>
		private readonly Thread m_secureFileProcessMonitoringThread;

		private readonly IAttachmentController m_attachmentController;

		private readonly IHelperMethods m_helperMethods;

		private readonly IExamMarkingReader m_ExamReader;

		private bool m_loadingTool;

		private bool m_loadingGroupedItems;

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
		/// A two-letter language code.
		/// </summary>
		private const string DefaultLanguage = "en";

		/// <summary>
		/// Kept readonly so every thread that locks on it uses the same instance; reassigning it
		/// would let two threads hold different locks at once.
		/// </summary>
		private readonly object _saveLockObject;

		private bool _isDisposed;
		/// <summary>
		/// Keyed by int, so adding a second section under an existing key with Add throws rather
		/// than overwriting.
		/// </summary>
		private readonly Dictionary<int, IExamSection> m_examSections;
		private string _examLanguage;
		private ITimeExtension m_timeExtension;
		private IFileSystemHelper fileSystemHelper;

		/// <summary>
		/// Protected constants are visible to derived classes, and their values are compiled into
		/// any code that reads them.
		/// </summary>
		protected const string ATTRIBUTE_NAV_TOTAL_SCHEDULEDBREAKTIME = "totalScheduledBreakTimeUsed";
		protected const string ATTRIBUTE_NAV_TOTAL_UNSCHEDULEDBREAKTIME = "totalUnscheduledBreakTimeUsed";
	}
}
