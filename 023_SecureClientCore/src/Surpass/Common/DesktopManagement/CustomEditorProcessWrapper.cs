/*
 * Presents an in-process custom editor as a process behind IProcess, so code that manages editor
 * processes can treat it like a real one. The constructor opens the editor on the given path and
 * subscribes to its Closed and UnhandledException events, and Watch adds a Saved subscription.
 * When the editor closes, the wrapper saves unless a save has already failed, raises Exited,
 * detaches its handlers and only then marks itself exited, which ends WaitForExit's polling loop.
 * Editor exceptions are sorted into save failures and unexpected closes; either can be re-raised
 * through the wrapper's UnhandledException event and can close the editor through Kill.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using SecureClient.Common;
using SecureClient.Common.Localization;
using Surpass.Common.CustomEditors;
using Surpass.Common.CustomEditors.CustomEditorForm.Exceptions;
using Surpass.Common.CustomEditors.CustomEditorForm.Events;
using ProcessAttachmentTypeEnum = Surpass.Common.DesktopManagement.LockDownTypeEnum.AttachmentTypeEnum;

namespace Surpass.Common.DesktopManagement
{
    public class CustomEditorProcessWrapper : IProcess, IDisposable
    {
        /// <summary>
        /// Shared by all instances: each constructor takes the current value as Id and then
        /// increments it, so the first wrapper gets 50000 and the next 50001.
        /// </summary>
        private static int _nextFakeProcessId = 50000;
        private readonly ILogger _logger;
        private readonly ICustomEditor _customEditor;
        private readonly string _path;
        private readonly string _windowTitle;
        private bool _disposed;
        /// <summary>
        /// Polling period in milliseconds used by WaitForExit.
        /// </summary>
        private const int _waitForExitWaiting = 500;
        /// <summary>
        /// Set by OnSavingError once a failure is critical or happens while the editor is closing;
        /// after that, the Closed handler skips its final save.
        /// </summary>
        private bool _isSaveFailed;
        /// <summary>
        /// Starts as a no-op and is replaced by Watch.
        /// </summary>
        private Action<string, bool, bool> _watchingAction = (a, b, c) => { };

        public CustomEditorProcessWrapper(ICustomEditor customEditor, ILogger logger, string path, string windowTitle)
        {
            ProcessAttachmentType = ProcessAttachmentTypeEnum.Editor;
            EnableRaisingEvents = false;
            RequiresSaveOnExit = false;
            HasExited = false;
            _customEditor = customEditor;
            _path = path;
            _windowTitle = windowTitle;
            _logger = logger;
            // The editor is opened before Closed and UnhandledException are subscribed, so events
            // raised during Open itself reach no handler here.
            _customEditor.Open(_path, windowTitle);
            _customEditor.Closed += OnCustomEditor_Closed;
            _customEditor.UnhandledException += OnCustomEditor_UnhandledException;
            Id = _nextFakeProcessId;
            _nextFakeProcessId++;
        }

        /// <summary>
        /// Order matters: Save runs while HasExited is still false, because Save returns early once
        /// it is true. Exited is raised before Dispose detaches the handlers and before HasExited
        /// is set, so Exited subscribers still see HasExited as false.
        /// </summary>
        private void OnCustomEditor_Closed(object sender, EventArgs e)
        {
            if (!_isSaveFailed)
            {
                Save();
                RequiresSaveOnExit = false;
            }

            RaiseExited(sender, e);
            Dispose();
            HasExited = true;
        }

        public bool IsExiting
        {
            get { return false; }
        }

        public bool HasExited { get; private set; }

        public IntPtr MainWindowHandle
        {
            get { return _customEditor.WindowHandle; }
        }

        public string ProcessName
        {
            get { return _customEditor.ApplicationName; }
        }

        public string MainWindowTitle
        {
            get { return _customEditor.ApplicationName; }
        }

        public string ApplicationName
        {
            get { return _customEditor.ApplicationName; }
        }

        public bool EnableRaisingEvents { get; set; }

        public string DocId { get; set; }

        public bool RequiresSaveOnExit { get; set; }

        public int Id { get; private set; }

        public int ExitCode => 0;
        public ProcessAttachmentTypeEnum ProcessAttachmentType { get; private set; }

        /// <summary>
        /// The empty default handlers let these events be invoked without a null check.
        /// </summary>
        public event EventHandler<Exception> UnhandledException = (a, b) => { };
        public event EventHandler Exited = (a, b) => { };

        public void StopFileWatcher()
        {
        }

        /// <summary>
        /// If the editor raises Closed synchronously inside Close, the save-and-exit path in
        /// OnCustomEditor_Closed runs before Dispose detaches the handlers.
        /// </summary>
        public void Close()
        {
            if (!HasExited)
            {
                _customEditor.Close();
            }

            Dispose();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Same as Close; nothing is forcibly terminated.
        /// </summary>
        public void Kill()
        {
            Close();
        }

        public void Refresh()
        {
        }

        /// <summary>
        /// Skipped after exit or when the file has the read-only attribute.
        /// </summary>
        public void Save()
        {
            if (HasExited || IsReadOnlyFile(_path))
            {
                return;
            }

            _customEditor.Save();
        }

        [SuppressMessage("Major Code Smell", "S4462:Calls to \"async\" methods should not be blocking", Justification = "Wait for exit is blocking in .NET")]
        public void WaitForExit()
        {
            Task task = Task.Run(() =>
            {
                while (!HasExited)
                {
                    Task wait = Task.Delay(_waitForExitWaiting);
                    wait.Wait();
                }
            });
            task.Wait();
        }

        public bool WaitForInputIdle()
        {
            return true;
        }

        public bool WaitForInputIdle(int timeout)
        {
            return true;
        }

        /// <summary>
        /// The editor is brought in front of the owner first, and then the caller's callback runs
        /// with false as its third argument.
        /// </summary>
        public void BringToFront(IntPtr handle, IntPtr ownerHandle, Func<IntPtr, IntPtr, bool, bool> bringToFront)
        {
            _customEditor.BringToFront(ownerHandle);
            bringToFront(handle, ownerHandle, false);
        }

        /// <summary>
        /// filePath and timeInterval are not used; only the editor's Saved event drives
        /// notifications, and each call adds another subscription.
        /// </summary>
        public void Watch(string filePath, Action<string, bool, bool> watchingAction, int timeInterval)
        {
            _watchingAction = watchingAction;
            _customEditor.Saved += OnAutosave;
        }

        /// <summary>
        /// With inner exceptions, the full exception text is logged at normal level. With none, the
        /// message ends in "Unknown." and goes only to the debug log. The watching action is then
        /// called with the path, true and false.
        /// </summary>
        private void OnAutosave(object sender, SavedEventArgs e)
        {
            int innerExceptionCount = e.Exception.InnerExceptions.Count;
            string message = string.Format(CultureInfo.CurrentCulture, "Autosave with editorID {0} has failed with error(s) {1}", e.Path, innerExceptionCount > 0 ? string.Format(CultureInfo.CurrentCulture, "[{0}]", e.Exception) : "Unknown.");

            if (innerExceptionCount > 0)
            {
                _logger.LogEvent(message, "Autosave Failure", "Autosave Failure");
            }
            else
            {
                _logger.LogDebugEvent(message, "Autosave Failure", "Autosave Failure");
            }

            _watchingAction(e.Path, true, false);
        }

        protected static bool IsReadOnlyFile(string filePath)
        {
            FileInfo fileInfo = new FileInfo(filePath);
            return fileInfo.IsReadOnly;
        }

        /// <summary>
        /// The _disposed guard makes repeated calls harmless, since Close and the Closed handler
        /// can both reach Dispose.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (_disposed)
            {
                return;
            }

            if (disposing)
            {
                _customEditor.Saved -= OnAutosave;
                _customEditor.Closed -= OnCustomEditor_Closed;
                _customEditor.UnhandledException -= OnCustomEditor_UnhandledException;
            }

            _disposed = true;
        }

        protected virtual void RaiseExited(object sender, EventArgs e)
        {
            Exited(this, e);
        }

        /// <summary>
        /// A sender that is not an ICustomEditor throws from inside the event handler. The two type
        /// checks are independent, and any other exception type is ignored.
        /// </summary>
        private void OnCustomEditor_UnhandledException(object sender, Exception exception)
        {
            ICustomEditor editor = sender as ICustomEditor;
            if (editor == null)
            {
                throw new ArgumentException("Expected parameter editor to be a valid ICustomEditor instance.", nameof(editor));
            }

            if (exception is SavingException savingException)
            {
                OnSavingError(editor, savingException);
            }

            if (exception is UnhandledException unhandledException)
            {
                OnEditorClosedUnexpectedly(editor, unhandledException);
            }
        }

        private void OnEditorClosedUnexpectedly(ICustomEditor editor, UnhandledException exception)
        {
            string message = string.Format(CultureInfo.CurrentCulture, Localization.EditorWasClosed, editor.ApplicationName);
            string messageToSend = message;
            UnhandledException(this, new Exception(messageToSend, exception));

            // Kill is skipped when the editor is already closing, so Close is not requested twice.
            if (!editor.IsClosing)
            {
                Kill();
            }
        }

        /// <summary>
        /// A non-critical failure while the editor stays open is only logged, and the user keeps
        /// editing. For example, Critical false with IsClosing true still sets the flags and raises
        /// the event, but skips Kill.
        /// </summary>
        private void OnSavingError(ICustomEditor editor, SavingException exception)
        {
            // The last successful save time is shown using the current culture's long time
            // pattern.
            string message = string.Format(
                CultureInfo.CurrentCulture,
                Localization.FailedSaveErrorMessage,
                exception.LastSuccessfulSave.ToString(CultureInfo.CurrentCulture.DateTimeFormat.LongTimePattern, Thread.CurrentThread.CurrentCulture));
            string message2 = message;
            _logger.LogError(string.Format(CultureInfo.CurrentCulture, "File: {0}{1}{1} [{2}]", _path, Environment.NewLine, exception), "Custom Editor Failed to Save", "Custom Editor Failed to Save");
            bool criticalExceptionTypes = exception.Critical;
            if (!criticalExceptionTypes && !editor.IsClosing)
            {
                return;
            }

            RequiresSaveOnExit = false;
            _isSaveFailed = true;

            string messageToNotify = message2;
            UnhandledException(this, new Exception(messageToNotify, exception));

            if (!editor.IsClosing)
            {
                Kill();
            }
        }
    }
}
