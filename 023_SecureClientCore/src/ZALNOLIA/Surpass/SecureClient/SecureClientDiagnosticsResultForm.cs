/*
 * Shows the results of a compatibility check in a full-screen, borderless window and lets the user
 * either continue or quit the application. The constructor builds the controls and fills their
 * texts from localized resources. On Load, the grid is bound to the compatibility object's result
 * data and sized from its columns and rows. The panels, labels, grid and proceed button are then
 * stacked below one another with 36-pixel gaps, starting from that grid size. Layout and load
 * errors are logged and written to the console instead of propagating. The top-right button ends
 * the whole application after setting a program-wide flag, while the proceed button closes only
 * this form.
 */
using SecureClientCore.Logging;
using SecureClientCore.Sync.InfoObjects;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Common = SecureClient.Common;


namespace ZALNOLIA.Surpass.SecureClient
{
    /// <summary>
    /// SecureClientDiagnosticResultForm in extended from SecureClientDesiableRecordingForm
    /// To display the result diagnostic information object from SecureClientDiagnosticsResultForum class
    /// </summary>
    public class SecureClientDiagnosticsResultForm : SecureClientDisableRecordingForm
    {
        /// <summary>
        /// Creation of privation object to store the information from class SecureClientDiagnosticsResultForm
        /// </summary>
        private readonly SecureClientCore.CCompatibilityInformation _compatibilityTest;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components;
        /// <summary>
        /// The positions and sizes these controls get in InitializeComponent are mostly replaced at
        /// load by SetControlLocation, which stacks them from the grid's computed height.
        /// </summary>
        private Panel MainPanel;
        private Button btnProceedToLogin;
        private DataGridView dgResult;
        private Label lblAvailable;
        private Label lblRequired;
        private Panel TopMessagePanel;
        private Label lblFailureMessage;
        private Label lblSeeBelow;
        private Panel TopPanel;
        private Label lblDiagnosticTitle;
        private Button btnClose;
        private Panel bottomPanel;
        private Label lblNote;
        private Label lblNoteTitle;
        private PictureBox pictureBox1;

        /// <summary>
        /// Constructure to create an object in SecureClientDiagnosticResultForm class
        /// </summary>
        /// <param name="byodEnabled"> A boollean parameter byodEnable passed to constructor to initiate the SecureClientDiagnosticResultForm class</param>
        public SecureClientDiagnosticsResultForm(bool byodEnabled)
        {
            // Created before the controls so it is ready when the Load handler binds its result
            // data to the grid.
            _compatibilityTest = new SecureClientCore.CCompatibilityInformation();

            // Must run before SetLabelTexts, because the labels it writes to are null until
            // InitializeComponent creates them.
            InitializeComponent();

            SetLabelTexts();
        }

        /// <summary>
        /// Sizes the grid to fit its content exactly, so call it only after the data source is
        /// bound. Width is the sum of fixed per-column amounts and height is 25 per row. Column
        /// headers are hidden in InitializeComponent, so the height counts rows only.
        /// </summary>
        public void SetGridViewStyle(DataGridView myGridView)
        {
            try
            {
                myGridView.EnableHeadersVisualStyles = false;

                if (myGridView.Columns != null)
                {
                    // Example: columns at index 0, "ld" and one other give w = 95 + 200 + 120 =
                    // 415.
                    int w = 0;
                    int h = 0;

                    foreach (DataGridViewColumn column in myGridView.Columns)
                    {
                        if (column.Index == 0)
                        {
                            column.MinimumWidth = 95;
                            w = w + 95;
                            column.DefaultCellStyle.WrapMode = DataGridViewTriState.True;
                        }
                        else if (column.Name == "ld")
                        {
                            // Only the minimum is 36 here. The width total adds 200 because the
                            // column's width is forced to 200 further down.
                            column.MinimumWidth = 36;
                            w = w + 200;
                        }
                        else
                        {
                            column.MinimumWidth = 120;
                            w = w + 120;
                        }
                    }

                    foreach (DataGridViewRow row in myGridView.Rows)
                    {
                        row.MinimumHeight = 25;
                        // Example: four bound rows give h = 100.
                        h = h + 25;
                    }
                    // The bold 12-point font is applied to the form's own dgResult columns,
                    // whichever grid was passed in.
                    Font font2 = new Font(dgResult.DefaultCellStyle.Font.FontFamily, 12, FontStyle.Bold);

                    for (int rows = 0; rows < dgResult.ColumnCount; rows++)
                    {
                        dgResult.Columns[rows].DefaultCellStyle.Font = font2;
                    }

                    // This lookup expects the bound data to have a column named "ld". If it has
                    // none, this line throws, the catch logs it, and the grid keeps its designer
                    // size because width and height are set only below.
                    myGridView.Columns["ld"].Width = 200;

                    myGridView.BorderStyle = BorderStyle.None;
                    myGridView.ScrollBars = ScrollBars.Vertical;
                    myGridView.Width = w;
                    myGridView.Height = h;
                }
            }
            catch (Exception e)
            {
                Logger.GetInstance().LogException(e);
                System.Console.WriteLine(e.Message);
            }
        }

