namespace Surpass.Common.CustomEditors.DocumentEditorForm
{
    using DevExpress.XtraRichEdit.Commands;
    using DevExpress.XtraRichEdit.UI;

    partial class DocumentEditorForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.ribbonControl = new DevExpress.XtraBars.Ribbon.RibbonControl();
            this.richEditControl = new DevExpress.XtraRichEdit.RichEditControl();
            this.spellChecker = new DevExpress.XtraSpellChecker.SpellChecker(this.components);
            this.ribbonStatusBar = new DevExpress.XtraBars.Ribbon.RibbonStatusBar();
            this.homeRibbonPage1 = new DevExpress.XtraBars.Ribbon.RibbonPage();
            this.commonRibbonPageGroup1 = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.clipboardRibbonPageGroup1 = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.fontRibbonPageGroup1 = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.insertRibbonPage1 = new DevExpress.XtraBars.Ribbon.RibbonPage();
            this.illustrationsRibbonPageGroup1 = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.linksRibbonPageGroup1 = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.mailingsRibbonPage1 = new DevExpress.XtraBars.Ribbon.RibbonPage();
            this.mailMergeRibbonPageGroup1 = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.reviewRibbonPage1 = new DevExpress.XtraBars.Ribbon.RibbonPage();
            this.documentProtectionRibbonPageGroup1 = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.documentCommentRibbonPageGroup1 = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.documentTrackingRibbonPageGroup1 = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.viewRibbonPage1 = new DevExpress.XtraBars.Ribbon.RibbonPage();
            this.zoomRibbonPageGroup1 = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.helpRibbonPage = new DevExpress.XtraBars.Ribbon.RibbonPage();
            this.infoRibbonPageGroup1 = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.ribbonPageSkins = new DevExpress.XtraBars.Ribbon.RibbonPage();
            this.skinsRibbonPageGroup = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.fileSaveItem1 = new RichEditCommandBarButtonItem();
            this.undoItem1 = new RichEditCommandBarButtonItem();
            this.redoItem1 = new RichEditCommandBarButtonItem();
            this.cutItem1 = new RichEditCommandBarButtonItem();
            this.copyItem1 = new RichEditCommandBarButtonItem();
            this.pasteItem1 = new RichEditCommandBarButtonItem();
            this.toggleFontBoldItem1 = new RichEditCommandBarButtonItem();
            this.toggleFontItalicItem1 = new RichEditCommandBarButtonItem();
            this.toggleFontUnderlineItem1 = new RichEditCommandBarButtonItem();
            this.zoomInItem1 = new RichEditCommandBarButtonItem();
            this.zoomOutItem1 = new RichEditCommandBarButtonItem();
            this.rgbiSkins = new DevExpress.XtraBars.Ribbon.RibbonGalleryBarItem();
            this.pageNumberingBarItem = new DevExpress.XtraBars.BarStaticItem();
            this.docStatisticsBarButton = new DevExpress.XtraBars.BarButtonItem();
            this.zoomTrackBarValue = new DevExpress.XtraBars.BarEditItem();
            this.SuspendLayout();
            // 
            // richEditControl
            // 
            this.richEditControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.richEditControl.Name = "richEditControl";
            this.richEditControl.SpellChecker = this.spellChecker;
            // 
            // command items
            // 
            InitializeCommandItem(this.fileSaveItem1, "fileSaveItem1", "Save", RichEditCommandId.FileSave);
            InitializeCommandItem(this.undoItem1, "undoItem1", "Undo", RichEditCommandId.Undo);
            InitializeCommandItem(this.redoItem1, "redoItem1", "Redo", RichEditCommandId.Redo);
            InitializeCommandItem(this.cutItem1, "cutItem1", "Cut", RichEditCommandId.CutSelection);
            InitializeCommandItem(this.copyItem1, "copyItem1", "Copy", RichEditCommandId.CopySelection);
            InitializeCommandItem(this.pasteItem1, "pasteItem1", "Paste", RichEditCommandId.PasteSelection);
            InitializeCommandItem(this.toggleFontBoldItem1, "toggleFontBoldItem1", "Bold", RichEditCommandId.ToggleFontBold);
            InitializeCommandItem(this.toggleFontItalicItem1, "toggleFontItalicItem1", "Italic", RichEditCommandId.ToggleFontItalic);
            InitializeCommandItem(this.toggleFontUnderlineItem1, "toggleFontUnderlineItem1", "Underline", RichEditCommandId.ToggleFontUnderline);
            InitializeCommandItem(this.zoomInItem1, "zoomInItem1", "Zoom In", RichEditCommandId.ZoomIn);
            InitializeCommandItem(this.zoomOutItem1, "zoomOutItem1", "Zoom Out", RichEditCommandId.ZoomOut);
            // 
            // rgbiSkins
            // 
            this.rgbiSkins.Name = "rgbiSkins";
            // 
            // ribbon pages and groups
            // 
            InitializeGroup(this.commonRibbonPageGroup1, "commonRibbonPageGroup1", "Common", this.fileSaveItem1, this.undoItem1, this.redoItem1);
            InitializeGroup(this.clipboardRibbonPageGroup1, "clipboardRibbonPageGroup1", "Clipboard", this.cutItem1, this.copyItem1, this.pasteItem1);
            InitializeGroup(this.fontRibbonPageGroup1, "fontRibbonPageGroup1", "Font", this.toggleFontBoldItem1, this.toggleFontItalicItem1, this.toggleFontUnderlineItem1);
            InitializeGroup(this.illustrationsRibbonPageGroup1, "illustrationsRibbonPageGroup1", "Illustrations");
            InitializeGroup(this.linksRibbonPageGroup1, "linksRibbonPageGroup1", "Links");
            InitializeGroup(this.mailMergeRibbonPageGroup1, "mailMergeRibbonPageGroup1", "Mail Merge");
            InitializeGroup(this.documentProtectionRibbonPageGroup1, "documentProtectionRibbonPageGroup1", "Protect");
            InitializeGroup(this.documentCommentRibbonPageGroup1, "documentCommentRibbonPageGroup1", "Comment");
            InitializeGroup(this.documentTrackingRibbonPageGroup1, "documentTrackingRibbonPageGroup1", "Tracking");
            InitializeGroup(this.zoomRibbonPageGroup1, "zoomRibbonPageGroup1", "Zoom", this.zoomInItem1, this.zoomOutItem1);
            InitializeGroup(this.infoRibbonPageGroup1, "infoRibbonPageGroup1", "Info");
            InitializeGroup(this.skinsRibbonPageGroup, "skinsRibbonPageGroup", "Skins", this.rgbiSkins);
            InitializePage(this.homeRibbonPage1, "homeRibbonPage1", "Home", this.commonRibbonPageGroup1, this.clipboardRibbonPageGroup1, this.fontRibbonPageGroup1);
            InitializePage(this.insertRibbonPage1, "insertRibbonPage1", "Insert", this.illustrationsRibbonPageGroup1, this.linksRibbonPageGroup1);
            InitializePage(this.mailingsRibbonPage1, "mailingsRibbonPage1", "Mail Merge", this.mailMergeRibbonPageGroup1);
            InitializePage(this.reviewRibbonPage1, "reviewRibbonPage1", "Review", this.documentProtectionRibbonPageGroup1, this.documentCommentRibbonPageGroup1, this.documentTrackingRibbonPageGroup1);
            InitializePage(this.viewRibbonPage1, "viewRibbonPage1", "View", this.zoomRibbonPageGroup1);
            InitializePage(this.helpRibbonPage, "helpRibbonPage", "Help", this.infoRibbonPageGroup1);
            InitializePage(this.ribbonPageSkins, "ribbonPageSkins", "Skins", this.skinsRibbonPageGroup);
            // 
            // ribbonControl
            // 
            this.ribbonControl.Name = "ribbonControl";
            this.ribbonControl.Pages.Add(this.homeRibbonPage1);
            this.ribbonControl.Pages.Add(this.insertRibbonPage1);
            this.ribbonControl.Pages.Add(this.mailingsRibbonPage1);
            this.ribbonControl.Pages.Add(this.reviewRibbonPage1);
            this.ribbonControl.Pages.Add(this.viewRibbonPage1);
            this.ribbonControl.Pages.Add(this.helpRibbonPage);
            this.ribbonControl.Pages.Add(this.ribbonPageSkins);
            // 
            // status bar items
            // 
            this.pageNumberingBarItem.Name = "pageNumberingBarItem";
            this.docStatisticsBarButton.Name = "docStatisticsBarButton";
            this.zoomTrackBarValue.Name = "zoomTrackBarValue";
            this.zoomTrackBarValue.EditValue = 100;
            this.zoomTrackBarValue.Caption = "100%";
            // 
            // ribbonStatusBar
            // 
            this.ribbonStatusBar.Name = "ribbonStatusBar";
            this.ribbonStatusBar.ItemLinks.Add(this.pageNumberingBarItem);
            this.ribbonStatusBar.ItemLinks.Add(this.docStatisticsBarButton);
            this.ribbonStatusBar.ItemLinks.Add(this.zoomTrackBarValue);
            // 
            // DocumentEditorForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1000, 700);
            this.Controls.Add(this.richEditControl);
            this.Controls.Add(this.ribbonStatusBar);
            this.Controls.Add(this.ribbonControl);
            this.Name = "DocumentEditorForm";
            this.Text = "Document Editor";
            this.ResumeLayout(false);
        }

        private void InitializeCommandItem(RichEditCommandBarButtonItem item, string name, string caption, RichEditCommandId commandId)
        {
            item.Name = name;
            item.Caption = caption;
            item.CommandId = commandId;
            item.RichEditControl = this.richEditControl;
        }

        private static void InitializeGroup(DevExpress.XtraBars.Ribbon.RibbonPageGroup group, string name, string text, params DevExpress.XtraBars.BarItem[] items)
        {
            group.Name = name;
            group.Text = text;
            foreach (var item in items)
                group.ItemLinks.Add(item);
        }

        private static void InitializePage(DevExpress.XtraBars.Ribbon.RibbonPage page, string name, string text, params DevExpress.XtraBars.Ribbon.RibbonPageGroup[] groups)
        {
            page.Name = name;
            page.Text = text;
            foreach (var group in groups)
                page.Groups.Add(group);
        }

        #endregion

        private DevExpress.XtraBars.Ribbon.RibbonControl ribbonControl;
        private DevExpress.XtraRichEdit.RichEditControl richEditControl;
        private DevExpress.XtraSpellChecker.SpellChecker spellChecker;
        private DevExpress.XtraBars.Ribbon.RibbonStatusBar ribbonStatusBar;
        private DevExpress.XtraBars.Ribbon.RibbonPage homeRibbonPage1;
        private DevExpress.XtraBars.Ribbon.RibbonPageGroup commonRibbonPageGroup1;
        private DevExpress.XtraBars.Ribbon.RibbonPageGroup clipboardRibbonPageGroup1;
        private DevExpress.XtraBars.Ribbon.RibbonPageGroup fontRibbonPageGroup1;
        private DevExpress.XtraBars.Ribbon.RibbonPage insertRibbonPage1;
        private DevExpress.XtraBars.Ribbon.RibbonPageGroup illustrationsRibbonPageGroup1;
        private DevExpress.XtraBars.Ribbon.RibbonPageGroup linksRibbonPageGroup1;
        private DevExpress.XtraBars.Ribbon.RibbonPage mailingsRibbonPage1;
        private DevExpress.XtraBars.Ribbon.RibbonPageGroup mailMergeRibbonPageGroup1;
        private DevExpress.XtraBars.Ribbon.RibbonPage reviewRibbonPage1;
        private DevExpress.XtraBars.Ribbon.RibbonPageGroup documentProtectionRibbonPageGroup1;
        private DevExpress.XtraBars.Ribbon.RibbonPageGroup documentCommentRibbonPageGroup1;
        private DevExpress.XtraBars.Ribbon.RibbonPageGroup documentTrackingRibbonPageGroup1;
        private DevExpress.XtraBars.Ribbon.RibbonPage viewRibbonPage1;
        private DevExpress.XtraBars.Ribbon.RibbonPageGroup zoomRibbonPageGroup1;
        private DevExpress.XtraBars.Ribbon.RibbonPage helpRibbonPage;
        private DevExpress.XtraBars.Ribbon.RibbonPageGroup infoRibbonPageGroup1;
        private DevExpress.XtraBars.Ribbon.RibbonPage ribbonPageSkins;
        private DevExpress.XtraBars.Ribbon.RibbonPageGroup skinsRibbonPageGroup;
        private RichEditCommandBarButtonItem fileSaveItem1;
        private RichEditCommandBarButtonItem undoItem1;
        private RichEditCommandBarButtonItem redoItem1;
        private RichEditCommandBarButtonItem cutItem1;
        private RichEditCommandBarButtonItem copyItem1;
        private RichEditCommandBarButtonItem pasteItem1;
        private RichEditCommandBarButtonItem toggleFontBoldItem1;
        private RichEditCommandBarButtonItem toggleFontItalicItem1;
        private RichEditCommandBarButtonItem toggleFontUnderlineItem1;
        private RichEditCommandBarButtonItem zoomInItem1;
        private RichEditCommandBarButtonItem zoomOutItem1;
        private DevExpress.XtraBars.Ribbon.RibbonGalleryBarItem rgbiSkins;
        private DevExpress.XtraBars.BarStaticItem pageNumberingBarItem;
        private DevExpress.XtraBars.BarButtonItem docStatisticsBarButton;
        private DevExpress.XtraBars.BarEditItem zoomTrackBarValue;
    }
}
