/*
 * Launches files in external programs, tracks each launched process as a RunningAttachment, and
 * arranges those windows around the main form. An open request enters OpenAttachment, which reuses
 * a tracked entry for the same path while its process is still usable. Otherwise LoadAttachment
 * picks a program, OpenAttachmentWithDefaultProgram starts it, and
 * LaunchAttachmentWithDefaultProgram finds its window and records it in _runningAttachments.
 * Shared source material is launched but never recorded, so the hide, show, kill and close
 * operations, which all walk the list, do not reach it. When a launched process exits,
 * MyProcess_Exited unhooks it, drops its entries and restacks the windows; failures are logged and
 * raised through ReportOpenAttachmentFailure.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using TelreVik;
using SecureClient.Common;
using Surpass.Common.DesktopManagement;
using SecureClientCore.CommandLineArgs;
using SecureClientCore.Logging;
using SecureClientCore.Utility;

namespace SecureClientCore.Attachments
{
    public class AttachmentController : IAttachmentController
    {
        private readonly IConstants _constants;
        private readonly IHelperMethods _helperMethods;
        private readonly IDesktopProcessManager _desktopProcessManager;
        private readonly ICommandLineArgs _commandLineArgs;
        private readonly ILockDownClass _lockDownClass;
        private readonly MainFormInfo _mainFormInfo;
        private readonly IPhotoViewerRunner _photoViewerRunner;
        /// <summary>
        /// Tracked attachments, looked up by path without regard to case and by process. Entries
        /// are added only for non-shared launches and removed on process exit or before a relaunch.
        /// The same instance is exposed through RunningAttachments.
        /// </summary>
        private readonly List<RunningAttachment> _runningAttachments = new List<RunningAttachment>();
        /// <summary>
        /// Re-entrancy guard for OpenAttachment, which returns null while it is set. It is needed
        /// because Application.DoEvents inside the launch path can dispatch another open request.
        /// It is cleared in OpenAttachment's finally block and also by both OpenAttachmentFailed
        /// overloads.
        /// </summary>
        private bool _launchingDocument;
        /// <summary>
        /// Holds the last result of checkCtrlFileAttach; when that result is true, LoadAttachment
        /// refuses the launch.
        /// </summary>
        private bool _ctrlButtonClicked;

        /// <summary>
        /// Receives the error code, a message and the program path involved; the path is null when
        /// the report comes from OnUnhandledException.
        /// </summary>
        public delegate void ReportOpenAttachmentFailureHandler(EErrorCodes error, string failureReason, string program);
        private ReportOpenAttachmentFailureHandler _reportOpenAttachmentFailureHandler;
        public event ReportOpenAttachmentFailureHandler ReportOpenAttachmentFailure
        {
            // Lock-free subscribe: combine the new handler with a snapshot, then install the
            // result only if the field still holds that snapshot. If another thread changed the
            // field in between, CompareExchange returns the newer value and the loop retries from
            // it, so no concurrent subscription is lost.
            add
            {
                var currentReportOpenAttachmentFailureHandler = _reportOpenAttachmentFailureHandler;
                ReportOpenAttachmentFailureHandler newReportOpenAttachmentFailureHandler;
                do
                {
                    newReportOpenAttachmentFailureHandler = (ReportOpenAttachmentFailureHandler)
                        Delegate.Combine(currentReportOpenAttachmentFailureHandler, value);
                    var targetReportOpenAttachmentFailureHandler = System.Threading.Interlocked.
                        CompareExchange(ref _reportOpenAttachmentFailureHandler, newReportOpenAttachmentFailureHandler, currentReportOpenAttachmentFailureHandler);
                    if (targetReportOpenAttachmentFailureHandler == currentReportOpenAttachmentFailureHandler)
                        break;
                    currentReportOpenAttachmentFailureHandler = targetReportOpenAttachmentFailureHandler;
                } 
                while (true);
            }
            // Same compare-and-swap retry as add, but with Delegate.Remove; removing a handler
            // that is not subscribed leaves the list unchanged.
            remove
            {
                var currentReportOpenAttachmentFailureHandler = _reportOpenAttachmentFailureHandler;
                ReportOpenAttachmentFailureHandler newReportOpenAttachmentFailureHandler;
                do
                {
                    newReportOpenAttachmentFailureHandler = (ReportOpenAttachmentFailureHandler)
                        Delegate.Remove(currentReportOpenAttachmentFailureHandler, value);
                    var targetReportOpenAttachmentFailureHandler = System.Threading.Interlocked
                        .CompareExchange(ref _reportOpenAttachmentFailureHandler, newReportOpenAttachmentFailureHandler, currentReportOpenAttachmentFailureHandler);
                    if (targetReportOpenAttachmentFailureHandler == currentReportOpenAttachmentFailureHandler)
                        break;
                    currentReportOpenAttachmentFailureHandler = targetReportOpenAttachmentFailureHandler;
                }
                while (true);
            }
        }

        private EventHandler ProcessListChangedHandler;
        /// <summary>
        /// Raised after a non-shared attachment is recorded, after exit cleanup, and when an
        /// existing attachment is reopened while IsHtmlResilence is set.
        /// </summary>
        public event EventHandler ProcessListChanged
        {
            add
            {
                var currentProcessListChangedHandler = ProcessListChangedHandler;
                EventHandler newEventHandler;
                do
                {
                    newEventHandler = (EventHandler)Delegate.Combine(currentProcessListChangedHandler, value);
                    var targetHandler = System.Threading.Interlocked.CompareExchange(ref ProcessListChangedHandler, newEventHandler, currentProcessListChangedHandler);
                    if (targetHandler == currentProcessListChangedHandler)
                        break;
                    currentProcessListChangedHandler = targetHandler;
                } 
                while (true);
            }
            remove
            {
                var currentProcessListChangedHandler = ProcessListChangedHandler;
                EventHandler newProcessListChangedHandler;
                do
                {
                    newProcessListChangedHandler = (EventHandler)Delegate.Remove(currentProcessListChangedHandler, value);
                    var targetProcessListChangedHandler = System.Threading.Interlocked.CompareExchange(ref ProcessListChangedHandler, newProcessListChangedHandler, currentProcessListChangedHandler);
                    if (targetProcessListChangedHandler == currentProcessListChangedHandler)
                        break;
                    currentProcessListChangedHandler = targetProcessListChangedHandler;
                } 
                while (true);
            }
        }

        private EventHandler AttachmentOpenedHandler;
        /// <summary>
        /// Raised at the end of every OpenAttachment call that passes the re-entrancy guard,
        /// including calls whose launch failed and returned null.
        /// </summary>
        public event EventHandler AttachmentOpened
        {
            add
            {
                var currentHandler = AttachmentOpenedHandler;
                EventHandler newEventHandler;
                do
                {
                    newEventHandler = (EventHandler)Delegate.Combine(currentHandler, value);
                    var targetHandler = System.Threading.Interlocked.CompareExchange(ref AttachmentOpenedHandler, newEventHandler, currentHandler);
                    if (targetHandler == currentHandler)
                        break;
                    currentHandler = targetHandler;
                }
                while (true);
            }
            remove
            {
                var currentHandler = AttachmentOpenedHandler;
                EventHandler newEventHandler;
                do
                {
                    newEventHandler = (EventHandler)Delegate.Remove(currentHandler, value);
                    var targetHandler = System.Threading.Interlocked.CompareExchange(ref AttachmentOpenedHandler, newEventHandler, currentHandler);
                    if (targetHandler == currentHandler)
                        break;
                    currentHandler = targetHandler;
                }
                while (true);
            }
        }

        private EventHandler<ProcessExitedEventArgs> ProcessExitedHandler;
        /// <summary>
        /// Raised from MyProcess_Exited before the exited process's entries are removed, so
        /// handlers can still see that process in RunningAttachments.
        /// </summary>
        public event EventHandler<ProcessExitedEventArgs> ProcessExited
        {
            add
            {
                var currentHandler = ProcessExitedHandler;
                EventHandler<ProcessExitedEventArgs> newHandler;
                do
                {
                    newHandler = (EventHandler<ProcessExitedEventArgs>)Delegate.Combine(currentHandler, value);
                    var targetHandler = System.Threading.Interlocked.CompareExchange(ref ProcessExitedHandler, newHandler, currentHandler);
                    if (targetHandler == currentHandler)
                        break;
                    currentHandler = targetHandler;
                }
                while (true);
            }
            remove
            {
                var currentHandler = ProcessExitedHandler;
                EventHandler<ProcessExitedEventArgs> newHandler;
                do
                {
                    newHandler = (EventHandler<ProcessExitedEventArgs>)Delegate.Remove(currentHandler, value);
                    var targetHandler = System.Threading.Interlocked.CompareExchange(ref ProcessExitedHandler, newHandler, currentHandler);
                    if (targetHandler == currentHandler)
                        break;
                    currentHandler = targetHandler;
                }
                while (true);
            }
        }


        /// <summary>
        /// Returns the live list, not a snapshot; enumerating it while an open or an exit changes
        /// the list throws InvalidOperationException.
        /// </summary>
        public IEnumerable<RunningAttachment> RunningAttachments
        {
            get { return _runningAttachments; }
        }

        public AttachmentController(IConstants constants, IHelperMethods helperMethods, IDesktopProcessManager desktopProcessManager,
            ICommandLineArgs commandLineArgs, ILockDownClass lockDownClass, MainFormInfo mainFormInfo, IPhotoViewerRunner photoViewerRunner)
        {
            _constants = constants;
            _lockDownClass = lockDownClass;
            _mainFormInfo = mainFormInfo;
            _helperMethods = helperMethods;
            _desktopProcessManager = desktopProcessManager;
            _photoViewerRunner = photoViewerRunner;
            _commandLineArgs = commandLineArgs;
        }

        /// <summary>
        /// Restacks only the windows that are not minimized, with the main form's handle passed as
        /// the reference window.
        /// </summary>
        public void ShowAllNotMinimizedAttachments()
        {
            List<RunningAttachment> allOpenAttachments = _runningAttachments.Where(a => !a.IsMinimized).ToList();
            _helperMethods.BringWindowsToFront(allOpenAttachments, _mainFormInfo.Handle);
        }

        /// <summary>
        /// Does nothing for an entry without a process. The window is found again through
        /// GetHandleIfAttachmentOpened, and GetRegisteredAttachment matches handles against the
        /// tracked list. The video-player flag is true when ExternalVideoPlayer is non-empty.
        /// </summary>
        public void BringProcessToFront(RunningAttachment runningAttachment)
        {
            if (runningAttachment.Process == null)
            {
                return;
            }

            IntPtr attachmentOpenedHandle = _helperMethods.GetHandleIfAttachmentOpened(runningAttachment,
                GetRegisteredAttachment, !string.IsNullOrEmpty(_commandLineArgs.ExternalVideoPlayer));

            runningAttachment.Process.BringToFront(attachmentOpenedHandle, _mainFormInfo.Handle, _helperMethods.BringToFront);
        }

        /// <summary>
        /// Hides the window of each tracked attachment that is not minimized; minimized ones are
        /// handled by HideMinimizedAttachments.
        /// </summary>
        public void HideActiveAttachments()
        {
            foreach (RunningAttachment attachment in _runningAttachments)
            {
                if (!attachment.IsMinimized)
                {
                    _helperMethods.HideAttachmentWindow(attachment);
                }
            }
        }

        /// <summary>
        /// Passes every tracked attachment to the helper, which decides per window whether anything
        /// is hidden.
        /// </summary>
        public void HideMinimizedAttachments()
        {
            foreach (RunningAttachment attachment in _runningAttachments)
            {
                _helperMethods.HideMinimizedWindowsCompletely(attachment);
            }
        }

        public void HideMinimizedSourceMaterial(RunningAttachment runningAttachment)
        {
            _helperMethods.HideMinimizedWindowsCompletely(runningAttachment);
        }
        /// <summary>
        /// Distinct ensures that a process referenced by more than one entry is killed once.
        /// Entries are not removed here; any removal happens through the Exited handler.
        /// </summary>
        public void KillAttachmentsBeforeApplicationExit()
        {
            IProcess[] allRunningAttachmentsProcesses = _runningAttachments.Select(a => a.Process)
                .Distinct().ToArray();

            for (int i = 0; i < allRunningAttachmentsProcesses.Length; i++)
            {
                IProcess process = allRunningAttachmentsProcesses[i];

                // A positive Id is killed through the helper by process id. Any other Id falls
                // back to the wrapper's own Kill.
                if( process.Id > 0 )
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
        /// The result is null when another open is in progress or the launch failed, hence the
        /// check before setting ReadOnly.
        /// </summary>
        public void OpenAttachmentReadonly(string filePath)
        {
            var runningAttachment = OpenAttachment(new LoadingAttachmentParameters
            {
                FilePath = filePath,
                IsReadOnly = true,
            });

            if (runningAttachment != null)
            {
                runningAttachment.ReadOnly = true;
            }
        }

        /// <summary>
        /// IsShared keeps the launched attachment out of _runningAttachments, so only the caller
        /// holds the returned entry. LabelName is passed on to the desktop process manager.
        /// </summary>
        public RunningAttachment OpenSharedSourceMaterialAttachment(string filePath, string labelName)
        {
            return OpenAttachment(new LoadingAttachmentParameters
            {
                FilePath = filePath,
                IsReadOnly = true,
                IsSourceMaterial = true,
                IsShared = true,
                LabelName = labelName
            });
        }

        public RunningAttachment OpenNonSharedSourceMaterialAttachment(string filePath)
        {
            return OpenAttachment(new LoadingAttachmentParameters
            {
                FilePath = filePath,
                IsReadOnly = true,
                IsSourceMaterial = true
            });
        }

        /// <summary>
        /// This is the only editable open. IsReadOnly stays false, so RequiresSaveOnExit becomes
        /// true, and the action is attached as a file watcher on the document.
        /// </summary>
        public void OpenAttachment(string filePath, Action<string, bool, bool> watchingAction)
        {
            OpenAttachment(new LoadingAttachmentParameters
            {
                FilePath = filePath,
                WatchingAction = watchingAction
            });
        }

        public void SaveAndCloseCustomEditorProcesses()
        {
            // ToList takes a snapshot because closing an editor can raise Exited, and that handler
            // removes entries from _runningAttachments. OfType skips processes that are not custom
            // editor wrappers.
            var runningCustomEditors = _runningAttachments.Where( a => !a.IsSourceMaterial )
                .Select( a => a.Process)
                .OfType<CustomEditorProcessWrapper>()
                .ToList();
            // Each editor is saved, closed and waited on in turn, so this call blocks until every
            // editor has exited.
            foreach (var customEditor in runningCustomEditors)
            {
                customEditor.Save();
                customEditor.Close();
                customEditor.WaitForExit();
            }
        }

        public void CloseNonSharedSourceMaterials()
        {
            // Only recorded source materials are in the list, and shared ones are never recorded,
            // so this kills only non-shared ones. The array snapshot matters because each kill can
            // trigger exit cleanup that changes the list.
            IProcess[] allSourceMaterials = _runningAttachments.Where(a => a.IsSourceMaterial)
                .Select(a => a.Process).ToArray();

            for (int i = 0; i < allSourceMaterials.Length; i++)
            {
                allSourceMaterials[i].Kill();
            }
        }

        /// <summary>
        /// Raises the attachment's window relative to the main form. For a new launch with a known
        /// window, BringToFront runs three times; for an existing attachment or a zero window, it
        /// runs twice.
        /// </summary>
        public void BringLaunchedProcessToFront(RunningAttachment runningAttachment, bool isExisting)
        {
            //we need this to give elevated applications a chance to capture mouse movement and focus mouse
            Application.DoEvents();

            var secureClient = _mainFormInfo.Handle;

            IntPtr handleToBringToForeground = secureClient;

            if (runningAttachment.Window != IntPtr.Zero && !isExisting)
            {
                runningAttachment.Process.BringToFront(runningAttachment.Window, handleToBringToForeground, _helperMethods.BringToFront);
            }

            runningAttachment.Process.BringToFront(runningAttachment.Window, handleToBringToForeground, _helperMethods.BringToFront);

            runningAttachment.Process.BringToFront(runningAttachment.Window, handleToBringToForeground, _helperMethods.BringToFront);
        }


        /// <summary>
        /// The shared open path: reuse the tracked entry for the path when CheckIsProcessExisting
        /// accepts it, otherwise launch anew, then bring the result forward and raise events.
        /// Returns null while another open is running or when the launch fails.
        /// </summary>
        private RunningAttachment OpenAttachment(LoadingAttachmentParameters loadingAttachmentParameters)
        {
            if (_launchingDocument)
            {
                return null;
            }

            try
            {
                _launchingDocument = true;

                // Matches the first tracked entry whose path equals the requested one ignoring
                // case, so "Doc.PDF" finds an entry for "doc.pdf".
                RunningAttachment processAttachment = FindRunningAttachment(loadingAttachmentParameters.FilePath);
                bool isExisting = CheckIsProcessExisting(processAttachment);

                // Relaunches when the entry is missing, not reusable, or its process has exited;
                // otherwise returns the same entry.
                processAttachment = RefreshAttachment(processAttachment, isExisting, loadingAttachmentParameters);

                if (processAttachment != null)
                {
                    BringLaunchedProcessToFront(processAttachment, isExisting);
                }

                // Reopening an existing attachment does not change the list, so the list-changed
                // event is raised explicitly only in this mode.
                if (isExisting && _commandLineArgs.IsHtmlResilence)
                {
                    OnProcessListChanged();
                }

                OnAttachmentOpened();

                return processAttachment;
            }
            finally
            {
                // Runs even when the launch throws, so a failed open never leaves later opens
                // permanently refused.
                _launchingDocument = false;
            }
        }

        /// <summary>
        /// Fills in a program only when none was resolved and both BYOD and office simulation are
        /// enabled. The Word check runs after the Excel check, so an extension accepted by both
        /// ends with the Word viewer name.
        /// </summary>
        private string SetDefaultProgramForOffice(string executableProgramPath, LoadingAttachmentParameters loadingAttachmentParameters)
        {
            if (string.IsNullOrEmpty(executableProgramPath))
            {
                if (_commandLineArgs.ByodEnabled)
                {
                    if (_commandLineArgs.OfficeSimulationEnabled)
                    {
                        var extension = Path.GetExtension(loadingAttachmentParameters.FilePath);
                        if (_helperMethods.IsExcelFile(extension))
                        {
                            executableProgramPath = "excel.exe";
                        }
                        if (_helperMethods.IsWordFile(extension))
                        {
                            executableProgramPath = "WORDVIEW.EXE";
                        }
                    }
                }
            }

            return executableProgramPath;
        }

        /// <summary>
        /// Resolves the program for the file, applies the BYOD office substitutions, falls back to
        /// the photo viewer for recognised images, and applies the control-key check before
        /// launching. It returns null after reporting a failure.
        /// </summary>
        private RunningAttachment LoadAttachment(LoadingAttachmentParameters loadingAttachmentParameters)
        {
            string filePath = loadingAttachmentParameters.FilePath;
            string executableProgramPath = _helperMethods.GetExecutableProgramPathForFile(filePath, _commandLineArgs.ExternalVideoPlayer);

            executableProgramPath = SetDefaultProgramForOffice(executableProgramPath, loadingAttachmentParameters);

            // For source material under BYOD with office simulation, the launcher executable names
            // are replaced by the plain office executable names.
            if (loadingAttachmentParameters.IsSourceMaterial)
            {
                if (_commandLineArgs.ByodEnabled)
                {
                    if (_commandLineArgs.OfficeSimulationEnabled)
                    {
                        executableProgramPath = ReplaceApplicationNameForSourceMaterial(executableProgramPath);
                    }
                }
            }

            if (string.IsNullOrEmpty(executableProgramPath))
            {
                // The image fallback is tried only after the association and office rules found
                // nothing.
                if (_helperMethods.IsRecognisedImageFile(filePath))
                {
                    executableProgramPath = _photoViewerRunner.GetApplicationDllPath();
                }

                if (string.IsNullOrEmpty(executableProgramPath))
                {
                    var extension = Path.GetExtension(filePath);
                    // For example, "notes.xyz" with no program produces "You cannot open type .xyz
                    // files...", while a file with no extension gets the generic "other files"
                    // wording.
                    var readableMessage = string.IsNullOrEmpty(extension)
                        ? "You cannot open type other files on this computer. Please notify your system administrator on how to resolve this issue"
                        : string.Format("You cannot open type {0} files on this computer. Please notify your system administrator on how to resolve this issue", extension);
                    OpenAttachmentFailed(readableMessage, EErrorCodes.UnsupportedOS, executableProgramPath);
                    return null;
                }
            }

            // Checked on every load, after a program has been resolved; a true result blocks the
            // launch for any file type, not only source material.
            _ctrlButtonClicked = _lockDownClass.checkCtrlFileAttach();

            if (_ctrlButtonClicked)
            {
                OpenAttachmentFailed($"{executableProgramPath} is not an allowed application for source material.",
                    EErrorCodes.UnsupportedOS, executableProgramPath);
                return null;

            }

            // The video-player flag here is true whenever ExternalVideoPlayer is non-null.
            return LaunchAttachmentWithDefaultProgram(executableProgramPath, loadingAttachmentParameters, _commandLineArgs.ExternalVideoPlayer != null);
        }

        /// <summary>
        /// The whole path is lowercased before replacing, so the match ignores case and the result
        /// is lowercase apart from the inserted name. For example, "C:\Apps\ExcelApplication.exe"
        /// becomes "c:\apps\excel.exe". A null path stays null.
        /// </summary>
        private string ReplaceApplicationNameForSourceMaterial(string executableProgramPath)
        {
            return executableProgramPath?.ToLower().Replace("excelapplication.exe", "excel.exe").Replace("wordviewapplication.exe", "WORDVIEW.EXE");
        }

        /// <summary>
        /// Builds the RunningAttachment around a newly started process, chooses the window to
        /// track, and records it unless it is shared. Every failure path reports through
        /// OpenAttachmentFailed and returns null.
        /// </summary>
        private RunningAttachment LaunchAttachmentWithDefaultProgram(string executableProgramPath, LoadingAttachmentParameters loadingAttachmentParameters, bool isVLC)
        {
            try
            {
                var newProcessAttachment = new RunningAttachment
                {
                    FilePath = loadingAttachmentParameters.FilePath,
                    ReadOnly = loadingAttachmentParameters.IsReadOnly,
                    IsSourceMaterial = loadingAttachmentParameters.IsSourceMaterial,
                    Process = OpenAttachmentWithDefaultProgram(executableProgramPath, loadingAttachmentParameters)
                };

                if (newProcessAttachment.Process != null)
                {
                    IntPtr mainWindowHandle = newProcessAttachment.Process.MainWindowHandle;

                    try
                    {
                        IntPtr windowToBringForward = IntPtr.Zero;
                        string fileName = Path.GetFileName(loadingAttachmentParameters.FilePath);
                        string extension = Path.GetExtension(loadingAttachmentParameters.FilePath);

                        // The window search runs only when the process reports no main window yet.
                        // PDFs use a dedicated helper keyed on the file name, and everything else
                        // polls in GetWindowToBringForward.
                        if (mainWindowHandle == IntPtr.Zero)
                        {
                            bool isPdf = extension.ToLower() == ".pdf";

                            //special rule for pdf
                            if (isPdf)
                            {
                                windowToBringForward = _helperMethods.GetPdfWindowToBringForward(newProcessAttachment, fileName);
                            }
                            else
                            {
                                windowToBringForward = GetWindowToBringForward(newProcessAttachment, isVLC);
                            }
                        }

                        // Prefers the found window and falls back to the main window handle, which
                        // may itself be zero.
                        newProcessAttachment.Window = (windowToBringForward != IntPtr.Zero) ? windowToBringForward : mainWindowHandle;

                        // Only non-shared attachments are recorded and announced; shared ones are
                        // returned to the caller untracked.
                        if (!loadingAttachmentParameters.IsShared)
                        {
                            _runningAttachments.Add(newProcessAttachment);
                            OnProcessListChanged();
                        }
                    }
                    catch (Exception anEx)
                    {
                        // After logging, the rethrow goes to the outer catch blocks, which log
                        // again and report the failure, so the method still returns null.
                        Logger.GetInstance().LogException(anEx, $"AttachmentController", "OpenAttachment", 309);
                        throw;
                    }

                    return newProcessAttachment;
                }

                // Reached when no process object was produced.
                OpenAttachmentFailed($"At this time, ClearSafe cannot open the {executableProgramPath} file type as source material. " +
                                     "Please refer to your administrator.", EErrorCodes.UnsupportedOS, executableProgramPath);
            }
            catch (COMException anEx)
            {
                Logger.GetInstance().LogException(anEx, "AttachmentController", "OpenAttachment", 599);
                string applicationName;
                // The program's InternalName from its version resource is used as the display name
                // in the failure message. One internal name is mapped to a longer label.
                var appProductName = FileVersionInfo.GetVersionInfo(executableProgramPath).InternalName;
                if (appProductName.Equals("PDF ARL Tool"))
                {
                    applicationName = "PDF Attachment Redaction Tool";
                }
                else
                {
                    applicationName = appProductName;
                }
                // This overload takes the program path first and the COM error code as text, and
                // the code and reason go straight into the reported message.
                OpenAttachmentFailed(executableProgramPath, anEx.ErrorCode.ToString(),
                    $"{ applicationName} failed to start", EErrorCodes.ApplicationFailedToStart);
            }
            catch (Exception ex)
            {
                Logger.GetInstance().LogException(ex, "AttachmentController", "OpenAttachment", 142);
                OpenAttachmentFailed($"The application {executableProgramPath} failed to start because an exception {ex.Message} occured",
                    EErrorCodes.UnsupportedOS, executableProgramPath);
            }

            return null;
        }

        /// <summary>
        /// Polls until the helper finds a registered window for the process or the launch timeout
        /// expires, and returns IntPtr.Zero on timeout. With a timeout constant of 10, the loop
        /// stops after 10 seconds of elapsed time.
        /// </summary>
        private IntPtr GetWindowToBringForward(RunningAttachment runningAttachment, bool isVlcPlayer)
        {
            Stopwatch stopwatch = new Stopwatch();
            try
            {
                IntPtr attachmentOpenedHandle = IntPtr.Zero;
                var timer = new TimeSpan(0, 0, 0, _constants.SECUREFILEATTACH_LAUNCH_TIMEOUT_SECONDS);

                stopwatch.Start();

                while (stopwatch.Elapsed < timer && attachmentOpenedHandle == IntPtr.Zero)
                {
                    //we need this to give elevated applications a chance to capture mouse movement and focus mouse
                    Application.DoEvents();

                    // Each round re-reads the process state before waiting for the process to
                    // become idle and checking its windows again.
                    runningAttachment.Process.Refresh();
                    try
                    {
                        runningAttachment.Process.WaitForInputIdle();

                    }
                    catch (InvalidOperationException anIoEx)
                    {
                        Logger.GetInstance().LogException(anIoEx, "Exception thrown while waiting for window. This can nornally be ignored",
                            nameof(GetWindowToBringForward), 1153);
                    }


                    attachmentOpenedHandle = _helperMethods.GetHandleIfAttachmentOpened(runningAttachment,
                        GetRegisteredAttachment, isVlcPlayer);
                }

                return attachmentOpenedHandle;
            }
            finally
            {
                stopwatch.Stop();
            }
        }

        /// <summary>
        /// Cleanup for a launched process that has ended. It unhooks the handlers attached at
        /// launch, stops the file watcher, raises ProcessExited, removes every entry for the
        /// process, then restacks the main form and the remaining visible attachments.
        /// </summary>
        private void MyProcess_Exited(object sender, EventArgs e)
        {
            IProcess myProcess = (IProcess)sender;

            myProcess.Exited -= MyProcess_Exited;

            if (myProcess is CustomEditorProcessWrapper)
            {
                myProcess.UnhandledException -= OnUnhandledException;
            }

            IProcess process = myProcess;
            process.StopFileWatcher();

            // Looked up before the event is raised so the entry still exists; for an untracked
            // shared process the result is null and the removal loop does nothing.
            var runningAttachment = FindAttachmentByProcess(process);
            ProcessExitedHandler?.Invoke(this, new ProcessExitedEventArgs(process));
            // List.Remove deletes one occurrence per call, so the loop repeats until no copy of
            // the entry remains.
            while (_runningAttachments.Contains(runningAttachment))
            {
                RemoveAttachmentFromProcessList(runningAttachment);
            }

            OnProcessListChanged();

            // Brings the main form forward before the surviving non-minimized attachments are
            // restacked over it.
            _helperMethods.BringToFront(_mainFormInfo.Handle, _mainFormInfo.Handle, false);

            _helperMethods.BringToFront(_mainFormInfo.Handle, _mainFormInfo.Handle, false);

            _helperMethods.BringWindowsToFront(_runningAttachments.Where(a => !a.IsMinimized).ToList(), _mainFormInfo.Handle);
        }

        /// <summary>
        /// The file path is wrapped in double quotes so a path with spaces reaches the program as
        /// one argument. DocId records the path for later watching.
        /// </summary>
        private IProcess CreateProcess(string programPath, string filePath, string labelName)
        {
            var result = _desktopProcessManager.CreateProcess(programPath, $@"""{filePath}""", labelName);
            result.DocId = filePath;

            return result;
        }

        /// <summary>
        /// Chooses how to start the program by its lower-cased file name, then configures the
        /// process for exit tracking and optional file watching.
        /// </summary>
        private IProcess OpenAttachmentWithDefaultProgram(string executableProgramPathWithArgs,
                                LoadingAttachmentParameters loadingAttachmentParameters)
        {
            IProcess result = null;

            // FileInfo.Name strips the directory, so "C:\Tools\NatPhotoViewerApplication.exe"
            // matches the first case.
            var programFileName = new FileInfo(executableProgramPathWithArgs).Name.ToLower();
            switch (programFileName)
            {
                case "natphotoviewerapplication.exe":
                    result =
                        _photoViewerRunner.CreateProcess(executableProgramPathWithArgs,
                            loadingAttachmentParameters.FilePath);
                    break;
                case "argumentviewerapplication.exe":
                    // Unlike the default case, the path is passed without surrounding quotes.
                    var arguments = string.Format("{0}", loadingAttachmentParameters.FilePath);
                    result = _desktopProcessManager.CreateProcess(executableProgramPathWithArgs, arguments, null);
                    result.DocId = loadingAttachmentParameters.FilePath;
                    break;
                default:
                    result = CreateProcess(executableProgramPathWithArgs, loadingAttachmentParameters.FilePath, loadingAttachmentParameters.LabelName);
                    break;
            }

            // Read-only opens do not request a save when the process exits.
            result.RequiresSaveOnExit = !loadingAttachmentParameters.IsReadOnly;

            // EnableRaisingEvents must be set for Exited to fire; otherwise MyProcess_Exited would
            // never run and the entry would stay in the list.
            result.EnableRaisingEvents = true;
            result.Exited += MyProcess_Exited;

            if (result is CustomEditorProcessWrapper)
            {
                result.UnhandledException += OnUnhandledException;
            }

            // The watch interval comes from the local database watch constant; the watcher is
            // stopped in MyProcess_Exited.
            if (loadingAttachmentParameters.WatchingAction != null)
                result.Watch(result.DocId, loadingAttachmentParameters.WatchingAction, _constants.LOCAL_DATABASE_FILE_WATCH_TIME_INTERVAL_MILLISECONDS);

            return result;
        }

        private void OnProcessListChanged()
        {
            ProcessListChangedHandler?.Invoke(this, EventArgs.Empty);
        }

        private void OnAttachmentOpened()
        {
            AttachmentOpenedHandler?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Clears the re-entrancy guard, logs the detailed reason, and reports a message looked up
        /// from the error table by code. The reason text itself is only logged.
        /// </summary>
        private void OpenAttachmentFailed(string reason, EErrorCodes errorCode, string failedOnProgram)
        {
            Action exitAction = () => _launchingDocument = false;
            exitAction();
            SecureClientCore.Logging.Logger.GetInstance().LogError(reason, nameof(AttachmentController), nameof(OpenAttachmentFailed), 1172);
            _reportOpenAttachmentFailureHandler?.Invoke(errorCode, Errors.GetInstance("Client Monitor install usage").GetErrorMessage(errorCode),
                failedOnProgram);
        }

        /// <summary>
        /// Same guard reset and logging as the other overload, but the handler receives the code
        /// and reason text directly instead of a table message.
        /// </summary>
        private void OpenAttachmentFailed(string program, string code, string reason, EErrorCodes errorCode)
        {
            Action exitAction = () => _launchingDocument = false;
            exitAction();
            SecureClientCore.Logging.Logger.GetInstance().LogError($"Program: {program}, Code: {code}, Reason: {reason}",
                nameof(AttachmentController), nameof(OpenAttachmentFailed), 1173);
            _reportOpenAttachmentFailureHandler?.Invoke(errorCode, $"Code: {code} Reason: {reason}", program);
        }

        /// <summary>
        /// Returns the first match or null; the path comparison is ordinal and ignores case.
        /// </summary>
        private RunningAttachment FindRunningAttachment(string filePath)
        {
            foreach (RunningAttachment runningAttachment in _runningAttachments)
            {
                if(runningAttachment.FilePath.Equals(filePath, StringComparison.OrdinalIgnoreCase))
                {
                    return runningAttachment;
                }
            }

            return null;
        }

        /// <summary>
        /// Matches by the process's Equals and returns the first entry found, or null.
        /// </summary>
        private RunningAttachment FindAttachmentByProcess(IProcess process)
        {
            foreach (RunningAttachment runningAttachment in _runningAttachments)
            {
                if(runningAttachment.Process.Equals(process))
                {
                    return runningAttachment;
                }
            }

            return null;
        }

        /// <summary>
        /// Reported for custom editor wrappers only, under the UnsupportedOS code, with no program
        /// path.
        /// </summary>
        private void OnUnhandledException(object sender, Exception exception)
        {
            string errorMesage = exception.GetErrorMessage();
            SecureClientCore.Logging.Logger.GetInstance().LogError(errorMesage, nameof(AttachmentController), "OnUnhandledException", 672);
            _reportOpenAttachmentFailureHandler?.Invoke(EErrorCodes.UnsupportedOS, exception.Message, null);
        }

        /// <summary>
        /// Callback used by the helper methods. A tracked entry matches only if its own window
        /// equals the handle. An untracked entry is resolved to whichever tracked entry owns that
        /// window, or null.
        /// </summary>
        private RunningAttachment GetRegisteredAttachment(RunningAttachment attachmentToCheck, IntPtr handle)
        {
            if (_runningAttachments.Contains(attachmentToCheck))
            {
                if (attachmentToCheck.Window == handle)
                {
                    return attachmentToCheck;
                }

                return null;
            }

            return _runningAttachments.FirstOrDefault(a => a != null && a.Window == handle);
        }

        /// <summary>
        /// No entry means not existing. A multi-instance process counts as existing only while the
        /// helper still finds its window. Any other type is treated as existing.
        /// </summary>
        private bool CheckIsProcessExisting(RunningAttachment processAttachment)
        {
            if (processAttachment == null)
            {
                return false;
            }

            if (processAttachment.Process.ProcessAttachmentType == AttachmentType.MultiInstance)
            {
                return _helperMethods.IsAttachmentOpened(processAttachment, GetRegisteredAttachment);
            }

            return true;
        }

        /// <summary>
        /// If the entry is not reusable, it is relaunched. Even then, the result is refreshed and,
        /// if its process has already exited, relaunched once more. For example, a tracked entry
        /// whose program was closed outside the client fails the HasExited check and is replaced by
        /// a new launch.
        /// </summary>
        private RunningAttachment RefreshAttachment(RunningAttachment extisingAttachment, bool isExisting,
            LoadingAttachmentParameters loadingAttachmentParameters)
        {
            if (!isExisting)
            {
                extisingAttachment = LoadAttachmentPreemptively(extisingAttachment, loadingAttachmentParameters);
            }

            if (extisingAttachment == null)
            {
                return null;
            }

            extisingAttachment.Process.Refresh();
            if (extisingAttachment.Process.HasExited)
            {
                SecureClientCore.Logging.Logger.GetInstance().LogWarning(String.Format("Attachment : {0} pid not refreshed", extisingAttachment.FilePath), "AttachmentController", "RefreshAttachment", 687);
                extisingAttachment = LoadAttachmentPreemptively(extisingAttachment, loadingAttachmentParameters);
            }

            return extisingAttachment;
        }

        /// <summary>
        /// Drops the stale entry first so the new launch does not leave two entries for the same
        /// path; removing null is a no-op.
        /// </summary>
        private RunningAttachment LoadAttachmentPreemptively(RunningAttachment existingAttachment, LoadingAttachmentParameters loadingAttachmentParameters)
        {
            RemoveAttachmentFromProcessList(existingAttachment);
            return LoadAttachment(loadingAttachmentParameters);
        }

        private void RemoveAttachmentFromProcessList(RunningAttachment runningAttachment)
        {
            _runningAttachments.Remove(runningAttachment);
        }

        /// <summary>
        /// Carries the options of one open request from the public open methods into the launch
        /// path.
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
