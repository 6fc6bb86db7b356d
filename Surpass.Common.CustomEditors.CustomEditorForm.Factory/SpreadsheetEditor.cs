using Surpass.Common.CustomEditors.CustomEditorForm;
using Surpass.Common.CustomEditors.CustomEditorForm.Parameters;
using Surpass.Common.CustomEditors.Parameters;

namespace Surpass.Common.CustomEditors
{
    /// <summary>
    /// The spreadsheet (.xlsx) editor the core runs for Excel files.
    /// </summary>
    public class SpreadsheetEditor : CustomEditor
    {
        public SpreadsheetEditor(CustomEditorParameters parameters)
            : base(parameters, "Spreadsheet Editor")
        {
        }

        protected override ICustomEditorForm CreateForm(CustomEditorFormParameters parameters)
        {
            return CustomEditorForm.Factory.Factory.GetSpreadsheetEditorForm(parameters);
        }
    }
}
