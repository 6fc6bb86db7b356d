/*
 * Hosts a document editor window whose subclasses do the actual loading and writing through
 * virtual hooks. Open loads a file at once or, before the form has loaded, keeps the path until
 * OnFormLoad. OnFormLoad also calls DisableRecording when recording is off and may start a
 * background auto-save loop. Save hands the form itself, as an IFileEditor, to a
 * FileSaveController, which calls back SaveFileOnDisc, ReportSuccessfulSave or ReportFailedSave,
 * and SetModified. Open, Close and BringToFront catch their failures and raise them through the
 * UnhandledException event instead of throwing.
 */
using DevExpress.XtraEditors;
using Surpass.Common.CustomEditors.CustomEditorForm.Events;
using Surpass.Common.CustomEditors.CustomEditorForm.Exceptions;
using Surpass.Common.CustomEditors.CustomEditorForm.Extensions;
using Surpass.Common.CustomEditors.CustomEditorForm.Parameters;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Surpass.Common.CustomEditors.CustomEditorForm
{
    public class CustomEditorForm : XtraForm, ICustomEditorForm, IFileEditor
    {
        private const int AutoSaveInterval = 30; // Every 30 seconds
        private string _filePathToOpen = string.Empty;
        private string _windowTitle = string.Empty;
        /// <summary>
        /// Culture of the thread that built the form, which SetCurrentCulture puts back.
        /// </summary>
        private readonly System.Globalization.CultureInfo _culture;
        private readonly FileSaveController _saveController;
        /// <summary>
        /// Shared with the auto-save task; DisableAutoSave cancels it to stop the loop and its
        /// 30-second wait.
        /// </summary>
        private readonly CancellationTokenSource _autoSaveCancellationTokenSource;
        /// <summary>
        /// Set only at the end of OnFormLoad; until then Open defers loading and CanExecuteSave
        /// refuses to save.
        /// </summary>
        private bool _isFormLoaded;

        #region Events
        /// <summary>
        /// Each event starts with an empty handler, so raising it needs no null check.
        /// </summary>
        public event EventHandler<SavedEventArgs> Saved = (sender, e) => { };
        public event EventHandler<Exception> UnhandledException = (sender, e) => { };
        public event EventHandler Closed = (sender, e) => { };
        #endregion
        
        public CustomEditorForm(CustomEditorFormParameters parameters)
        {
            _culture = Thread.CurrentThread.CurrentCulture;
            Parameters = parameters;
        
            _saveController = new FileSaveController();
            _autoSaveCancellationTokenSource = new CancellationTokenSource();
        }
        
        /// <summary>
        /// Sets no fields: Parameters, the culture, the save controller and the auto-save token
        /// source are all left null.
        /// </summary>
        protected CustomEditorForm()
        {
        }
        
        protected void SetCurrentCulture()
        {
            // Only CurrentCulture is compared; when it differs, both cultures of this thread and
            // the defaults for new threads are reset.
            if (!Thread.CurrentThread.CurrentCulture.Equals(_culture))
            {
                Thread.CurrentThread.CurrentUICulture = _culture;
                Thread.CurrentThread.CurrentCulture = _culture;
                System.Globalization.CultureInfo.DefaultThreadCurrentCulture = _culture;
                System.Globalization.CultureInfo.DefaultThreadCurrentUICulture = _culture;
            }
        }

        public bool IsClosing { get; protected set; }

        public CustomEditorFormParameters Parameters { get; protected set; }

        /// <summary>
        /// The title is stored on every call; the path goes straight to LoadDocument only after
        /// OnFormLoad has run, otherwise it is kept for OnFormLoad to load.
        /// </summary>
        public void Open(string path, string windowTitle)
        {
            _windowTitle = windowTitle;
            try
            {
                if (!_isFormLoaded)
                {
                    _filePathToOpen = path;
                    return;
                }
                LoadDocument(path, _windowTitle);
            }
            catch (Exception exception)
            {
                OnUnhandledException(this, new UnhandledException(exception.Message, exception));
            }
        }

        public void Close()
        {
            Action close = () =>
            {
                try
                {
                    // IsClosing is set before base.Close, so a save failure reported during
                    // closing is marked Critical.
                    IsClosing = true;
                    base.Close();
                }
                catch (Exception exception)
                {
                    OnUnhandledException(this, new UnhandledException(exception.Message, exception));
                }
            };

            // Invoke blocks the caller until the close has run on the form's own thread.
            if (InvokeRequired)
            {
                Invoke(close);
                return;
            }

            close();
        }

        public void Save()
        {
            // ReadOnly has the same value as RestrictedAndReadOnly, so it also skips saving.
            if (Parameters.Mode == CustomEditorFormModes.RestrictedAndReadOnly || !CanExecuteSave())
                return;

            Action save = () => { _saveController.SaveFile(this, _filePathToOpen); };

            // BeginInvoke queues the save on the form's thread and returns at once, so a caller
            // from another thread, such as the auto-save loop, does not wait for it.
            if (InvokeRequired)
            {
                BeginInvoke(save);
                return;
            }

            save();
        }

        /// <summary>
        /// Shows the form owned by the given window if it is hidden, then restores it to normal
        /// size at the top-left corner, raises it and makes it topmost with focus.
        /// </summary>
        public void BringToFront(IntPtr ownerHandle)
        {
            try
            {
                Show(ownerHandle);
                OnBeforeBringToFront();
                base.BringToFront();
                OnAfterBringToFront();
            }
            catch (Exception exception)
            {
                OnUnhandledException(this, new UnhandledException(exception.Message, exception));
            }
        }

        public void ReportSuccessfulSave(string savedFileLocation, List<Exception> occuredExceptions)
        {
            // The exceptions from failed attempts before this success travel with the event; the
            // list is empty when the first attempt worked.
            Saved(this, new SavedEventArgs
            {
                Path = savedFileLocation,
                Exception = new SavingException(occuredExceptions)
            });
        }

        public void ReportFailedSave(List<Exception> savingException, DateTime lastSaveTime, bool isSavingTimeOut)
        {
            // Critical when the form is closing or the controller found that saving has gone on
            // too long.
            OnUnhandledException(this, new SavingException(savingException)
            {
                Critical = IsClosing || isSavingTimeOut,
                LastSuccessfulSave = lastSaveTime
            });
        }

        /// <summary>
        /// Called with false after each successful write; the base does nothing.
        /// </summary>
        public virtual void SetModified(bool isModified)
        {
        }

        /// <summary>
        /// Does the actual write for FileSaveController; the base writes nothing, so saving has no
        /// effect unless a subclass overrides it.
        /// </summary>
        public virtual void SaveFileOnDisc(string fileLocation, string fileExtension)
        {
        }

        protected virtual bool CanExecuteSave()
        {
            // Example: before OnFormLoad, or when the path kept from Open is empty, this is false
            // and Save returns.
            return _isFormLoaded && !string.IsNullOrEmpty(_filePathToOpen);
        }

        protected void OnUnhandledException(object sender, Exception exception)
        {
            UnhandledException(sender, exception);
        }

        private void Show(IntPtr ownerHandle)
        {
            // Already visible means nothing to do; otherwise FormOwner lets a raw handle act as
            // owner, and the BringToFront below is the parameterless Control method.
            if (Visible)
                return;

            try
            {
                Show(new FormOwner { Handle = ownerHandle });
                BringToFront();
            }
            catch (Exception unhandledException)
            {
                OnUnhandledException(this, new UnhandledException(unhandledException.Message, unhandledException));
            }
        }

        private void OnBeforeBringToFront()
        {
            // Restores a minimised or maximised window and moves it to the top-left of the screen
            // before it is raised.
            WindowState = System.Windows.Forms.FormWindowState.Normal;
            Top = 0;
            Left = 0;
        }

        protected virtual void OnAfterBringToFront()
        {
            TopMost = true;
            Focus();
            PerformLayout();
        }

        /// <summary>
        /// A subclass calls this once the form has loaded; the pending document is loaded before
        /// _isFormLoaded is set, so CanExecuteSave stays false during that load.
        /// </summary>
        protected void OnFormLoad()
        {
            if (!string.IsNullOrEmpty(_filePathToOpen))
                LoadDocument(_filePathToOpen, _windowTitle);

            if (!Parameters.IsRecordingEnabled)
                this.DisableRecording();

            _isFormLoaded = true;
            if (Parameters.AutoSaveEnabled)
                EnableAutoSave();
        }

        protected void EnableAutoSave()
        {
            // On a background task, Save is tried at once and then after each 30-second wait until
            // the token is cancelled; because Save uses BeginInvoke, this catch only sees failures
            // raised before the hand-off.
            Task.Factory.StartNew(() =>
            {
                while (!_autoSaveCancellationTokenSource.Token.IsCancellationRequested)
                {
                    try
                    {
                        if (_isFormLoaded)
                            Save();
                    }
                    catch (Exception ex)
                    {
                        var message = string.Format("An attempt to autoSave the document failed with: {0}{1}.",
                            Environment.NewLine, ex.Message);
                        OnUnhandledException(this, new UnhandledException(message, ex));
                    }

                    Task.Delay(TimeSpan.FromSeconds(AutoSaveInterval), _autoSaveCancellationTokenSource.Token).Wait();
                }
            }, _autoSaveCancellationTokenSource.Token);
        }

        protected void DisableAutoSave()
        {
            // Once cancelled the token source cannot be reset, so later EnableAutoSave calls start
            // no saving.
            if (_autoSaveCancellationTokenSource != null && !_autoSaveCancellationTokenSource.IsCancellationRequested)
                _autoSaveCancellationTokenSource.Cancel();
        }

        /// <summary>
        /// Subclass hook that opens the file at path in the editor.
        /// </summary>
        protected virtual void LoadDocument(string path, string windowTitle)
        {
        }

        /// <summary>
        /// Lets subclasses raise the Closed event, which the base never raises itself.
        /// </summary>
        protected void RaiseClosed(object sender, EventArgs eventArgs)
        {
            Closed(sender, eventArgs);
        }
    }
}
