using System;
using System.Drawing;
using System.Windows.Forms;

namespace ZALNOLIA.Surpass.SecureClient
{
    /// <summary>
    /// The exam's time warning: the delivery page's message in the style profile's colours (or the
    /// default colours), closed by the candidate to carry on. It may be asked to stay in front of all
    /// windows.
    /// </summary>
    public class SecureClientTimeAlertForm : SecureClientDisableRecordingForm
    {
        private Label _messageLabel;
        private Button _closeButton;

        public SecureClientTimeAlertForm(string timeWarningMessage, string closeToContinueMessage, bool isDefaultColourScheme,
            string textColour, string backgroundColour, bool showInFrontOfAllWindows)
        {
            InitializeComponent();

            _messageLabel.Text = timeWarningMessage;
            _closeButton.Text = string.IsNullOrEmpty(closeToContinueMessage) ? "OK" : closeToContinueMessage;
            TopMost = showInFrontOfAllWindows;

            if (!isDefaultColourScheme)
            {
                ForeColor = ParseColour(textColour, ForeColor);
                BackColor = ParseColour(backgroundColour, BackColor);
                _messageLabel.ForeColor = ForeColor;
            }
        }

        private static Color ParseColour(string colour, Color fallback)
        {
            if (string.IsNullOrWhiteSpace(colour))
            {
                return fallback;
            }

            string value = colour.Trim();
            if (value.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
            {
                value = "#" + value.Substring(2);
            }
            else if (!value.StartsWith("#"))
            {
                value = "#" + value;
            }

            try
            {
                return ColorTranslator.FromHtml(value);
            }
            catch (Exception)
            {
                return fallback;
            }
        }

        private void InitializeComponent()
        {
            _messageLabel = new Label();
            _closeButton = new Button();
            SuspendLayout();

            _messageLabel.Location = new Point(20, 20);
            _messageLabel.Size = new Size(400, 80);
            _messageLabel.Font = new Font(FontFamily.GenericSansSerif, 12f, FontStyle.Bold);
            _messageLabel.TextAlign = ContentAlignment.MiddleCenter;

            _closeButton.Location = new Point(150, 110);
            _closeButton.Size = new Size(140, 32);
            _closeButton.DialogResult = DialogResult.OK;
            _closeButton.Click += (sender, e) => Close();

            AcceptButton = _closeButton;
            ClientSize = new Size(440, 160);
            Controls.Add(_messageLabel);
            Controls.Add(_closeButton);
            ControlBox = false;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Time alert";
            ResumeLayout(false);
        }
    }
}
