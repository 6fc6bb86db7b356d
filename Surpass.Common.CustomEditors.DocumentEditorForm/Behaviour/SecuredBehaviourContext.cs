/*
 * Locks down the document editor: after the base class stores the controls, it hides document
 * commands, ribbon pages and groups, suppresses hyperlink clicks, strips hyperlink, bookmark and
 * comment items from context menus, and removes a shortcut and URL autodetection. Three handlers
 * are attached to the RichEditControl and are detached in UnInitialize before the base class
 * clears the field. On every document load, it hides the hyperlink capability and deletes the
 * Hyperlink character style, with undo history paused around the change.
 */
namespace Surpass.Common.CustomEditors.DocumentEditorForm.Behaviour
{
    using System;
    using System.Windows.Forms;
    using DevExpress.XtraBars;
    using DevExpress.XtraRichEdit;
    using DevExpress.XtraRichEdit.Commands;

    internal abstract class SecuredBehaviourContext : BehaviourContext
    {
        public override void SetBehaviour(DocumentEditorForm editorForm)
        {
            base.SetBehaviour(editorForm);

            SetBehaviour();
        }

        public override void UnInitialize()
        {
            // Unsubscribing must happen before base.UnInitialize nulls RichEditControl. The null
            // check covers a SetBehaviour that threw before the field was set, or one that never
            // ran.
            if (RichEditControl is not null)
            {
                RichEditControl.HyperlinkClick -= OnHyperlinkClicked;
                RichEditControl.PopupMenuShowing -= OnPopupMenuShowing;
                RichEditControl.DocumentLoaded -= OnDocumentLoaded;
            }

            base.UnInitialize();
        }

        /// <summary>
        /// Virtual so derived contexts can hide further capabilities. Overrides should call the
        /// base to keep these four hidden, as ReadOnlyBehaviourContext does.
        /// </summary>
        protected virtual void DisableBehaviour()
        {
            RichEditControl.Options.Behavior.CreateNew = DevExpress.XtraRichEdit.DocumentCapability.Hidden;
            RichEditControl.Options.Behavior.Open = DevExpress.XtraRichEdit.DocumentCapability.Hidden;
            RichEditControl.Options.Behavior.Printing = DevExpress.XtraRichEdit.DocumentCapability.Hidden;
            RichEditControl.Options.Behavior.SaveAs = DevExpress.XtraRichEdit.DocumentCapability.Hidden;
        }

        /// <summary>
        /// Runs after the base class has filled both control fields, so every step can use them
        /// directly.
        /// </summary>
        private void SetBehaviour()
        {
            DisableBehaviour();
            DisableVisualItems();
            DisableHyperlinkBehaviour();
            DisablePopupMenuItems();
            DisableShortcuts();
            DisableOptions();
        }

        private void DisableVisualItems()
        {
            SetPageVisibility(RibbonControl, "mailingsRibbonPage1", false);
            SetPageVisibility(RibbonControl, "helpRibbonPage", false);
            SetPageVisibility(RibbonControl, "ribbonPageSkins", false);
            SetPageGroupVisibility(RibbonControl, "illustrationsRibbonPageGroup1", false);
            SetPageGroupVisibility(RibbonControl, "linksRibbonPageGroup1", false);
            SetPageGroupVisibility(RibbonControl, "documentProtectionRibbonPageGroup1", false);
            SetPageGroupVisibility(RibbonControl, "documentCommentRibbonPageGroup1", false);
            SetPageGroupVisibility(RibbonControl, "documentTrackingRibbonPageGroup1", false);
            SetPageGroupVisibility(RibbonControl, "infoRibbonPageGroup1", false);
        }

        private void DisableHyperlinkBehaviour()
        {
            // Attached here and detached in UnInitialize. The document-load handler reapplies the
            // style removal each time a document is loaded into the control.
            RichEditControl.HyperlinkClick += OnHyperlinkClicked;
            RichEditControl.DocumentLoaded += OnDocumentLoaded;
        }

        private void DisablePopupMenuItems()
        {
            RichEditControl.PopupMenuShowing += OnPopupMenuShowing;
        }

        private void DisableShortcuts()
        {
            RichEditControl.RemoveShortcutKey(Keys.K, Keys.Control); // Insert hyperlink
        }

        private void DisableOptions()
        {
            RichEditControl.Options.AutoCorrect.DetectUrls = false;
        }

        private void OnPopupMenuShowing(object sender, DevExpress.XtraRichEdit.PopupMenuShowingEventArgs e)
        {
            // Runs each time a context menu is about to appear, removing the hyperlink, bookmark
            // and new-comment commands before it is displayed.
            e.Menu.RemoveMenuItem(RichEditCommandId.CreateHyperlink);
            e.Menu.RemoveMenuItem(RichEditCommandId.EditHyperlink);
            e.Menu.RemoveMenuItem(RichEditCommandId.OpenHyperlink);
            e.Menu.RemoveMenuItem(RichEditCommandId.CreateBookmark);

            e.Menu.RemoveMenuItem(RichEditCommandId.NewCommentContentMenu);
        }

        private void OnHyperlinkClicked(object sender, HyperlinkClickEventArgs e)
        {
            // Marking the click handled stops the control's default action, so clicking a link in
            // the document does nothing.
            e.Handled = true;
        }

        private void OnDocumentLoaded(object sender, EventArgs e)
        {
            DisableStyleHyperlinkBehaviour();
        }

        private void DisableStyleHyperlinkBehaviour()
        {
            // Disable history
            DevExpress.Office.History.DocumentHistory history = RichEditControl.Model.History;
            // History is paused so that deleting the style is not recorded as a step the user
            // could undo.
            history.DisableHistory();

            // Style hyperlink
            RichEditControl.Options.DocumentCapabilities.BeginUpdate();

            DevExpress.XtraRichEdit.API.Native.Document document = RichEditControl.Document;
            RichEditControl.Options.DocumentCapabilities.Hyperlinks = DevExpress.XtraRichEdit.DocumentCapability.Hidden;
            // The "Hyperlink" character style is deleted only when the document defines one.
            var hyperlinkStyle = document.CharacterStyles[HyperlinkStyleName];
            if (hyperlinkStyle is not null)
            {
                document.CharacterStyles.Delete(hyperlinkStyle);
            }

            RichEditControl.Options.DocumentCapabilities.EndUpdate();

            // Enable history
            history.EnableHistory();
        }
    }
}
