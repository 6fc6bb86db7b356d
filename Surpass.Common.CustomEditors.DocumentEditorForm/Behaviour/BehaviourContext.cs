/*
 * Base for the document editor's behaviour contexts. SetBehaviour finds the form's RichEditControl
 * and RibbonControl and stores them in protected fields for derived contexts. It then applies
 * ribbon and autocorrect settings shared by all contexts. UnInitialize clears both references, so
 * the fields are only usable between those two calls.
 */
using DevExpress.Utils.Menu;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraRichEdit;
using DevExpress.XtraRichEdit.Commands;
using System;
using System.Linq;

namespace Surpass.Common.CustomEditors.DocumentEditorForm.Behaviour
{
    internal abstract class BehaviourContext : Surpass.Common.CustomEditors.CustomEditorForm.Behaviour.BehaviourContext<DocumentEditorForm>
    {
        protected const string HyperlinkStyleName = "Hyperlink";

        protected RichEditControl RichEditControl;
        protected RibbonControl RibbonControl;

        public override void SetBehaviour(DocumentEditorForm editorForm)
        {
            if (editorForm is null)
            {
                throw new ArgumentNullException(nameof(editorForm));
            }

            // OfType searches only the form's direct child controls. A rich edit control nested
            // inside a panel is not found, and the check below then throws.
            RichEditControl = editorForm.Controls.OfType<RichEditControl>().FirstOrDefault();

            if (RichEditControl is null)
            {
                throw new ArgumentNullException("Cannot retrieve RichEditControl from DocumentEditorForm");
            }

            RibbonControl = editorForm.Controls.OfType<RibbonControl>().FirstOrDefault();

            if (RibbonControl is null)
            {
                throw new ArgumentNullException("Cannot retrieve RibbonControl from DocumentEditorForm");
            }

            SetCommonBehaviour();
        }

        public override void UnInitialize()
        {
            RibbonControl = null;
            RichEditControl = null;
        }

        /// <summary>
        /// Called last in SetBehaviour, once both fields are known to be non-null.
        /// </summary>
        private void SetCommonBehaviour()
        {
            RibbonControl.ShowApplicationButton = DevExpress.Utils.DefaultBoolean.False;
            RibbonControl.ShowToolbarCustomizeItem = false;
            RichEditControl.Options.AutoCorrect.CorrectTwoInitialCapitals = true;
        }
    }
}
