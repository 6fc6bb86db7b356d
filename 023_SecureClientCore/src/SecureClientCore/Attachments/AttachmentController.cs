/*
 * Opens documents in external programs and tracks each launched process as a RunningAttachment in
 * a private list. It raises events when that list changes, when an attachment opens, when a
 * process exits and when an open fails. Every open request is packed into
 * LoadingAttachmentParameters and sent through OpenAttachmentInternal. That method reuses the
 * tracked entry for the same path while its window is still open; otherwise it resolves an
 * executable, creates the process, waits for its window and records it. A _launchingDocument flag
 * makes a second request return null while a launch is under way, and the exit handler unhooks
 * events, removes the entry and hands focus back to the main form and the other windows.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using TelreVik;
using SecureClient.Common;
using SecureClientCore.CommandLineArgs;
using SecureClientCore.Logging;
using SecureClientCore.Utility;
using Surpass.Common.DesktopManagement;

namespace SecureClientCore.Attachments
{
    public partial class AttachmentController : IAttachmentController
    {
        #region Fields

        private readonly IConstants _constants;
        private readonly IHelperMethods _helperMethods;
        private readonly IDesktopProcessManager _desktopProcessManager;
        private readonly ICommandLineArgs _commandLineArgs;
        private readonly ILockDownClass _lockDownClass;
        private readonly MainFormInfo _mainFormInfo;
        private readonly IPhotoViewerRunner _photoViewerRunner;
        /// <summary>
        /// Set for the length of OpenAttachmentInternal and cleared again by both failure reports;
        /// while it is true, further open requests return null instead of starting a second launch.
        /// </summary>
        private bool _launchingDocument;
        /// <summary>
        /// Holds only non-shared attachments; shared source material is opened but never added, so
        /// the hide, kill, close and matching methods that walk this list never see it.
        /// </summary>
        private readonly List<RunningAttachment> _runningAttachments = new List<RunningAttachment>();
        /// <summary>
        /// Result of the most recent Ctrl-key check in CreateRunningAttachment; when true, that
        /// open is reported as a failure and no process is started.
        /// </summary>
        private bool _ctrlButtonClicked = false;

        #endregion

        #region Constructors

        /// <summary>
        /// Dependencies are stored without null checks, so a missing one only fails when a method
        /// first uses it.
        /// </summary>
        public AttachmentController(IConstants constants, IHelperMethods helperMethods, IDesktopProcessManager desktopProcessManager,
            ICommandLineArgs commandLineArgs, ILockDownClass lockDownClass,
            MainFormInfo mainFormInfo, IPhotoViewerRunner photoViewerRunner)
        {
            _constants = constants;
            _helperMethods = helperMethods;
            _commandLineArgs = commandLineArgs;
            _lockDownClass = lockDownClass;
            _desktopProcessManager = desktopProcessManager;
            _photoViewerRunner = photoViewerRunner;
            _mainFormInfo = mainFormInfo;
        }
        #endregion

        /// <summary>
        /// Handler signature for ReportOpenAttachmentFailure: the error code, the message text
        /// chosen by the reporting overload, and the executable path (null when a custom editor
        /// throws).
        /// </summary>
        public delegate void ReportOpenAttachmentFailureHandler(EErrorCodes error, string failureReason, string program);

        public event ReportOpenAttachmentFailureHandler ReportOpenAttachmentFailure;
        public event EventHandler ProcessListChanged;
        public event EventHandler AttachmentOpened;
        public event EventHandler<ProcessExitedEventArgs> ProcessExited;

        /// <summary>
        /// Returns the live list rather than a snapshot, so callers see later additions and
        /// removals made by opens and by the exit handler.
        /// </summary>
        public IEnumerable<RunningAttachment> RunningAttachments
        {
            get { return _runningAttachments; }
        }

        #region Methods

        /// <summary>
        /// Entries flagged as minimized are filtered out first; the rest are raised together in
        /// front of the main form handle.
        /// </summary>
        public void ShowAllNotMinimizedAttachments()
        {
            var notMinimizedAttachments = _runningAttachments.Where(a => a.IsMinimized == false).ToList();
            _helperMethods.BringWindowsToFront(notMinimizedAttachments, _mainFormInfo.Handle);
        }

        /// <summary>
        /// The window handle is looked up again through the helper instead of using the stored
        /// Window, and the lookup is told whether an external video player argument is set
        /// (non-empty).
        /// </summary>
        public void BringProcessToFront(RunningAttachment runningAttachment)
        {
            if (runningAttachment.Process == null)
            {
                return;
            }

            var windowHandle = _helperMethods.GetHandleIfAttachmentOpened(runningAttachment, GetMatchingRunningAttachment, !string.IsNullOrEmpty(_commandLineArgs.ExternalVideoPlayer));

            runningAttachment.Process.BringToFront(windowHandle, _mainFormInfo.Handle, _helperMethods.BringToFront);
        }

        /// <summary>
        /// Minimized entries are skipped here; HideMinimizedAttachments deals with them separately.
        /// </summary>
        public void HideActiveAttachments()
        {
            foreach (var runningAttachment in _runningAttachments)
            {
                var isMinimized = runningAttachment.IsMinimized;
                if (!isMinimized)
                {
                    _helperMethods.HideAttachmentWindow(runningAttachment);
                }
            }
        }

        public void HideMinimizedAttachments()
        {
            foreach (var runningAttachment in _runningAttachments)
            {
                _helperMethods.HideMinimizedWindowsCompletely(runningAttachment);
            }
        }

        public void HideMinimizedSourceMaterial(RunningAttachment runningAttachment)
        {
            _helperMethods.HideMinimizedWindowsCompletely(runningAttachment);
        }

        /// <summary>
        /// Distinct ensures a process shared by several entries is killed once; a process with a
        /// positive Id is ended by id through the helper, and one whose Id is zero or negative is
        /// ended through its own Kill.
        /// </summary>
        public void KillAttachmentsBeforeApplicationExit()
        {
            var processes = _runningAttachments.Select(runningAttachment => runningAttachment.Process).Distinct().ToArray();
            for (var i = 0; i < processes.Length; i++)
            {
                var process = processes[i];
                if (process.Id > 0)
                {
                    _helperMethods.KillProcessById(process.Id);
                }
                else
                {
                    process.Kill();
                }
            }
        }

        /// <summary>
        /// When an attachment comes back, including an existing one reused for the same path, its
        /// ReadOnly flag is forced to true; null comes back when the open failed or another launch
        /// was in progress.
        /// </summary>
        public void OpenAttachmentReadonly(string filePath)
        {
            var runningAttachment = OpenAttachmentInternal(new
                LoadingAttachmentParameters
                {
                    FilePath = filePath,
                    IsReadOnly = true
                });
            if (runningAttachment != null)
            {
                runningAttachment.ReadOnly = true;
            }
        }

        /// <summary>
        /// Opened read-only as source material with the label passed to the process manager;
        /// because IsShared is set, the attachment is returned to the caller but never added to the
        /// tracked list.
        /// </summary>
        public RunningAttachment OpenSharedSourceMaterialAttachment(string filePath, string labelName)
        {
            return OpenAttachmentInternal(new
                LoadingAttachmentParameters
                {
                    FilePath = filePath,
                    IsReadOnly = true,
                    IsSourceMaterial = true,
                    IsShared = true,
                    LabelName = labelName
                });
        }

        /// <summary>
        /// Unlike the shared variant this one is tracked, so CloseNonSharedSourceMaterials can kill
        /// it later.
        /// </summary>
        public RunningAttachment OpenNonSharedSourceMaterialAttachment(string filePath)
        {
            return OpenAttachmentInternal(new
                LoadingAttachmentParameters
                {
                    FilePath = filePath,
                    IsReadOnly = true,
                    IsSourceMaterial = true
                });
        }

        /// <summary>
        /// The only editable open: IsReadOnly stays false, so the process requires a save on exit,
        /// and the watching action is registered on the process's DocId; the resulting attachment
        /// is discarded.
        /// </summary>
        public void OpenAttachment(string filePath, Action<string, bool, bool> watchingAction)
        {
            OpenAttachmentInternal(new
            LoadingAttachmentParameters
            {
                FilePath = filePath,
                WatchingAction = watchingAction
            });
        }

        /// <summary>
        /// ToList takes a snapshot because the exit handler removes entries from the tracked list.
        /// Each custom editor that is not source material is saved, closed and then waited on in
        /// turn, so the next editor is not touched until the previous one has exited.
        /// </summary>
        public void SaveAndCloseCustomEditorProcesses()
        {
            var customEditorProcessWrappers = _runningAttachments
                .Where(ra => ra.IsSourceMaterial == false)
                .Select(ra => ra.Process).OfType<CustomEditorProcessWrapper>().ToList();
            foreach (var customEditorProcessWrapper in customEditorProcessWrappers)
            {
                customEditorProcessWrapper.Save();
                customEditorProcessWrapper.Close();
                customEditorProcessWrapper.WaitForExit();
            }
        }

        /// <summary>
        /// The array copy keeps the loop stable while exit handlers remove entries; only
        /// source-material entries in the tracked list are killed, which leaves shared ones alone.
        /// </summary>
        public void CloseNonSharedSourceMaterials()
        {
            var processes = _runningAttachments.Where(ra => ra.IsSourceMaterial).Select(ra => ra.Process).ToArray();
            for (var i = 0; i < processes.Length; i++)
            {
                processes[i].Kill();
            }
        }

        /// <summary>
        /// DoEvents lets pending window messages run first. A newly launched attachment with a
        /// non-zero Window gets three BringToFront calls; an existing one, or one whose Window is
        /// zero, gets two.
        /// </summary>
        public void BringLaunchedProcessToFront(RunningAttachment runningAttachment, bool isExisting)
        {
            Application.DoEvents();
            var windowToRestore = _mainFormInfo.Handle;
            if (runningAttachment.Window != IntPtr.Zero && !isExisting)
            {
                runningAttachment.Process.BringToFront(runningAttachment.Window, windowToRestore, _helperMethods.BringToFront);
            }
            runningAttachment.Process.BringToFront(runningAttachment.Window, windowToRestore, _helperMethods.BringToFront);
            runningAttachment.Process.BringToFront(runningAttachment.Window, windowToRestore, _helperMethods.BringToFront);
        }

        #endregion

        #region Common methods

        /// <summary>
        /// Looks up a tracked entry by path, checks whether its window is still open, then either
        /// reuses it or removes it and launches a new process. AttachmentOpened is raised whether
        /// or not an attachment was obtained.
        /// </summary>
        private RunningAttachment OpenAttachmentInternal(LoadingAttachmentParameters loadingAttachmentParameters)
        {
            if (_launchingDocument)
            {
                return null;
            }

            RunningAttachment runningAttachment = null;
            bool existingAttachment;

            try
            {
                // Set inside the try so the finally clears it even when an exception escapes the
                // launch.
                _launchingDocument = true;

                var filePath = loadingAttachmentParameters.FilePath;
                runningAttachment = GetRunningAttachmentByFilePath(filePath);
                existingAttachment = TryBringExistingRunningAttachmentToFront(runningAttachment);
                runningAttachment = GetUsableRunningAttachment(runningAttachment, existingAttachment, loadingAttachmentParameters);

                if (runningAttachment != null)
                {
                    BringLaunchedProcessToFront(runningAttachment, existingAttachment);
                }

                // Reusing an existing entry does not add to the list, so the list-changed event is
                // raised here only when the IsHtmlResilence argument is set.
                if (existingAttachment && _commandLineArgs.IsHtmlResilence)
                {
                    OnProcessListChanged();
                }
                OnAttachmentOpened();
            }
            finally
            {
                _launchingDocument = false;
            }

            return runningAttachment;
        }

        /// <summary>
        /// Substitution happens only when no executable was found and both BYOD and office
        /// simulation are enabled. The Excel test runs before the Word test, so the Word path wins
        /// if both helpers accept the extension.
        /// </summary>
        private string ModifyExecutableFilePathIfSimulationEnabled(string executableFilePath, LoadingAttachmentParameters loadingAttachmentParameters)
        {
            if (string.IsNullOrEmpty(executableFilePath) && _commandLineArgs.ByodEnabled
                                                         && _commandLineArgs.OfficeSimulationEnabled)
            {
                var extension = Path.GetExtension(loadingAttachmentParameters.FilePath);

                if (_helperMethods.IsExcelFile(extension))
                {
                    executableFilePath = _constants.DefaultExcelSimulationExecutablePath;
                }

                if (_helperMethods.IsWordFile(extension))
                {
                    executableFilePath = _constants.DefaultWordSimulationExecutablePath;
                }
            }

            return executableFilePath;
        }

        /// <summary>
        /// The program is resolved in order: helper lookup (which takes the external video player
        /// argument), simulation substitution, path normalising for source material under
        /// simulation, and the photo viewer for recognised images. If all of these leave it empty,
        /// a failure is reported and null returned.
        /// </summary>
        private RunningAttachment CreateRunningAttachment(LoadingAttachmentParameters loadingAttachmentParameters)
        {
            var executableFilePath =
                _helperMethods.GetExecutableProgramPathForFile(loadingAttachmentParameters.FilePath, _commandLineArgs.ExternalVideoPlayer);
            executableFilePath = ModifyExecutableFilePathIfSimulationEnabled(executableFilePath, loadingAttachmentParameters);

            if (loadingAttachmentParameters.IsSourceMaterial && _commandLineArgs.ByodEnabled &&
                _commandLineArgs.OfficeSimulationEnabled && !string.IsNullOrEmpty(executableFilePath))
            {
                executableFilePath = LowerCaseExecutableFilePath(executableFilePath);
            }

            if (string.IsNullOrEmpty(executableFilePath))
            {
                // Supplying the photo viewer's DLL path makes CreateProcess take its photo viewer
                // branch when the file name matches there.
                if (_helperMethods.IsRecognisedImageFile(loadingAttachmentParameters.FilePath))
                    executableFilePath = _photoViewerRunner.GetApplicationDllPath();


                if (string.IsNullOrEmpty(executableFilePath))
                {
                    var extension = Path.GetExtension(loadingAttachmentParameters.FilePath);
                    // The message depends on whether the document has an extension at all; the
                    // extended message is formatted with that extension.
                    var text = string.IsNullOrEmpty(extension)
                        ? Constants.Strings["93616"]
                        : string.Format(Constants.Strings["93635"], extension);
                    ReportOpenAttachmentFailureWithEventArgs(text, EErrorCodes.FAILED_TO_OPEN_ATTACHMENT, executableFilePath);
                    return null;
                }
            }

            // Checked only after the program is resolved, so the failure message can name it; the
            // result is kept in _ctrlButtonClicked.
            _ctrlButtonClicked = _lockDownClass.checkCtrlFileAttach();
            if (_ctrlButtonClicked)
            {
                ReportOpenAttachmentFailureWithEventArgs(
                    string.Format(Constants.Strings["93549"], executableFilePath),
                    EErrorCodes.CTRL_KEY_PRESSED_WHILE_OPENING_ATTACHMENT, executableFilePath);
                return null;
            }

            // The flag is true whenever ExternalVideoPlayer is non-null, including an empty
            // string.
            return OpenAttachmentProcess(executableFilePath, loadingAttachmentParameters, _commandLineArgs.ExternalVideoPlayer != null);
        }

        /// <summary>
        /// Lower-cases the whole path and maps both spellings of the x86 program folder to the
        /// plain one; for example "C:\Program Files (x86)\App\app.exe" becomes "c:\program
        /// files\app\app.exe".
        /// </summary>
        private string LowerCaseExecutableFilePath(string executableFilePath)
        {
            return executableFilePath.ToLower().Replace(@"c:\program files (x86)", @"c:\program files")
                .Replace(@"c:\programfiles(x86)", @"c:\program files");
        }

        /// <summary>
        /// Builds the attachment, finds its window and tracks it unless shared. COM errors are
        /// reported as the program not being installed, named from the executable's version info,
        /// and any other exception is reported generically; every failure path returns null.
        /// </summary>
        private RunningAttachment OpenAttachmentProcess(string executableFilePath, LoadingAttachmentParameters loadingAttachmentParameters,
            bool isExternalVideoPlayerSet)
        {
            try
            {
                var attachment = new RunningAttachment
                {
                    FilePath = loadingAttachmentParameters.FilePath,
                    ReadOnly = loadingAttachmentParameters.IsReadOnly,
                    IsSourceMaterial = loadingAttachmentParameters.IsSourceMaterial,
                    Process = CreateProcess(executableFilePath, loadingAttachmentParameters)
                };

                if (attachment.Process != null)
                {
                    // MainWindowHandle can be zero while the program's window is not up yet; only
                    // then is a search made, through a file-name lookup for PDF documents and by
                    // polling for everything else.
                    var attachmentWindow = attachment.Process.MainWindowHandle;

                    try
                    {
                        var windowReceivedFocus = IntPtr.Zero;

                        if (attachmentWindow == IntPtr.Zero)
                        {

                            var fileName = Path.GetFileName(loadingAttachmentParameters.FilePath);
                            var fileExtension = Path.GetExtension(loadingAttachmentParameters.FilePath);
                            // The extension is compared lower-cased, so ".PDF" also takes the PDF
                            // branch.
                            if (fileExtension.ToLower() == ".pdf")
                            {
                                windowReceivedFocus = _helperMethods.GetPdfWindowToBringForward(attachment, fileName);
                            }
                            else
                            {
                                windowReceivedFocus = GetProcessWindowHandle(attachment, isExternalVideoPlayerSet);
                            }

                        }

                        // The searched handle is preferred; otherwise the MainWindowHandle is
                        // kept, which may still be zero.
                        attachment.Window = windowReceivedFocus != IntPtr.Zero ? windowReceivedFocus : attachmentWindow;

                        // Shared attachments are returned without being tracked or announced.
                        if (loadingAttachmentParameters.IsShared == false)
                        {
                            _runningAttachments.Add(attachment);
                            OnProcessListChanged();
                        }
                    }
                    catch (Exception exception)
                    {
                        Logger.GetInstance().LogException(exception, GetType().Name,
                            (MethodBase.GetCurrentMethod() != null ? MethodBase.GetCurrentMethod().Name : ""), 458);
                        // Rethrowing after logging sends the exception on to the outer handlers,
                        // which report it and return null.
                        throw;
                    }

                    return attachment;
                }
                else
                {
                    ReportOpenAttachmentFailureWithEventArgs(
                        string.Format(Constants.Strings["243229"], executableFilePath),
                        EErrorCodes.FAILED_TO_OPEN_ATTACHMENT, executableFilePath);
                }
            }
            catch (System.Runtime.InteropServices.COMException comException)
            {
                Logger.GetInstance().LogException(comException, GetType().Name,
                    (MethodBase.GetCurrentMethod() != null ? MethodBase.GetCurrentMethod().Name : ""), 737);
                // The internal name from the executable's version resource names the program in
                // the message, with one known internal name replaced by a display name.
                var name = FileVersionInfo.GetVersionInfo(executableFilePath).InternalName;
                if (name.Equals("Chrome_Installer"))
                    name = "Google Chrome";
                ReportOpenAttachmentFailureWithEventArgs(executableFilePath,
                    comException.ErrorCode.ToString(),
                    string.Format(Constants.Strings["243231"], name),
                    EErrorCodes.APPLICATION_TO_OPEN_FILE_NOT_INSTALLED);
            }
            catch (Exception ex)
            {
                Logger.GetInstance().LogException(ex, GetType().Name,
                    (MethodBase.GetCurrentMethod() != null ? MethodBase.GetCurrentMethod().Name : ""), 39);
                ReportOpenAttachmentFailureWithEventArgs(
                    String.Format(Constants.Strings["243250"], executableFilePath, ex.Message),
                    EErrorCodes.FAILED_TO_OPEN_ATTACHMENT, executableFilePath);
            }

            return null;
        }

        /// <summary>
        /// Polls for up to SECUREFILEATTACH_LAUNCH_TIMEOUT_SECONDS: each pass pumps messages,
        /// refreshes the process, waits for input idle and asks the helper for the window. Polling
        /// stops at the first non-zero handle, and zero is returned if the time runs out.
        /// </summary>
        private IntPtr GetProcessWindowHandle(RunningAttachment attachment, bool isExternalVideoPlayerSet)
        {

            var stopwatch = new Stopwatch();

            try
            {
                var windowReceivedFocus = IntPtr.Zero;
                // The constant is read as whole seconds; for example a value of 30 gives a
                // 30-second window, checked only between passes.
                var timeSpan = new TimeSpan(0, 0, _constants.SECUREFILEATTACH_LAUNCH_TIMEOUT_SECONDS);
                stopwatch.Start();
                while (stopwatch.Elapsed < timeSpan && windowReceivedFocus == IntPtr.Zero)
                {
                    Application.DoEvents();
                    attachment.Process.Refresh();
                    try
                    {
                        attachment.Process.WaitForInputIdle();
                    }
                    catch (InvalidOperationException invalidOperationException)
                    {
                        Logger.GetInstance().LogException(invalidOperationException, GetType().Name,
                            (MethodBase.GetCurrentMethod() != null ? MethodBase.GetCurrentMethod().Name : ""), 1245);
                    }
                    windowReceivedFocus = _helperMethods.GetHandleIfAttachmentOpened(attachment, GetMatchingRunningAttachment, isExternalVideoPlayerSet);
                }

                return windowReceivedFocus;
            }
            finally
            {
                stopwatch.Stop();
            }
        }

        /// <summary>
        /// Runs once per process because it unsubscribes itself first; it stops the file watcher,
        /// raises ProcessExited, removes the entry, announces the list change and then restores
        /// focus to the main form and the non-minimized windows.
        /// </summary>
        private void AttachmentProcess_Exited(object sender, EventArgs e)
        {
            var process = (IProcess)sender;

            RunningAttachment runningAttachment;

            process.Exited -= AttachmentProcess_Exited;

            if (process is CustomEditorProcessWrapper customEditorProcessWrapper)
            {
                customEditorProcessWrapper.UnhandledException -= CustomEditorProcessWrapper_UnhandledException;
            }

            process.StopFileWatcher();

            runningAttachment = GetRunningAttachmentByProcess(process);

            if (ProcessExited != null)
            {
                ProcessExited(this, new ProcessExitedEventArgs(process));

            }
            // List.Remove drops only the first occurrence, so the loop repeats until the entry is
            // gone entirely; a null entry not in the list skips it.
            while (_runningAttachments.Contains(runningAttachment))
            {
                UpdateRunningAttachmentListContents(runningAttachment);
            }
            OnProcessListChanged();

            // The main form handle is passed as both the target and the window to restore, without
            // forcing the top of the z-order.
            _helperMethods.BringToFront(_mainFormInfo.Handle, _mainFormInfo.Handle, applyZOrderTop: false);
            _helperMethods.BringToFront(_mainFormInfo.Handle, _mainFormInfo.Handle, applyZOrderTop: false);

            _helperMethods.BringWindowsToFront(_runningAttachments.Where(ra => ra.IsMinimized == false).ToList(), _mainFormInfo.Handle);
        }

        /// <summary>
        /// Wraps the document path in double quotes so a path with spaces stays one argument, for
        /// example C:\docs\my file.docx becomes "C:\docs\my file.docx". DocId keeps the unquoted
        /// path for later watching.
        /// </summary>
        private IProcess CreateProcess(string executableFilePath, string documentFilePath, string labelName)
        {
            var process = _desktopProcessManager.CreateProcess(executableFilePath, "\"" + documentFilePath + "\"", labelName);
            process.DocId = documentFilePath;
            return process;
        }

        /// <summary>
        /// Picks the creation route from the lower-cased executable file name; it is only reached
        /// with a non-empty path because CreateRunningAttachment returns earlier on an empty one.
        /// </summary>
        private IProcess CreateProcess(string executableFilePath, LoadingAttachmentParameters loadingAttachmentParameters)
        {
            IProcess process = null;

            var fileName = new FileInfo(executableFilePath).Name.ToLower();

            if (fileName == "photoviewer1.dll")
            {
                process = _photoViewerRunner.CreateProcess(executableFilePath, loadingAttachmentParameters.FilePath);
            }
            else
            {
                switch (fileName)
                {
                    // This executable gets its argument from a string-table format instead of a
                    // quoted path, and no label is passed.
                    case "vlc.exe":
                        process = _desktopProcessManager.CreateProcess(executableFilePath,
                            String.Format(Constants.Strings["243149"], loadingAttachmentParameters.FilePath), null);
                        process.DocId = loadingAttachmentParameters.FilePath;
                        break;
                    default:
                        process = CreateProcess(executableFilePath, loadingAttachmentParameters.FilePath, loadingAttachmentParameters.LabelName);
                        break;
                }
            }

            // Read-only opens never require a save when the process exits.
            process.RequiresSaveOnExit = loadingAttachmentParameters.IsReadOnly == false;

            // Exited is subscribed here and unsubscribed in AttachmentProcess_Exited, so each
            // process created here is hooked exactly once for cleanup.
            process.EnableRaisingEvents = true;
            process.Exited += AttachmentProcess_Exited;
            if (process is CustomEditorProcessWrapper)
            {
                process.UnhandledException += CustomEditorProcessWrapper_UnhandledException;
            }
            // Only OpenAttachment supplies a watching action, so only editable documents are
            // watched, at the configured interval in milliseconds.
            if (loadingAttachmentParameters.WatchingAction != null)
                process.Watch(process.DocId, loadingAttachmentParameters.WatchingAction, _constants.LOCAL_DATABASE_FILE_WATCH_TIME_INTERVAL_MILLISECONDS);

            return process;
        }


        private void OnProcessListChanged()
        {
            if (ProcessListChanged != null)
            {
                ProcessListChanged(this, EventArgs.Empty);
            }
        }

        private void OnAttachmentOpened()
        {
            if (AttachmentOpened != null)
            {
                AttachmentOpened(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Clears the launch flag and logs the given reason, but the handler receives the message
        /// that Errors maps to the error code, not failureReason.
        /// </summary>
        private void ReportOpenAttachmentFailureWithEventArgs(string failureReason, EErrorCodes error, string program)
        {
            _launchingDocument = false;
            Logger.GetInstance().LogError(failureReason, GetType().Name,
                (MethodBase.GetCurrentMethod() != null ? MethodBase.GetCurrentMethod().Name : ""), 1246);
            if (ReportOpenAttachmentFailure != null)
            {
                ReportOpenAttachmentFailure(error, Errors.GetInstance(Constants.Strings["235715"]).GetErrorMessage(error), program);
            }
        }

        /// <summary>
        /// Used for COM failures: the log entry and the handler message both combine the error code
        /// text with the reason, and the handler also gets the display error code.
        /// </summary>
        private void ReportOpenAttachmentFailureWithEventArgs(string program, string error, string failureReason, EErrorCodes displayError)
        {
            _launchingDocument = false;
            Logger.GetInstance()
                .LogError(String.Format(Constants.Strings["235714"], program, error, failureReason), GetType().Name,
                    (MethodBase.GetCurrentMethod() != null ? MethodBase.GetCurrentMethod().Name : ""), 1247);
            if (ReportOpenAttachmentFailure != null)
            {
                ReportOpenAttachmentFailure(displayError, string.Format(Constants.Strings["235725"], error, failureReason),
                    program);
            }
        }

        /// <summary>
        /// Returns the first entry whose path matches ordinally, ignoring case, or null when none
        /// does.
        /// </summary>
        private RunningAttachment GetRunningAttachmentByFilePath(string filePath)
        {
            foreach (var runningAttachment in _runningAttachments)
            {
                if (runningAttachment.FilePath.Equals(filePath, StringComparison.OrdinalIgnoreCase))
                {
                    return runningAttachment;
                }
            }

            return null;
        }

        /// <summary>
        /// Matches by the process's Equals and returns the first hit or null.
        /// </summary>
        private RunningAttachment GetRunningAttachmentByProcess(IProcess process)
        {
            foreach (var runningAttachment in _runningAttachments)
            {
                if (runningAttachment.Process.Equals(process))
                {
                    return runningAttachment;
                }
            }

            return null;
        }

        /// <summary>
        /// Logs the full error message, but passes only the exception's Message to the handler,
        /// with no program path.
        /// </summary>
        private void CustomEditorProcessWrapper_UnhandledException(object sender, Exception exception)
        {
            var errMsg = exception.GetErrorMessage();
            Logger.GetInstance().LogError(errMsg, this.GetType().Name, (MethodBase.GetCurrentMethod() != null ? MethodBase.GetCurrentMethod().Name : ""), 800);
            if (ReportOpenAttachmentFailure != null)
            {
                ReportOpenAttachmentFailure(EErrorCodes.CUSTOM_EDITOR_UNHANDLED_EXCEPTION, $"{exception.Message}", null);
            }
        }

        #region MatchingRunningAttachmentMethods

        /// <summary>
        /// Callback for the helper's window checks. A tracked attachment matches only its own
        /// stored Window; an untracked one yields the first tracked entry with that handle, so a
        /// handle shared by two entries resolves to the earlier one.
        /// </summary>
        private RunningAttachment GetMatchingRunningAttachment(RunningAttachment runningAttachment,
            IntPtr handle)
        {
            if (_runningAttachments.Contains(runningAttachment))
            {
                return runningAttachment.Window == handle ? runningAttachment : null;
            }

            return _runningAttachments.FirstOrDefault(a => a != null && a.Window == handle);
        }

        /// <summary>
        /// Null means nothing is tracked for the path, so a new launch follows. An executable-file
        /// attachment counts as open without a window check, and all others are checked through the
        /// helper.
        /// </summary>
        private bool TryBringExistingRunningAttachmentToFront(RunningAttachment runningAttachment)
        {
            if (runningAttachment == null)
            {
                return false;
            }

            if (runningAttachment.Process.ProcessAttachmentType ==
                LockDownTypeEnum.AttachmentTypeEnum.Executable_File)
            {
                return true;
            }

            return _helperMethods.IsAttachmentOpened(runningAttachment, GetMatchingRunningAttachment);
        }

        /// <summary>
        /// A missing or closed entry is removed and replaced; Remove on null or an untracked entry
        /// does nothing. Whatever results is refreshed, and if its process has already exited a
        /// warning is logged and it is reloaded once more.
        /// </summary>
        private RunningAttachment GetUsableRunningAttachment(RunningAttachment runningAttachment, bool existingAttachment,
            LoadingAttachmentParameters loadingAttachmentParameters)
        {
            if (!existingAttachment)
            {
                runningAttachment = ReloadRunningAttachment(runningAttachment, loadingAttachmentParameters);
            }

            if (runningAttachment == null)
            {
                return null;
            }

            runningAttachment.Process.Refresh();
            if (runningAttachment.Process.HasExited)
            {
                Logger.GetInstance().LogWarning(string.Format(Constants.Strings["238243"], runningAttachment.FilePath), GetType().Name,
                    (MethodBase.GetCurrentMethod() != null ? MethodBase.GetCurrentMethod().Name : ""), 815);
                runningAttachment = ReloadRunningAttachment(runningAttachment, loadingAttachmentParameters);
            }

            return runningAttachment;
        }

        /// <summary>
        /// Removal happens before creation, so the old entry is gone even when the new launch fails
        /// and null is returned.
        /// </summary>
        private RunningAttachment ReloadRunningAttachment(RunningAttachment runningAttachment,
            LoadingAttachmentParameters loadingAttachmentParameters)
        {
            UpdateRunningAttachmentListContents(runningAttachment);
            return CreateRunningAttachment(loadingAttachmentParameters);
        }

        private void UpdateRunningAttachmentListContents(RunningAttachment runningAttachment)
        {
            _runningAttachments.Remove(runningAttachment);
        }

        #endregion

        #endregion

        /// <summary>
        /// Carries one open request from the public open methods to OpenAttachmentInternal; unset
        /// flags default to false and unset references to null.
        /// </summary>
        internal class LoadingAttachmentParameters
        {
            public string FilePath { get; set; }
            public Action<string, bool, bool> WatchingAction { get; set; }
            public bool IsReadOnly { get; set; }
            public bool IsSourceMaterial { get; set; }
            public bool IsShared { get; set; }
            public string LabelName { get; set; }
        }
    }
}
