namespace Surpass.Common.CustomEditors.SpreadsheetEditorForm
{
    using DevExpress.XtraSpreadsheet.Commands;
    using DevExpress.XtraSpreadsheet.UI;

    partial class SpreadsheetEditorForm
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
            this.spreadsheetControl = new DevExpress.XtraSpreadsheet.SpreadsheetControl();
            this.homeRibbonPage1 = new DevExpress.XtraBars.Ribbon.RibbonPage();
            this.commonRibbonPageGroup1 = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.editingRibbonPageGroup1 = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.insertRibbonPage1 = new DevExpress.XtraBars.Ribbon.RibbonPage();
            this.pageLayoutRibbonPage1 = new DevExpress.XtraBars.Ribbon.RibbonPage();
            this.formulasRibbonPage1 = new DevExpress.XtraBars.Ribbon.RibbonPage();
            this.formulaDefinedNamesRibbonPageGroup1 = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.formulaCalculationRibbonPageGroup1 = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.dataRibbonPage1 = new DevExpress.XtraBars.Ribbon.RibbonPage();
            this.reviewRibbonPage1 = new DevExpress.XtraBars.Ribbon.RibbonPage();
            this.viewRibbonPage1 = new DevExpress.XtraBars.Ribbon.RibbonPage();
            this.windowRibbonPageGroup1 = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.helpRibbonPage = new DevExpress.XtraBars.Ribbon.RibbonPage();
            this.infoRibbonPageGroup1 = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.ribbonPageSkins = new DevExpress.XtraBars.Ribbon.RibbonPage();
            this.fileSaveItem1 = new SpreadsheetCommandBarButtonItem();
            this.undoItem1 = new SpreadsheetCommandBarButtonItem();
            this.fillDownItem1 = new SpreadsheetCommandBarButtonItem();
            this.SuspendLayout();
            // 
            // spreadsheetControl
            // 
            this.spreadsheetControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.spreadsheetControl.Name = "spreadsheetControl";
            // 
            // command items
            // 
            InitializeCommandItem(this.fileSaveItem1, "fileSaveItem1", "Save", SpreadsheetCommandId.FileSave);
            InitializeCommandItem(this.undoItem1, "undoItem1", "Undo", SpreadsheetCommandId.Undo);
            InitializeCommandItem(this.fillDownItem1, "fillDownItem1", "Fill Down", SpreadsheetCommandId.EditingFillDown);
            // 
            // ribbon pages and groups
            // 
            InitializeGroup(this.commonRibbonPageGroup1, "commonRibbonPageGroup1", "Common", this.fileSaveItem1, this.undoItem1);
            InitializeGroup(this.editingRibbonPageGroup1, "editingRibbonPageGroup1", "Editing", this.fillDownItem1);
            InitializeGroup(this.formulaDefinedNamesRibbonPageGroup1, "formulaDefinedNamesRibbonPageGroup1", "Defined Names");
            InitializeGroup(this.formulaCalculationRibbonPageGroup1, "formulaCalculationRibbonPageGroup1", "Calculation");
            InitializeGroup(this.windowRibbonPageGroup1, "windowRibbonPageGroup1", "Window");
            InitializeGroup(this.infoRibbonPageGroup1, "infoRibbonPageGroup1", "Info");
            InitializePage(this.homeRibbonPage1, "homeRibbonPage1", "Home", this.commonRibbonPageGroup1, this.editingRibbonPageGroup1);
            InitializePage(this.insertRibbonPage1, "insertRibbonPage1", "Insert");
            InitializePage(this.pageLayoutRibbonPage1, "pageLayoutRibbonPage1", "Page Layout");
            InitializePage(this.formulasRibbonPage1, "formulasRibbonPage1", "Formulas", this.formulaDefinedNamesRibbonPageGroup1, this.formulaCalculationRibbonPageGroup1);
            InitializePage(this.dataRibbonPage1, "dataRibbonPage1", "Data");
            InitializePage(this.reviewRibbonPage1, "reviewRibbonPage1", "Review");
            InitializePage(this.viewRibbonPage1, "viewRibbonPage1", "View", this.windowRibbonPageGroup1);
            InitializePage(this.helpRibbonPage, "helpRibbonPage", "Help", this.infoRibbonPageGroup1);
            InitializePage(this.ribbonPageSkins, "ribbonPageSkins", "Skins");
            // 
            // ribbonControl
            // 
            this.ribbonControl.Name = "ribbonControl";
            this.ribbonControl.Pages.Add(this.homeRibbonPage1);
            this.ribbonControl.Pages.Add(this.insertRibbonPage1);
            this.ribbonControl.Pages.Add(this.pageLayoutRibbonPage1);
            this.ribbonControl.Pages.Add(this.formulasRibbonPage1);
            this.ribbonControl.Pages.Add(this.dataRibbonPage1);
            this.ribbonControl.Pages.Add(this.reviewRibbonPage1);
            this.ribbonControl.Pages.Add(this.viewRibbonPage1);
            this.ribbonControl.Pages.Add(this.helpRibbonPage);
            this.ribbonControl.Pages.Add(this.ribbonPageSkins);
            // 
            // SpreadsheetEditorForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1000, 700);
            this.Controls.Add(this.spreadsheetControl);
            this.Controls.Add(this.ribbonControl);
            this.Name = "SpreadsheetEditorForm";
            this.Text = "Spreadsheet Editor";
            this.ResumeLayout(false);
        }

        private void InitializeCommandItem(SpreadsheetCommandBarButtonItem item, string name, string caption, SpreadsheetCommandId commandId)
        {
            item.Name = name;
            item.Caption = caption;
            item.CommandId = commandId;
            item.SpreadsheetControl = this.spreadsheetControl;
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
        private DevExpress.XtraSpreadsheet.SpreadsheetControl spreadsheetControl;
        private DevExpress.XtraBars.Ribbon.RibbonPage homeRibbonPage1;
        private DevExpress.XtraBars.Ribbon.RibbonPageGroup commonRibbonPageGroup1;
        private DevExpress.XtraBars.Ribbon.RibbonPageGroup editingRibbonPageGroup1;
        private DevExpress.XtraBars.Ribbon.RibbonPage insertRibbonPage1;
        private DevExpress.XtraBars.Ribbon.RibbonPage pageLayoutRibbonPage1;
        private DevExpress.XtraBars.Ribbon.RibbonPage formulasRibbonPage1;
        private DevExpress.XtraBars.Ribbon.RibbonPageGroup formulaDefinedNamesRibbonPageGroup1;
        private DevExpress.XtraBars.Ribbon.RibbonPageGroup formulaCalculationRibbonPageGroup1;
        private DevExpress.XtraBars.Ribbon.RibbonPage dataRibbonPage1;
        private DevExpress.XtraBars.Ribbon.RibbonPage reviewRibbonPage1;
        private DevExpress.XtraBars.Ribbon.RibbonPage viewRibbonPage1;
        private DevExpress.XtraBars.Ribbon.RibbonPageGroup windowRibbonPageGroup1;
        private DevExpress.XtraBars.Ribbon.RibbonPage helpRibbonPage;
        private DevExpress.XtraBars.Ribbon.RibbonPageGroup infoRibbonPageGroup1;
        private DevExpress.XtraBars.Ribbon.RibbonPage ribbonPageSkins;
        private SpreadsheetCommandBarButtonItem fileSaveItem1;
        private SpreadsheetCommandBarButtonItem undoItem1;
        private SpreadsheetCommandBarButtonItem fillDownItem1;
    }
}
