using System;
using DevExpress.XtraRichEdit;
using DevExpress.XtraRichEdit.Commands;

namespace Surpass.Common.CustomEditors.DocumentEditorForm.Infrastructure
{
    /// <summary>
    /// The rich edit control's Save command: instead of the control writing the file, the editor
    /// form's save (with its retries and reports) runs.
    /// </summary>
    public class CustomSaveDocumentCommand : SaveDocumentCommand
    {
        private readonly Action _save;

        public CustomSaveDocumentCommand(RichEditControl control, Action save) : base(control)
        {
            _save = save;
        }

        protected override void ExecuteCore()
        {
            _save();
        }
    }
}
