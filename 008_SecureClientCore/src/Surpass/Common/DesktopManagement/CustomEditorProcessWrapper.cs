/*
 * Lets an in-process custom editor be managed as a process: the constructor opens the file in the
 * editor, subscribes to its events and gives the wrapper a made-up Id from a static counter. When
 * the editor closes, the wrapper saves unless a save has failed, raises Exited, detaches its
 * handlers and only then sets HasExited, which WaitForExit polls. Watch hooks the editor's Saved
 * event so each save is logged and passed to the watching callback. Save and unhandled editor
 * exceptions become UnhandledException events with localized messages, and they close the editor
 * through Kill unless it is already closing.
 */
namespace Surpass.Common.DesktopManagement {
	using System;
	using System.IO;
	using System.Globalization;
	using System.Threading;
	using System.Threading.Tasks;
	using Models.FileManagement;
	using DesktopManagement.Exceptions;
	using SecureClient.Common;
	using Localization = SecureClient.Common.Localization.Localization;

	using CustomEditors;
    using CustomEditors.CustomEditorForm.Events;
    using CustomEditors.CustomEditorForm.Exceptions;

    public class CustomEditorProcessWrapper : IProcess, IDisposable {
		private const int _waitForExitWaiting = 500;

		private readonly ILogger _logger;
		private readonly ICustomEditor _customEditor;
		private readonly string _path;
		private readonly string _windowTitle;

		private bool _disposed;

		private bool _isSaveFailed;

		private Action<string, bool, bool> _watchingAction;

		/// <summary>
		/// Incremented before each assignment, so the first wrapper gets Id 151, the second 152,
		/// and so on.
		/// </summary>
		private static int _nextFakeProcessId = 150;

		public CustomEditorProcessWrapper(
			ICustomEditor customEditor,
			ILogger logger,
			string path,
			string windowTitle) {

			// Empty handlers let CustomEditorSaved, RaiseExited and the exception paths invoke
			// these without null checks, even before Watch is called or anyone subscribes.
			_watchingAction = (a, c, e) => { };
			UnhandledException = (a, c) => { };
			Exited = (a, c) => { };

			ProcessAttachmentType = ProcessAttachmentTypeEnum.Custom;
			EnableRaisingEvents = true;
			_customEditor = customEditor;
            _customEditor.UnhandledException += OnException;
			_nextFakeProcessId += 1;
			_windowTitle = windowTitle;
			_path = path;
			Id = _nextFakeProcessId;
            RequiresSaveOnExit = true;
			_logger = logger;
			HasExited = false;

			// Both handlers are attached before Open, so events raised while the editor opens
			// still reach this wrapper.
			_customEditor.Closed += CustomEditorClosed;

			_customEditor.Open(_path, windowTitle);
		}

		public event EventHandler<Exception> UnhandledException;

		public event EventHandler Exited;

		public bool IsExiting => false;

		public bool HasExited { get; private set; }

		public IntPtr MainWindowHandle => _customEditor.WindowHandle;

		public string ProcessName => _customEditor.ApplicationName;

        public string MainWindowTitle => _customEditor.ApplicationName;

        public string ApplicationName => _customEditor.ApplicationName;

		public bool EnableRaisingEvents { get; set; }

		public string DocId { get; set; }

		public bool RequiresSaveOnExit { get; set; }

		public int Id { get; private set; }

		public int ExitCode => 0;

		public ProcessAttachmentTypeEnum ProcessAttachmentType { get; private set; }

		public void StopFileWatcher() {
		}

		/// <summary>
		/// If the editor has already closed, this only detaches handlers; Dispose is guarded by
		/// _disposed, so repeated calls are harmless.
		/// </summary>
		public void Close() {
			if (!HasExited) {
				_customEditor.Close();
			}

			Dispose();
		}

