using System.Diagnostics;
using System.Windows.Forms;

using SecureClientCore;

using SecureClient.Common.Localization;

namespace ZALNOLIA.Surpass.SecureClient
{
    /// <summary>
    /// Displays a message to inform users that the database is being converted from SQLCE to SQLite. The conversion is
    /// senstive and breaks very easily when multi threaded, so we use the separate executable to do it.
    /// </summary>
    public partial class SqlceToSqliteTransferForm : Form
    {
        private readonly string _sqlCeToSqliteTransferAppExePath;
        public SqlceToSqliteTransferForm(string sqlCeToSqliteTransferAppExePath)
        {
            InitializeComponent();

            _sqlCeToSqliteTransferAppExePath = sqlCeToSqliteTransferAppExePath;
            transferProgressLabel.Text = Localization.SdfDataTransferringMessage;
            bePatientLabel.Text = Localization.PleaseBePatient;
            // Stays Unknown until the transfer process has exited.
            DatabaseTransferResult = EErrorCodes.Unknown;
        }

        /// <summary>
        /// The result of the migration process
        /// </summary>
        public EErrorCodes DatabaseTransferResult { get; set; }

        private void SqLiteDbTransferForm_Load(object sender, System.EventArgs e)
        {
            // Subscribing to Shown here starts the transfer only after the form is visible.
            Shown += SqlceToSqliteTransferForm_Shown;
        }

        private void SqlceToSqliteTransferForm_Shown(object sender, System.EventArgs e)
        {
            // proc is disposed at end of block
            using (Process proc = new Process())
            {
                proc.StartInfo.FileName = _sqlCeToSqliteTransferAppExePath;
                // The application base directory is the only argument passed to the transfer
                // executable.
                proc.StartInfo.Arguments = System.AppDomain.CurrentDomain.BaseDirectory;
                proc.StartInfo.CreateNoWindow = true;
                proc.StartInfo.RedirectStandardOutput = false;
                proc.StartInfo.UseShellExecute = false;
                proc.Start();
                // Blocks the UI thread until the child process exits, so the form does not repaint
                // meanwhile.
                proc.WaitForExit();
                // The exit code is cast straight to EErrorCodes, and a code with no matching
                // member keeps its raw number.
                DatabaseTransferResult = (EErrorCodes)proc.ExitCode;
            }
            // Closes only after the result is set, so it can be read once the form has closed.
            Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
