/*
 * Locks down the spreadsheet editor for the restricted and read-only profiles. After the base
 * lookup, it hides file, print, encryption, freeze-pane and sheet-insert capabilities, hides
 * several ribbon pages and groups, removes two shortcuts and hooks three events. Hyperlink clicks
 * are swallowed, and hyperlink, comment and sheet-management entries are stripped from each
 * context menu as it opens. Each time the form comes to front, the built-in hyperlink styles are
 * hidden. UnInitialize detaches these handlers before the base clears the fields they depend on.
 */
using System.Windows.Forms;
using DevExpress.Spreadsheet;
using DevExpress.XtraSpreadsheet;
using DevExpress.XtraSpreadsheet.Commands;

namespace Surpass.Common.CustomEditors.SpreadsheetEditorForm.Behaviour
{
    internal abstract class SecuredBehaviourContext : BehaviourContext
    {
        /// <summary>
        /// The base call must come first: it fills SpreadSheetControl, RibbonControl and
        /// EditorForm, which every step of the private SetBehaviour dereferences.
        /// </summary>
        public override void SetBehaviour(SpreadsheetEditorForm editorForm)
        {
            base.SetBehaviour(editorForm);
            SetBehaviour();
        }

        /// <summary>
        /// The null checks let this run even if SetBehaviour never ran or stopped at one of the
        /// base lookups; detaching must happen here because base.UnInitialize nulls both
        /// references.
        /// </summary>
        public override void UnInitialize()
        {
            if (SpreadSheetControl != null)
            {
                SpreadSheetControl.HyperlinkClick -= SpreadsheetControl_HyperlinkClick;
                SpreadSheetControl.PopupMenuShowing -= SpreadsheetControl_PopupMenuShowing;
            }

            if (EditorForm != null)
            {
                EditorForm.AfterBringToFront -= OnAfterBringToFront;
            }

            base.UnInitialize();
        }

        /// <summary>
        /// Virtual so ReadOnlyBehaviourContext can hide further capabilities; overrides should call
        /// base to keep these restrictions in place.
        /// </summary>
        protected virtual void DisableBehaviour()
        {
            SpreadSheetControl.Options.Behavior.SaveAs = DocumentCapability.Hidden;
            SpreadSheetControl.Options.Behavior.CreateNew = DocumentCapability.Hidden;
            SpreadSheetControl.Options.Behavior.Open = DocumentCapability.Hidden;
            SpreadSheetControl.Options.Behavior.Print = DocumentCapability.Hidden;
            SpreadSheetControl.Options.Behavior.Encrypt = DocumentCapability.Hidden;
            SpreadSheetControl.Options.Behavior.FreezePanes = DocumentCapability.Hidden;
            SpreadSheetControl.Options.Behavior.CreateNew = DocumentCapability.Hidden;
            SpreadSheetControl.Options.Behavior.Worksheet.Insert = DocumentCapability.Hidden;
        }

        /// <summary>
        /// Each call adds the three event subscriptions again, so it should run once per
        /// UnInitialize, which removes only one subscription of each.
        /// </summary>
        private void SetBehaviour()
        {
            DisableBehaviour();
            DisableVisualItems();
            DisableHyperlinkBehaviour();
            DisableShortcuts();
            DisablePopupMenuItems();
        }

        private void DisableVisualItems()
        {
            SetPageVisibility(RibbonControl, "insertRibbonPage1", false);
            SetPageVisibility(RibbonControl, "reviewRibbonPage1", false);
            SetPageVisibility(RibbonControl, "dataRibbonPage1", false);
            SetPageVisibility(RibbonControl, "helpRibbonPage", false);
            SetPageVisibility(RibbonControl, "pageLayoutRibbonPage1", false);
            SetPageVisibility(RibbonControl, "ribbonPageSkins", false);

            SetPageGroupVisibility(RibbonControl, "infoRibbonPageGroup1", false);
            SetPageGroupVisibility(RibbonControl, "formulaDefinedNamesRibbonPageGroup1", false);
            SetPageGroupVisibility(RibbonControl, "formulaCalculationRibbonPageGroup1", false);
            SetPageGroupVisibility(RibbonControl, "windowRibbonPageGroup1", false);
        }