		public void Dispose() {
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		public void Kill() {
			Close();
		}

		public void Refresh() {
		}

		public void Save() {
			// Saving is skipped once the editor has closed or when FileInfo reports the file as
			// read-only.
			if (!HasExited && !IsReadOnlyFile(_path)) {
				_customEditor.Save();
			}
		}

		/// <summary>
		/// Polls every 10 ms on a pool thread and blocks the caller, with no timeout, until
		/// CustomEditorClosed sets HasExited.
		/// </summary>
		public void WaitForExit() {
			Task.Run(
				() => {
					while (!HasExited) {
						var delay = Task.Delay(10);
						delay.Wait();
					}
				})
				.Wait();
		}

		public bool WaitForInputIdle() {
			return true;
		}

		public bool WaitForInputIdle(int timeout) {
			return true;
		}

		public void BringToFront(
			IntPtr handle,
			IntPtr ownerHandle,
			Func<IntPtr, IntPtr, bool, bool> bringToFront) {

			// Places the editor in front of its owner first, then calls the supplied callback with
			// false as its third argument.
			_customEditor.BringToFront(ownerHandle);
            bringToFront(handle, ownerHandle, false);
		}

		/// <summary>
		/// Save notifications come from the editor's Saved event, not from polling the given path.
		/// </summary>
		public void Watch(string filePath, Action<string, bool, bool> watchingAction, int timeInterval) {
            _watchingAction = watchingAction;
			_customEditor.Saved += CustomEditorSaved;
		}

		protected static bool IsReadOnlyFile(string filePath) {
			var fileInfo = new FileInfo(filePath);

			return fileInfo.IsReadOnly;
		}

		protected virtual void Dispose(bool disposing) {
			if (!_disposed) {
				if (disposing) {
                    _customEditor.Saved -= CustomEditorSaved;
                    _customEditor.Closed -= CustomEditorClosed;
                    _customEditor.UnhandledException -= OnException;
				}

				_disposed = true;
			}
		}

		protected virtual void RaiseExited(object sender, EventArgs e) {
			Exited(this, e);
		}

		private void CustomEditorClosed(object sender, EventArgs e) {
            // Save runs before HasExited is set so it is not skipped, and clearing
            // RequiresSaveOnExit stops callers from saving again after exit.
            if (!_isSaveFailed) {
                Save();
                RequiresSaveOnExit = false;
			}

            RaiseExited(sender, e);

			Dispose();

			// Set last, so WaitForExit returns only after Exited has been raised and the handlers
			// are detached.
			HasExited = true;
		}

		private void CustomEditorSaved(object sender, SavedEventArgs e) {
            var logMessage = string.Format(
                CultureInfo.CurrentCulture,
                "The file {0} was successfully saved.{1}",
                e.Path,
                e.Exception.InnerExceptions.Count > 0 ? $"Exception: {e.Exception}" : "");
            
            // Saves that carry inner exceptions are logged at normal level and the rest at debug
            // level; the callback runs in both cases.
            if (e.Exception.InnerExceptions.Count > 0) {
                _logger.LogEvent(logMessage, "FileSystemManager", "Save");
            } else {
                _logger.LogDebugEvent(logMessage, "FileSystemManager", "Save");
            }

            _watchingAction(e.Path, true, false);
        }

		private void OnException(object sender, Exception exception) {
			if (!(sender is ICustomEditor customEditor)) {
				throw new ArgumentException("sender", "The sender must be an instance of ICustomEditor interface.");
			}

            // The two type checks are independent, and other exception types are ignored.
            if (exception is SavingException ex2) {
                OnSavingException(customEditor, ex2);
            }
            
            if (exception is UnhandledException ex) {
                OnUnhandledException(customEditor, ex);
            }
        }

        private void OnSavingException(ICustomEditor customEditor, SavingException exception) {
            var message = string.Format(CultureInfo.CurrentCulture,
                Localization.FailedSaveErrorMessage,
                exception.LastSuccessfulSave.ToString("dd MMM yy h:mm:ss tt", Thread.CurrentThread.CurrentCulture));
            _logger.LogError(string.Format(CultureInfo.CurrentCulture, "Failed to save the {0} editor changes.{1}{2}",
                _path, Environment.NewLine, exception), "SecureApp to manage your Editor:", "Save Check", 3);

            // Every failure is logged, but while the editor stays open only a critical one is
            // reported. Example: a non-critical failure while open is only logged; a critical one
            // raises the event and kills; any failure while closing raises the event without Kill.
            if (!exception.Critical && !customEditor.IsClosing) {
                return;
            }

            RequiresSaveOnExit = false;
            UnhandledException(this, new Exception(message, exception));
            // Makes CustomEditorClosed skip its own Save when the editor closes.
            _isSaveFailed = true;

            if (!customEditor.IsClosing) {
                 Kill();
            }
        }

        private void OnUnhandledException(ICustomEditor customEditor, UnhandledException exception) {
            var message = string.Format(CultureInfo.CurrentCulture,
                Localization.EditorWasClosed,
                customEditor.ApplicationName);
            UnhandledException(this, new Exception(message, exception));

            // The event is always raised; Kill is skipped when the editor is already closing.
            if (!customEditor.IsClosing) {
                Kill();
            }
        }
	}
}
