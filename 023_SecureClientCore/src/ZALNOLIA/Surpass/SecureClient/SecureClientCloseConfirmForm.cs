using System.Drawing;
using System.Windows.Forms;

namespace ZALNOLIA.Surpass.SecureClient
{
    /// <summary>
    /// Asks the candidate to confirm closing the secure client: Yes closes, No goes back to the exam.
    /// </summary>
    public class SecureClientCloseConfirmForm : SecureClientDisableRecordingForm
    {
        private Label _messageLabel;
        private Button _yesButton;
        private Button _noButton;

        public SecureClientCloseConfirmForm(bool byodEnabled)
        {
            InitializeComponent();
            // With BYOD the candidate's own machine is in use: the dialog stays above the exam window.
            TopMost = true;
        }

        private void InitializeComponent()
        {
            _messageLabel = new Label();
            _yesButton = new Button();
            _noButton = new Button();
            SuspendLayout();

            _messageLabel.Location = new Point(20, 20);
            _messageLabel.Size = new Size(340, 60);
            _messageLabel.Text = "Are you sure you want to close the secure client?";
            _messageLabel.TextAlign = ContentAlignment.MiddleCenter;

            _yesButton.DialogResult = DialogResult.Yes;
            _yesButton.Location = new Point(90, 95);
            _yesButton.Size = new Size(90, 30);
            _yesButton.Text = "Yes";

            _noButton.DialogResult = DialogResult.No;
            _noButton.Location = new Point(200, 95);
            _noButton.Size = new Size(90, 30);
            _noButton.Text = "No";

            AcceptButton = _noButton;
            CancelButton = _noButton;
            ClientSize = new Size(380, 145);
            Controls.Add(_messageLabel);
            Controls.Add(_yesButton);
            Controls.Add(_noButton);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Secure Client";
            ResumeLayout(false);
        }
    }
}