        /// <summary>
        /// Two parts: the click handler cancels link navigation, and the bring-to-front handler
        /// hides the hyperlink styles.
        /// </summary>
        private void DisableHyperlinkBehaviour()
        {
            SpreadSheetControl.HyperlinkClick += SpreadsheetControl_HyperlinkClick;
            EditorForm.AfterBringToFront += OnAfterBringToFront;
        }

        private void DisableShortcuts()
        {
            // Drops the Ctrl+K and Shift+F2 key bindings, the keyboard routes to the hyperlink and
            // comment commands whose menu items are removed below.
            SpreadSheetControl.RemoveShortcutKey(Keys.K, Keys.Control);
            SpreadSheetControl.RemoveShortcutKey(Keys.F2, Keys.Shift);
        }

        private void DisablePopupMenuItems()
        {
            SpreadSheetControl.PopupMenuShowing += SpreadsheetControl_PopupMenuShowing;
        }

        /// <summary>
        /// Runs each time a context menu is about to open, and applies the same removal list
        /// whatever kind of menu it is, cell or sheet tab.
        /// </summary>
        private void SpreadsheetControl_PopupMenuShowing(object sender, PopupMenuShowingEventArgs e)
        {
            e.Menu.RemoveMenuItem(SpreadsheetCommandId.InsertHyperlinkContextMenuItem);
            e.Menu.RemoveMenuItem(SpreadsheetCommandId.EditHyperlinkContextMenuItem);
            e.Menu.RemoveMenuItem(SpreadsheetCommandId.OpenHyperlinkContextMenuItem);
            e.Menu.RemoveMenuItem(SpreadsheetCommandId.ReviewEditCommentContextMenuItem);
            e.Menu.RemoveMenuItem(SpreadsheetCommandId.ReviewDeleteCommentContextMenuItem);
            e.Menu.RemoveMenuItem(SpreadsheetCommandId.ReviewShowHideCommentContextMenuItem);
            e.Menu.RemoveMenuItem(SpreadsheetCommandId.ReviewInsertCommentContextMenuItem);

            // Worksheet commands 
            // hide other options
            e.Menu.RemoveMenuItem(SpreadsheetCommandId.MoveOrCopySheetContextMenuItem);
            e.Menu.RemoveMenuItem(SpreadsheetCommandId.InsertSheetContextMenuItem);
            e.Menu.RemoveMenuItem(SpreadsheetCommandId.ReviewProtectSheetContextMenuItem);
            e.Menu.RemoveMenuItem(SpreadsheetCommandId.ReviewUnprotectSheetContextMenuItem);
            e.Menu.RemoveMenuItem(SpreadsheetCommandId.InsertSheetWithChoiceContextMenuItem);
            e.Menu.RemoveMenuItem(SpreadsheetCommandId.RemoveSheetContextMenuItem);
            e.Menu.RemoveMenuItem(SpreadsheetCommandId.HideSheetContextMenuItem);
            e.Menu.RemoveMenuItem(SpreadsheetCommandId.UnhideSheetContextMenuItem);
            e.Menu.RemoveMenuItem(SpreadsheetCommandId.ReviewUnprotectSheetContextMenuItem);
            e.Menu.RemoveMenuItem(SpreadsheetCommandId.ReviewProtectSheetContextMenuItem);

        }

        /// <summary>
        /// Marking the event handled stops the control from following the clicked link.
        /// </summary>
        private void SpreadsheetControl_HyperlinkClick(object sender, HyperlinkClickEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// Because it is hooked to AfterBringToFront, the style hiding repeats every time the form
        /// comes to front rather than once at setup.
        /// </summary>
        private void OnAfterBringToFront()
        {
            DisableStyleHyperlinkBehaviour();
        }

        private void DisableStyleHyperlinkBehaviour()
        {
            // Looks up the built-in Hyperlink and Followed Hyperlink styles by id and hides them;
            // Hide leaves the styles in the document, so cells already using them keep their
            // formatting.
            SpreadSheetControl.Document.Styles.Hide(SpreadSheetControl.Document.Styles[BuiltInStyleId.Hyperlink]);
            SpreadSheetControl.Document.Styles.Hide(SpreadSheetControl.Document.Styles[BuiltInStyleId.FollowedHyperlink]);
        }
    }
}