        /// <summary>
        /// Load event handler for the Load event of the control. 
        /// It is called when a form is loaded or instantiated.
        /// </summary>
        /// <param name="sender">Identity of the control, this case the form</param>
        /// <param name="e">Event information that is passed from the object that raised the event to the Method that handles one.</param>
        private void SecureClientDiagnosticsResultForm_Load(object sender, System.EventArgs e)
        {
            try
            {

                // The wait cursor covers data retrieval and layout. If either throws, the catch
                // runs without reaching the reset to the default cursor.
                this.Cursor = Cursors.WaitCursor;

                // Binding must come first, because SetLayout measures the columns and rows this
                // creates.
                dgResult.DataSource = _compatibilityTest.getResultData();

                SetLayout();

                InitializeTooltip();

                this.Cursor = Cursors.Default;
            }
            catch (Exception ex)
            {
                Logger.GetInstance().LogException(ex);
                System.Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Applies the grid style and positions the controls of the form
        /// </summary>
        private void SetLayout()
        {
            // The grid must be sized before the controls are placed, because every vertical
            // position below it comes from dgResult.Height.
            SetGridViewStyle(dgResult);
            SetControlLocation();
        }

        /// <summary>
        /// Positions the panels, labels, grid and buttons of the form
        /// </summary>
        private void SetControlLocation()
        {
            try
            {
                MainPanel.Width = 1040;
                // This is a provisional height, used only to center the panel in the maximized
                // form on the next two lines. The real height is set at the end of the method.
                MainPanel.Height = dgResult.Height + 300;
                MainPanel.Top = (Height - MainPanel.Height) / 2;
                MainPanel.Left = (Width - MainPanel.Width) / 2;
                TopPanel.Top = 0;
                TopPanel.Left = 0;
                TopPanel.Width = MainPanel.Width;
                TopPanel.Height = 95;
                // With the 95-pixel top panel and 36-pixel gaps, the message panel starts at 131
                // and the legend labels start at 131 + 95 + 36 = 262.
                TopMessagePanel.Top = TopPanel.Top + TopPanel.Height + 36;
                TopMessagePanel.Left = 36;
                TopMessagePanel.Width = 960;
                TopMessagePanel.Height = 95;
                btnClose.Left = TopPanel.Width - btnClose.Width - 36;
                // These colors replace the ones set in InitializeComponent. The two labels sit
                // side by side as a legend above the grid.
                lblRequired.BackColor = Color.Green;
                lblRequired.Top = TopMessagePanel.Top + TopMessagePanel.Height + 36;
                lblRequired.Left = 6;
                lblAvailable.BackColor = Color.Firebrick;
                lblAvailable.Top = lblRequired.Top;
                lblAvailable.Left = lblRequired.Left + lblRequired.Width + 1;
                // At the labels' 40-pixel minimum height, the grid starts at 302.
                dgResult.Top = lblAvailable.Top + lblAvailable.Height;
                dgResult.Left = 36;
                bottomPanel.Top = dgResult.Top + dgResult.Height + 36;
                bottomPanel.Left = 36;
                bottomPanel.Width = TopMessagePanel.Width - 10;
                bottomPanel.Height = 25;
                // InitializeComponent creates the button hidden, so it appears only after layout
                // has succeeded up to this line.
                btnProceedToLogin.Visible = true;
                btnProceedToLogin.Top = bottomPanel.Top + bottomPanel.Height + 36;
                btnProceedToLogin.Left = MainPanel.Width - btnProceedToLogin.Width - 36;
                // Example: with a 100-pixel grid, the bottom panel starts at 438, the button at
                // 499, and the final height is 499 + 50 + 36 = 585. That is taller than the
                // provisional 400 used for centering.
                MainPanel.Height = btnProceedToLogin.Top + btnProceedToLogin.Height + 36;
            }
            catch (Exception e)
            {
                Logger.GetInstance().LogException(e);
                System.Console.WriteLine(e.Message);
            }
        }

        /// <summary>
        /// Sets the localized texts of the labels and buttons
        /// </summary>
        private void SetLabelTexts()
        {
            lblFailureMessage.Text = Common.Localization.Localization.FailedToMeetMinimumSpecification;
            lblSeeBelow.Text = Common.Localization.Localization.SeeBelowForDetails;
            lblNoteTitle.Text = Common.Localization.Localization.PleaseNote;
            lblNote.Text = Common.Localization.Localization.AdvisedToResolveIssues;
            lblDiagnosticTitle.Text = Common.Localization.Localization.SpecificationDiagnosisTitle;
            lblRequired.Text = Common.Localization.Localization.MinimumSpecification;
            lblAvailable.Text = Common.Localization.Localization.YouSpecification;
            btnProceedToLogin.Text = Common.Localization.Localization.ProceedToLogin;
        }

        /// <summary>
        /// Click event handler for btnProceedToLogin
        /// </summary>
        /// <param name="sender">If it is invoked by user, the caller is the button itself.</param>
        /// <param name="e">Object type which is usually a property of the event that provide routed event</param>
        private void btnProceedToLogin_Click(object sender, EventArgs e)
        {
            // Closes only this form and leaves Program.ExitApplicationOnDiagnostic untouched,
            // which is what distinguishes it from the close button. The button's DialogResult is
            // Cancel, so a caller using ShowDialog gets Cancel.
            Close();
        }

        /// <summary>
        /// Initialize all tool tips for this form controls/components
        /// </summary>
        private void InitializeTooltip()
        {
            // A new tooltip is made on each load. It appears after 1 second, stays for 5 seconds,
            // waits 0.5 seconds between controls, and shows even when the form is not active.
            ToolTip toolTip = new ToolTip
            {
                AutoPopDelay = 5000,
                InitialDelay = 1000,
                ReshowDelay = 500,
                ShowAlways = true
            };

            toolTip.SetToolTip(btnClose, Common.Localization.Localization.Close);
            toolTip.SetToolTip(btnProceedToLogin, Common.Localization.Localization.ProceedToLogin);
        }

        /// <summary>
        /// CloseBtn handling the close button event
        /// </summary>
        /// <param name="sender">If it is invoked by user, the caller is the button itself.</param>
        /// <param name="e">Object type which is usually a property of the event that provide routed event</param>
        private void btnClose_Click(object sender, EventArgs e)
        {
            try
            {
                // The flag is set before Exit so it already reads true while the application shuts
                // down. Any exception is swallowed so that the exit still proceeds.
                Program.ExitApplicationOnDiagnostic = true;

                // PAL-3717- When test taker clicks the X, exit the Application and not allow any functionality in application
                System.Windows.Forms.Application.Exit();
            }
            catch
            {
                // do nothing if there is an exception we want to close the application
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Only designer components are released here, and only when called from Dispose rather
            // than a finalizer.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            DataGridViewCellStyle dataGridViewCellStyle1 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle2 = new DataGridViewCellStyle();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(SecureClientDiagnosticsResultForm));
            this.MainPanel = new Panel();
            this.bottomPanel = new Panel();
            this.lblNote = new Label();
            this.lblNoteTitle = new Label();
            this.TopPanel = new Panel();
            this.lblDiagnosticTitle = new Label();
            this.TopMessagePanel = new Panel();
            this.lblSeeBelow = new Label();
            this.lblFailureMessage = new Label();
            this.lblAvailable = new Label();
            this.lblRequired = new Label();
            this.dgResult = new DataGridView();
            this.pictureBox1 = new PictureBox();
            this.btnClose = new Button();
            this.btnProceedToLogin = new Button();
            this.MainPanel.SuspendLayout();
            this.bottomPanel.SuspendLayout();
            this.TopPanel.SuspendLayout();
            this.TopMessagePanel.SuspendLayout();
            ((ISupportInitialize)(this.dgResult)).BeginInit();
            ((ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // MainPanel
            // 
            this.MainPanel.BackColor = Color.White;
            this.MainPanel.BorderStyle = BorderStyle.FixedSingle;
            this.MainPanel.Controls.Add(this.bottomPanel);
            this.MainPanel.Controls.Add(this.TopPanel);
            this.MainPanel.Controls.Add(this.TopMessagePanel);
            this.MainPanel.Controls.Add(this.lblAvailable);
            this.MainPanel.Controls.Add(this.lblRequired);
            this.MainPanel.Controls.Add(this.dgResult);
            this.MainPanel.Controls.Add(this.btnProceedToLogin);
            this.MainPanel.Location = new Point(12, 12);
            this.MainPanel.Name = "MainPanel";
            this.MainPanel.Padding = new Padding(36);
            this.MainPanel.Size = new Size(1080, 760);
            this.MainPanel.TabIndex = 12;
            // 
            // bottomPanel
            // 
            this.bottomPanel.BackColor = Color.FromArgb(133, 32, 102);
            this.bottomPanel.BorderStyle = BorderStyle.FixedSingle;
            this.bottomPanel.Controls.Add(this.lblNote);
            this.bottomPanel.Controls.Add(this.lblNoteTitle);
            this.bottomPanel.Controls.Add(this.pictureBox1);
            this.bottomPanel.Location = new Point(39, 600);
            this.bottomPanel.Name = "bottomPanel";
            this.bottomPanel.Padding = new Padding(0, 10, 10, 10);
            this.bottomPanel.Size = new Size(600, 80);
            this.bottomPanel.TabIndex = 16;
            // 
            // lblNote
            // 
            this.lblNote.AutoSize = true;
            this.lblNote.Font = new Font("Arial", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.lblNote.ForeColor = Color.White;
            this.lblNote.Location = new Point(150, 10);
            this.lblNote.MinimumSize = new Size(0, 16);
            this.lblNote.Name = "lblNote";
            this.lblNote.Size = new Size(900, 16);
            this.lblNote.TabIndex = 2;
            this.lblNote.Text = "Note";
            this.lblNote.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // lblNoteTitle
            // 
            this.lblNoteTitle.AutoSize = true;
            this.lblNoteTitle.Font = new Font("Arial", 12F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.lblNoteTitle.ForeColor = Color.White;
            this.lblNoteTitle.Location = new Point(50, 10);
            this.lblNoteTitle.MinimumSize = new Size(0, 16);
            this.lblNoteTitle.Name = "lblNoteTitle";
            this.lblNoteTitle.Size = new Size(100, 16);
            this.lblNoteTitle.TabIndex = 1;
            this.lblNoteTitle.Text = "Please Note:";
            this.lblNoteTitle.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // TopPanel
            // 
            this.TopPanel.BackColor = Color.FromArgb(133, 32, 102);
            this.TopPanel.BackgroundImageLayout = ImageLayout.None;
            this.TopPanel.BorderStyle = BorderStyle.FixedSingle;
            this.TopPanel.Controls.Add(this.btnClose);
            this.TopPanel.Controls.Add(this.lblDiagnosticTitle);
            this.TopPanel.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.TopPanel.Location = new Point(0, 0);
            this.TopPanel.Name = "TopPanel";
            this.TopPanel.Padding = new Padding(0, 10, 10, 10);
            this.TopPanel.Size = new Size(1080, 95);
            this.TopPanel.TabIndex = 31;
            // 
            // lblDiagnosticTitle
            // 
            this.lblDiagnosticTitle.AutoSize = true;
            this.lblDiagnosticTitle.BackColor = Color.Transparent;
            this.lblDiagnosticTitle.Font = new Font("Arial", 18F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.lblDiagnosticTitle.ForeColor = Color.White;
            this.lblDiagnosticTitle.Location = new Point(3, 30);
            this.lblDiagnosticTitle.Name = "lblDiagnosticTitle";
            this.lblDiagnosticTitle.Size = new Size(400, 31);
            this.lblDiagnosticTitle.TabIndex = 39;
            this.lblDiagnosticTitle.Text = "Diagnostic Result";
            this.lblDiagnosticTitle.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // TopMessagePanel
            // 
            this.TopMessagePanel.BackColor = Color.Transparent;
            this.TopMessagePanel.BackgroundImageLayout = ImageLayout.None;
            this.TopMessagePanel.Controls.Add(this.lblSeeBelow);
            this.TopMessagePanel.Controls.Add(this.lblFailureMessage);
            this.TopMessagePanel.Location = new Point(40, 131);
            this.TopMessagePanel.Name = "TopMessagePanel";
            this.TopMessagePanel.Padding = new Padding(0, 10, 10, 10);
            this.TopMessagePanel.Size = new Size(1000, 90);
            this.TopMessagePanel.TabIndex = 1;
            // 
            // lblSeeBelow
            // 
            this.lblSeeBelow.AutoSize = true;
            this.lblSeeBelow.Font = new Font("Arial", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.lblSeeBelow.ForeColor = Color.FromArgb(133, 32, 102);
            this.lblSeeBelow.Location = new Point(3, 50);
            this.lblSeeBelow.Name = "lblSeeBelow";
            this.lblSeeBelow.Size = new Size(200, 18);
            this.lblSeeBelow.TabIndex = 30;
            this.lblSeeBelow.Text = "See below for details";
            this.lblSeeBelow.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // lblFailureMessage
            // 
            this.lblFailureMessage.AutoSize = true;
            this.lblFailureMessage.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.lblFailureMessage.ForeColor = Color.FromArgb(133, 32, 102);
            this.lblFailureMessage.Location = new Point(3, 10);
            this.lblFailureMessage.Name = "lblFailureMessage";
            this.lblFailureMessage.Size = new Size(500, 20);
            this.lblFailureMessage.TabIndex = 39;
            this.lblFailureMessage.Text = "See below for details";
            this.lblFailureMessage.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // lblAvailable
            // 
            this.lblAvailable.AutoSize = true;
            this.lblAvailable.BackColor = Color.FromArgb(192, 64, 64);
            this.lblAvailable.BorderStyle = BorderStyle.FixedSingle;
            this.lblAvailable.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.lblAvailable.ForeColor = Color.White;
            this.lblAvailable.Location = new Point(160, 262);
            this.lblAvailable.MinimumSize = new Size(300, 40);
            this.lblAvailable.Name = "lblAvailable";
            this.lblAvailable.Size = new Size(300, 40);
            this.lblAvailable.TabIndex = 5;
            this.lblAvailable.Text = "Your Specification";
            this.lblAvailable.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // lblRequired
            // 
            this.lblRequired.AutoSize = true;
            this.lblRequired.BackColor = Color.FromArgb(64, 160, 64);
            this.lblRequired.BorderStyle = BorderStyle.FixedSingle;
            this.lblRequired.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.lblRequired.ForeColor = Color.White;
            this.lblRequired.Location = new Point(39, 260);
            this.lblRequired.MinimumSize = new Size(120, 40);
            this.lblRequired.Name = "lblRequired";
            this.lblRequired.Size = new Size(120, 40);
            this.lblRequired.TabIndex = 18;
            this.lblRequired.Text = "Minimum Specification";
            this.lblRequired.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // dgResult
            // 
            this.dgResult.AllowUserToAddRows = false;
            this.dgResult.AllowUserToDeleteRows = false;
            this.dgResult.AllowUserToResizeColumns = false;
            this.dgResult.AllowUserToResizeRows = false;
            this.dgResult.BackgroundColor = Color.White;
            this.dgResult.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgResult.ColumnHeadersVisible = false;
            dataGridViewCellStyle1.Alignment = DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle1.BackColor = Color.FromArgb(70, 128, 129);
            dataGridViewCellStyle1.Font = new Font("Arial", 12F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle1.ForeColor = Color.FromArgb(133, 32, 102);
            dataGridViewCellStyle1.SelectionBackColor = Color.FromArgb(70, 128, 129);
            dataGridViewCellStyle1.SelectionForeColor = Color.FromArgb(133, 32, 102);
            dataGridViewCellStyle1.WrapMode = DataGridViewTriState.False;
            this.dgResult.DefaultCellStyle = dataGridViewCellStyle1;
            this.dgResult.Enabled = false;
            this.dgResult.GridColor = Color.White;
            this.dgResult.Location = new Point(160, 302);
            this.dgResult.Name = "dgResult";
            this.dgResult.ReadOnly = true;
            dataGridViewCellStyle2.Alignment = DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle2.BackColor = SystemColors.Control;
            dataGridViewCellStyle2.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle2.ForeColor = SystemColors.WindowText;
            dataGridViewCellStyle2.SelectionBackColor = Color.White;
            dataGridViewCellStyle2.SelectionForeColor = Color.Black;
            dataGridViewCellStyle2.WrapMode = DataGridViewTriState.True;
            this.dgResult.RowHeadersDefaultCellStyle = dataGridViewCellStyle2;
            this.dgResult.RowHeadersVisible = false;
            this.dgResult.RowTemplate.DefaultCellStyle.Font = new Font("Arial", 14F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.dgResult.RowTemplate.DefaultCellStyle.Padding = new Padding(10, 0, 0, 0);
            this.dgResult.ScrollBars = ScrollBars.Vertical;
            this.dgResult.Size = new Size(240, 240);
            this.dgResult.TabIndex = 8;
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = ((Image)(resources.GetObject("pictureBox1.Image")));
            this.pictureBox1.Location = new Point(32, 10);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new Size(16, 16);
            this.pictureBox1.TabIndex = 3;
            this.pictureBox1.TabStop = false;
            // 
            // btnClose
            // 
            this.btnClose.BackColor = Color.Transparent;
            this.btnClose.BackgroundImageLayout = ImageLayout.None;
            this.btnClose.DialogResult = DialogResult.Cancel;
            this.btnClose.FlatAppearance.BorderColor = Color.White;
            this.btnClose.FlatAppearance.BorderSize = 0;
            this.btnClose.FlatAppearance.MouseDownBackColor = Color.Transparent;
            this.btnClose.FlatAppearance.MouseOverBackColor = Color.Transparent;
            this.btnClose.FlatStyle = FlatStyle.Flat;
            this.btnClose.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.btnClose.ForeColor = Color.Transparent;
            this.btnClose.Image = ((Image)(resources.GetObject("btnClose.Image")));
            this.btnClose.Location = new Point(1030, 10);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new Size(25, 25);
            this.btnClose.TabIndex = 32;
            this.btnClose.UseVisualStyleBackColor = false;
            this.btnClose.Click += new EventHandler(this.btnClose_Click);
            // 
            // btnProceedToLogin
            // 
            this.btnProceedToLogin.AccessibleDescription = "Proceed to Login button";
            this.btnProceedToLogin.AccessibleName = "Proceed to Login button";
            this.btnProceedToLogin.BackColor = Color.Transparent;
            this.btnProceedToLogin.BackgroundImage = Properties.Resources.proceed_btn;
            this.btnProceedToLogin.BackgroundImageLayout = ImageLayout.None;
            this.btnProceedToLogin.DialogResult = DialogResult.Cancel;
            this.btnProceedToLogin.FlatAppearance.BorderColor = Color.White;
            this.btnProceedToLogin.FlatAppearance.BorderSize = 0;
            this.btnProceedToLogin.FlatAppearance.MouseDownBackColor = Color.Transparent;
            this.btnProceedToLogin.FlatAppearance.MouseOverBackColor = Color.Transparent;
            this.btnProceedToLogin.FlatStyle = FlatStyle.Flat;
            this.btnProceedToLogin.Font = new Font("Microsoft Sans Serif", 18F, FontStyle.Bold, GraphicsUnit.Pixel);
            this.btnProceedToLogin.ForeColor = SystemColors.Window;
            this.btnProceedToLogin.Location = new Point(300, 700);
            this.btnProceedToLogin.Name = "btnProceedToLogin";
            this.btnProceedToLogin.Padding = new Padding(0, 0, 20, 0);
            this.btnProceedToLogin.Size = new Size(220, 50);
            this.btnProceedToLogin.TabIndex = 33;
            this.btnProceedToLogin.Text = "Proceed to Login";
            this.btnProceedToLogin.UseVisualStyleBackColor = false;
            this.btnProceedToLogin.Visible = false;
            this.btnProceedToLogin.Click += new EventHandler(this.btnProceedToLogin_Click);
            // 
            // SecureClientDiagnosticsResultForm
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.FromArgb(45, 45, 48);
            this.ClientSize = new Size(1104, 784);
            this.Controls.Add(this.MainPanel);
            this.FormBorderStyle = FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SecureClientDiagnosticsResultForm";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Diagnostic Result";
            this.WindowState = FormWindowState.Maximized;
            this.Load += new EventHandler(this.SecureClientDiagnosticsResultForm_Load);
            this.MainPanel.ResumeLayout(false);
            this.MainPanel.PerformLayout();
            this.bottomPanel.ResumeLayout(false);
            this.bottomPanel.PerformLayout();
            this.TopPanel.ResumeLayout(false);
            this.TopPanel.PerformLayout();
            this.TopMessagePanel.ResumeLayout(false);
            this.TopMessagePanel.PerformLayout();
            ((ISupportInitialize)(this.dgResult)).EndInit();
            ((ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
