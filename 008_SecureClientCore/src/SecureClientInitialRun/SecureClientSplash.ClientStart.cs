using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using SecureClient.Common.Localization;
using SecureClientInitialRun.Logging;

namespace SecureClientInitialRun
{
	public partial class SecureClientSplash
	{
		/// <summary>
		/// The secure client, started from the launcher's folder.
		/// </summary>
		private const string ClientExeName = "SecureClient.exe";

		/// <summary>
		/// Key the proxy password in the proxy settings is encrypted with (the installer encrypts it with
		/// the same key); the updater gets it to read those settings.
		/// </summary>
		private const string ProxyEncryptionPassword = "ENCRYPTION_KEY_PLACEHOLDER";

		/// <summary>
		/// Desktop the client is started on in BYOD mode.
		/// </summary>
		private const string ByodDesktopName = "SecureClientDesktop";

		public SecureClientSplash(CommandLineArguments commandLineArguments)
		{
			InitializeComponent();
			_logger = LoggingHelper.GetLoggerInstance();
			_encryptionPassword = ProxyEncryptionPassword;
			_runUpdater = commandLineArguments.RunUpdater;
			_runWebClient = commandLineArguments.UseWebClient;
			_argList = commandLineArguments.ArgList ?? new List<string>();
			int.TryParse(ConfigurationManager.AppSettings["ByodEnabled"], out int byodEnabled);
			_byodEnabled = byodEnabled > 0;
			// Online until the connection check says otherwise.
			_isOnline = true;
			LocalizeComponent();
		}

		/// <summary>
		/// Registers the launch links, then starts the secure client with the arguments
		/// CommandLineGenerator builds (the launcher's own arguments follow them).
		/// </summary>
		private void StartClient()
		{
			AddedRegitryKeysForSurpassMoniker();

			var commandLine = new CommandLineGenerator.CommandLineGenerator
			{
				RunMode = _runWebClient ? RunMode.Web : RunMode.Html,
				IsConnectedToServer = _isOnline,
				IsByodEnabled = _byodEnabled,
				DesktopName = ByodDesktopName,
				ExtraArguments = new List<string>(_argList)
			};

			string clientPath = Path.Combine(GetSecureClientPath(), ClientExeName);
			string arguments = commandLine.ToString();
			_logger.LogEvent(string.Format(CultureInfo.InvariantCulture, "Starting the client: \"{0}\" {1}", clientPath, arguments), nameof(SecureClientSplash), nameof(StartClient), 140);

			var startInfo = new ProcessStartInfo(clientPath, arguments)
			{
				UseShellExecute = false,
				WorkingDirectory = GetSecureClientPath()
			};
			Process.Start(startInfo).Dispose();
		}
	}
}
