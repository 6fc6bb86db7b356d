using System;
using System.Windows.Forms;
using Surpass.Common.CustomEditors.CustomEditorForm;
using Surpass.Common.CustomEditors.CustomEditorForm.Events;
using Surpass.Common.CustomEditors.CustomEditorForm.Parameters;
using Surpass.Common.CustomEditors.Parameters;

namespace Surpass.Common.CustomEditors
{
    /// <summary>
    /// Runs one editor form at a time for the core: the form is made on the first Open (on the
    /// calling thread) and dropped once it has closed, so the next Open makes a new one. The form's
    /// events are raised again with this editor as sender.
    /// </summary>
    public abstract class CustomEditor : ICustomEditor
    {
        private readonly CustomEditorParameters _parameters;
        private ICustomEditorForm _form;

        public event EventHandler Closed = (sender, e) => { };
        public event EventHandler<SavedEventArgs> Saved = (sender, e) => { };
        public event EventHandler<Exception> UnhandledException = (sender, e) => { };

        protected CustomEditor(CustomEditorParameters parameters, string applicationName)
        {
            _parameters = parameters ?? throw new ArgumentNullException(nameof(parameters));
            ApplicationName = applicationName;
        }

        public IntPtr WindowHandle => _form?.Handle ?? IntPtr.Zero;

        public string ApplicationName { get; }

        public bool IsClosing => _form?.IsClosing ?? false;

        public void Open(string path, string title)
        {
            if (path == null)
                throw new ArgumentNullException(nameof(path));

            if (_form == null)
            {
                _form = CreateForm(new CustomEditorFormParameters
                {
                    Mode = GetFormMode(_parameters.Mode),
                    IsRecordingEnabled = _parameters.IsRecordingEnabled,
                    AutoSaveEnabled = _parameters.AutoSaveEnabled
                });
                _form.Saved += OnFormSaved;
                _form.UnhandledException += OnFormUnhandledException;
                _form.Closed += OnFormClosed;
            }

            // The core hands the path on as a program's command line holds it, in quotes.
            _form.Open(path.Trim().Trim('"'), title);
        }

        public void Save()
        {
            _form?.Save();
        }

        public void Close()
        {
            _form?.Close();
        }

        public void BringToFront(IntPtr ownerHandle)
        {
            var form = _form;
            if (form == null)
                return;

            // The form is shown on the thread that made it.
            if (form is Control control && control.InvokeRequired)
            {
                control.Invoke(new Action(() => form.BringToFront(ownerHandle)));
                return;
            }

            form.BringToFront(ownerHandle);
        }

        protected abstract ICustomEditorForm CreateForm(CustomEditorFormParameters parameters);

        /// <summary>
        /// A candidate's own file is edited in the restricted mode; a source material is shown
        /// read-only.
        /// </summary>
        private static CustomEditorFormModes GetFormMode(CustomEditorModes mode)
        {
            switch (mode)
            {
                case CustomEditorModes.NoSourceMaterial:
                    return CustomEditorFormModes.Restricted;
                case CustomEditorModes.WithSourceMaterial:
                    return CustomEditorFormModes.ReadOnly;
                default:
                    throw new NotImplementedException("This mode is not implemented");
            }
        }

        private void OnFormSaved(object sender, SavedEventArgs e)
        {
            Saved(this, e);
        }

        private void OnFormUnhandledException(object sender, Exception e)
        {
            UnhandledException(this, e);
        }

        /// <summary>
        /// The form is dropped only after Closed has been raised: a handler may still save the
        /// closing form's content.
        /// </summary>
        private void OnFormClosed(object sender, EventArgs e)
        {
            var form = _form;
            Closed(this, e);

            if (form != null && ReferenceEquals(form, _form))
            {
                form.Saved -= OnFormSaved;
                form.UnhandledException -= OnFormUnhandledException;
                form.Closed -= OnFormClosed;
                _form = null;
            }
        }
    }
}
