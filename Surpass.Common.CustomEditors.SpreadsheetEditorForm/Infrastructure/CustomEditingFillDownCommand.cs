/*
 * A fill-down command that runs the standard fill with document history switched off, so the fill
 * is not recorded as an undo step. History is switched back on once the fill finishes.
 */
using DevExpress.XtraSpreadsheet;
using DevExpress.XtraSpreadsheet.Commands;

namespace Surpass.Common.CustomEditors.SpreadsheetEditorForm.Infrastructure
{
    public class CustomEditingFillDownCommand : EditingFillDownCommand
    {
        public CustomEditingFillDownCommand(ISpreadsheetControl spreadsheet) : base(spreadsheet) { }

        protected override void ExecuteCore()
        {
            Control.Document.History.IsEnabled = false;
            base.ExecuteCore();
            Control.Document.History.IsEnabled = true;
        }
    }
}
