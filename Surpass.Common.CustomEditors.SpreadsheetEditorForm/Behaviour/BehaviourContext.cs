/*
 * Binds a spreadsheet editor form to a behaviour profile. SetBehaviour finds the form's
 * SpreadsheetControl and RibbonControl, keeps them with the form in protected fields for
 * subclasses, and then applies ribbon settings shared by all profiles. Subclasses call
 * base.SetBehaviour first so these fields are filled before their own changes. UnInitialize then
 * clears the references.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraBars.Ribbon;
using Surpass.Common.CustomEditors.CustomEditorForm.Behaviour;
using DevExpress.XtraSpreadsheet;
using DevExpress.XtraSpreadsheet.Commands;

namespace Surpass.Common.CustomEditors.SpreadsheetEditorForm.Behaviour
{
    internal abstract class BehaviourContext : BehaviourContext<SpreadsheetEditorForm>
    {
        protected SpreadsheetControl SpreadSheetControl;
        protected RibbonControl RibbonControl;
        protected SpreadsheetEditorForm EditorForm;

        public override void SetBehaviour(SpreadsheetEditorForm editorForm)
        {
            if (editorForm == null)
                throw new ArgumentNullException("editorForm");

            EditorForm = editorForm;

            // Find with searchAllChildren set to true searches nested containers by control name,
            // whereas the ribbon lookup below checks only the form's direct children.
            this.SpreadSheetControl = editorForm.Controls.Find("spreadsheetControl", true).FirstOrDefault() as SpreadsheetControl;
            if (this.SpreadSheetControl == null)
                throw new ArgumentNullException("Cannot retrieve SpreadsheetControl from SpreadsheetEditorForm");

            this.RibbonControl = editorForm.Controls.OfType<RibbonControl>().FirstOrDefault();
            if (this.RibbonControl == null)
                throw new ArgumentNullException("Cannot retrieve RibbonControl from SpreadsheetEditorForm");


            SetCommonBehaviour();
        }

        /// <summary>
        /// Only drops references, so subclasses must detach anything that uses these fields before
        /// calling this.
        /// </summary>
        public override void UnInitialize()
        {
            EditorForm = null;
            SpreadSheetControl = null;
            RibbonControl = null;
        }

        private void SetCommonBehaviour()
        {
            RibbonControl.ShowApplicationButton = DevExpress.Utils.DefaultBoolean.False; // hide File tab
            RibbonControl.ShowToolbarCustomizeItem = false; // Hide customize tool
        }
    }
}
