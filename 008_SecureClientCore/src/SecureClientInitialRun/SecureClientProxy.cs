using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using IxviVex;
using SecureClient.Common.Localization;
using SecureClientInitialRun.Logging;
using SecureClientInitialRun.Properties;

namespace SecureClientInitialRun
{
	/// <summary>
	/// Asks for the proxy server (address, port, and user details when it needs them). On OK,
	/// ProxyXml holds the proxy settings (the password encrypted) as the updater and client read them,
	/// or null when no proxy address was entered.
	/// </summary>
	public class SecureClientProxy : Form
	{
		private const string ProxyEncryptionPassword = "ENCRYPTION_KEY_PLACEHOLDER";

		private readonly bool _setProxy;

		private Label labelTitle;
		private Label labelAddress;
		private TextBox textAddress;
		private Label labelPort;
		private TextBox textPort;
		private Label labelUserDetails;
		private Label labelUsername;
		private TextBox textUsername;
		private Label labelPassword;
		private TextBox textPassword;
		private Button buttonOk;
		private Button buttonCancel;

		public SecureClientProxy(bool setProxy)
		{
			_setProxy = setProxy;
			InitializeComponent();
			LocalizeComponent();
		}

		public string ProxyXml { get; private set; }

		private void buttonOk_Click(object sender, EventArgs e)
		{
			string address = textAddress.Text.Trim();
			if (address.Length == 0)
			{
				ProxyXml = null;
				DialogResult = DialogResult.OK;
				return;
			}

			int port;
			if (!int.TryParse(textPort.Text.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out port))
			{
				MessageBox.Show(this, Localization.ProxyPort, Localization.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}

			try
			{
				string user = textUsername.Text.Trim();
				string domain = string.Empty;
				int slash = user.IndexOf('/');
				if (slash > 0)
				{
					domain = user.Substring(0, slash);
					user = user.Substring(slash + 1);
				}

				using (CWebProxyProvider provider = user.Length == 0
					? new CWebProxyProvider(Settings.Default.LOCAL_URL, address, port, ProxyEncryptionPassword)
					: new CWebProxyProvider(Settings.Default.LOCAL_URL, address, port, user, textPassword.Text, domain, ProxyEncryptionPassword))
				{
					ProxyXml = provider.ProxyXml;
				}

				DialogResult = DialogResult.OK;
			}
			catch (Exception ex)
			{
				LoggingHelper.GetLoggerInstance().LogException(ex, nameof(SecureClientProxy), nameof(buttonOk_Click), 60);
				MessageBox.Show(this, ex.Message, Localization.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		private void LocalizeComponent()
		{
			labelTitle.Text = _setProxy ? Localization.EnterProxyDetails : Localization.ProxyServer_EnterCredentials;
			labelAddress.Text = Localization.ProxyAddress;
			labelPort.Text = Localization.ProxyPort;
			labelUserDetails.Text = Localization.ProxyServer_UserDetails;
			labelUsername.Text = Localization.Username;
			labelPassword.Text = Localization.Password;
			buttonCancel.Text = Localization.Close;
		}

		private void InitializeComponent()
		{
			labelTitle = new Label { Location = new Point(12, 12), Size = new Size(360, 36), Font = new Font("Microsoft Sans Serif", 9f, FontStyle.Bold) };
			labelAddress = new Label { Location = new Point(12, 60), Size = new Size(110, 20) };
			textAddress = new TextBox { Location = new Point(130, 58), Size = new Size(240, 20), Name = "textAddress" };
			labelPort = new Label { Location = new Point(12, 88), Size = new Size(110, 20) };
			textPort = new TextBox { Location = new Point(130, 86), Size = new Size(80, 20), Name = "textPort" };
			labelUserDetails = new Label { Location = new Point(12, 120), Size = new Size(360, 20) };
			labelUsername = new Label { Location = new Point(12, 148), Size = new Size(110, 20) };
			textUsername = new TextBox { Location = new Point(130, 146), Size = new Size(240, 20), Name = "textUsername" };
			labelPassword = new Label { Location = new Point(12, 176), Size = new Size(110, 20) };
			textPassword = new TextBox { Location = new Point(130, 174), Size = new Size(240, 20), Name = "textPassword", UseSystemPasswordChar = true };
			buttonOk = new Button { Location = new Point(214, 212), Size = new Size(75, 25), Text = "OK", Name = "buttonOk" };
			buttonCancel = new Button { Location = new Point(295, 212), Size = new Size(75, 25), DialogResult = DialogResult.Cancel, Name = "buttonCancel" };
			buttonOk.Click += buttonOk_Click;

			SuspendLayout();
			AcceptButton = buttonOk;
			CancelButton = buttonCancel;
			ClientSize = new Size(384, 250);
			Controls.AddRange(new Control[] { labelTitle, labelAddress, textAddress, labelPort, textPort, labelUserDetails, labelUsername, textUsername, labelPassword, textPassword, buttonOk, buttonCancel });
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "SecureClientProxy";
			StartPosition = FormStartPosition.CenterScreen;
			Text = "SecureClient";
			ResumeLayout(false);
			PerformLayout();
		}
	}
}
