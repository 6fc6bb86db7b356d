namespace Surpass.Common.CustomEditors.SpreadsheetEditorForm
{
    using System;
    using System.IO;
    using System.Windows.Forms;
    using CustomEditorForm;
    using CustomEditorForm.Exceptions;
    using CustomEditorForm.Parameters;
    using Behaviour;
    using DevExpress.Spreadsheet;
    using DevExpress.XtraSpreadsheet.Services;
    using Infrastructure;

    /// <summary>
    /// The spreadsheet editor: the spreadsheet twin of DocumentEditorForm. Its Save command is
    /// handed to the base form's Save, and AfterBringToFront lets the behaviour context act each
    /// time the form is brought forward.
    /// </summary>
    public partial class SpreadsheetEditorForm : CustomEditorForm
    {
        private readonly BehaviourContext _behaviourContext;
        private bool _disposed;

        public event Action AfterBringToFront = () => { };

        public SpreadsheetEditorForm(CustomEditorFormParameters parameters) : base(parameters)
        {
            InitializeComponent();
            SubscribeEvents();

            ribbonControl.SelectedPage = homeRibbonPage1;

            _behaviourContext = GetBehaviourContext(parameters);
            _behaviourContext.SetBehaviour(this);

            // The existing command factory is wrapped, not dropped, and Save is handed to the
            // wrapper.
            var customSpreadsheetCommandFactoryService = new CustomSpreadsheetCommandFactoryService(spreadsheetControl, spreadsheetControl.GetService<ISpreadsheetCommandFactoryService>(), Save);

            spreadsheetControl.ReplaceService<ISpreadsheetCommandFactoryService>(customSpreadsheetCommandFactoryService);
        }

        public override void SaveFileOnDisc(string fileLocation, string fileExtension)
        {
            // As in the document editor, the workbook goes to memory first, so the file is only
            // overwritten once the whole content is there.
            using (var stream = new MemoryStream())
            {
                spreadsheetControl.SaveDocument(stream, GetSavingFormat(fileExtension));

                if (stream.Length == 0)
                {
                    throw new SavingException("Internal Spreadsheet Editor error - unable to save document to stream.");
                }

                using (var fileStream = new FileStream(fileLocation, FileMode.Create, FileAccess.Write))
                {
                    stream.WriteTo(fileStream);
                }
            }
        }

        public override void SetModified(bool isModified)
        {
            spreadsheetControl.Modified = isModified;
        }

        protected override void LoadDocument(string path, string windowTitle)
        {
            try
            {
                Text = string.IsNullOrEmpty(windowTitle) ? Path.GetFileName(path) : $"{windowTitle}{Path.GetExtension(path)}";
                spreadsheetControl.LoadDocument(path);
            }
            catch (Exception ex)
            {
                OnUnhandledException(this, new UnhandledException(ex.Message, ex));
            }
        }

        protected override void OnAfterBringToFront()
        {
            base.OnAfterBringToFront();
            AfterBringToFront();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            if (!_disposed)
            {
                DisableAutoSave();

                UnsubscribeEvents();

                if (_behaviourContext != null)
                {
                    _behaviourContext.UnInitialize();
                }

                _disposed = true;
            }

            base.Dispose(disposing);
        }

        private static DocumentFormat GetSavingFormat(string extension)
        {
            switch (extension)
            {
                case ".xls":
                    return DocumentFormat.Xls;
                case ".xlsx":
                    return DocumentFormat.Xlsx;
                default:
                    throw new NotImplementedException($"{extension} format is not supported by spreadsheet editor");
            }
        }

        private static BehaviourContext GetBehaviourContext(CustomEditorFormParameters parameters)
        {
            switch (parameters.Mode)
            {
                case CustomEditorFormModes.Regular:
                    return new DefaultBehaviourContext();

                case CustomEditorFormModes.Restricted:
                    return new RestrictedBehaviourContext();

                case CustomEditorFormModes.ReadOnly:
                    return new ReadOnlyBehaviourContext();

                default:
                    throw new NotImplementedException("This mode is not implemented");
            }
        }

        private void OnLoaded(object sender, EventArgs e)
        {
            OnFormLoad();
        }

        private void OnFormClosing(object sender, FormClosingEventArgs e)
        {
            IsClosing = true;
        }

        private void OnFormClosed(object sender, FormClosedEventArgs e)
        {
            RaiseClosed(sender, e);
        }

        private void SubscribeEvents()
        {
            Load += OnLoaded;
            FormClosing += OnFormClosing;
            FormClosed += OnFormClosed;
        }

        private void UnsubscribeEvents()
        {
            Load -= OnLoaded;
            FormClosing -= OnFormClosing;
            FormClosed -= OnFormClosed;
        }
    }
}
