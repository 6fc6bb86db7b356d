/*
 * A save command that replaces the control's own save logic with a caller-supplied action. The
 * action is invoked with no arguments each time the command executes, and the base save logic is
 * not called.
 */
using System;
using DevExpress.XtraSpreadsheet;
using DevExpress.XtraSpreadsheet.Commands;

namespace Surpass.Common.CustomEditors.SpreadsheetEditorForm.Infrastructure
{
    public class CustomSaveDocumentCommand : SaveDocumentCommand
    {
        private readonly Action _save;

        public CustomSaveDocumentCommand(ISpreadsheetControl spreadsheet, Action save) : base(spreadsheet)
        {
            _save = save;
        }

        protected override void ExecuteCore()
        {
           _save();            
        }
    }
}
