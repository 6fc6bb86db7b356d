/*
 * Shows a startup splash window that checks the server can be reached, can run an external
 * updater, and then starts the client or reports an error. ShowSplash drives the flow:
 * CheckForProxy tries the configured local URL, then a url= launch argument, then the addresses in
 * pacFile.pac, and finally asks the user for proxy settings, recording the outcome in _useProxy
 * and _proxyChecksError. RunUpdate then runs CheckForUpdates in a loop, launching the updater
 * executable with the proxy XML from GetProxySettings and afterwards running Updater.dll in a
 * separate AppDomain; a leftover Updater.tmp marker asks for another pass. _errorsOccurredChecker
 * is shared by these passes and, once set, stops further updating. The Load, Paint and
 * frame-changed handlers animate a progress GIF on the form.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Linq;
using Newtonsoft.Json;
using SecureClient.Common;
using SecureClient.Common.Localization;
using SecureClientInitialRun.Properties;
using SecureClientInitialRun.RegistryUpdate;
using SecureClientInitialRun.SurpassViewer;
using Surpass.Common.Windows.UnmanagedDlls;

namespace SecureClientInitialRun
{
	public partial class SecureClientSplash : Form
	{
		private readonly string _encryptionPassword;

		private readonly string _byodSettingDisableKey;

		/// <summary>
		/// Sticky error flag for the update loop: it is set only in CheckForUpdates' catch and
		/// never cleared here, so after it is set every later CheckForUpdates call returns false at
		/// once and RunUpdate reports failure.
		/// </summary>
		private bool _errorsOccurredChecker;

		private readonly bool _runUpdater;

		private readonly bool _runWebClient;

		/// <summary>
		/// Launch arguments; CheckForProxy looks for one containing "url=" as a second address to
		/// try.
		/// </summary>
		private readonly List<string> _argList;

		/// <summary>
		/// Static, so every splash instance shares one factory; CheckForProxy uses it to reach the
		/// WinINet connected-state call.
		/// </summary>
		private static IUnmanagedDllFactory _unmanagedDllFactory = new UnmanagedDllFactory();

		private readonly ILogger _logger;

		/// <summary>
		/// Animated GIF loaded in the Load handler; it stays null if loading fails, and the Paint
		/// handler then swallows the draw error.
		/// </summary>
		private Bitmap _animatedProgressBar = null;

		/// <summary>
		/// Message set by CheckForProxy on each path that returns false; ShowSplash shows it only
		/// in web-client mode.
		/// </summary>
		private string _proxyChecksError = null;

		/// <summary>
		/// Set true by CheckForProxy only when every direct address failed; GetProxySettings reads
		/// the saved proxy file only while it is true.
		/// </summary>
		private bool _useProxy = false;

		private bool _isOnline = false;

		/// <summary>
		/// Filled by CustomClient and passed to the updater as an extra quoted argument.
		/// </summary>
		private string _suffix;

		private bool _byodEnabled;

		private Surpass.Common.DesktopManagement.IDesktopManager _desktopManager = null;

		private System.ComponentModel.IContainer components = null;

		private PictureBox pictureBox2;

		private Label label2;

		private Label label3;

		public void ShowSplash()
		{
			_logger.LogDebugEvent("Showing splash screen.", nameof(SecureClientSplash), nameof(ShowSplash), 77);
			// Pumps pending window messages so the splash can paint before the blocking connection
			// checks start.
			Application.DoEvents();
			if (CheckForProxy())
			{
				if (_runUpdater)
				{
					_logger.LogDebugEvent("Running the updater.", nameof(SecureClientSplash), nameof(ShowSplash), 78);
					if (RunUpdate())
					{
						// When Defective.txt exists in the updater folder, only the message box is
						// shown and the client is not started.
						if (CheckForUpdateErrors())
						{
							_logger.LogDebugEvent("The client has been updated.", nameof(SecureClientSplash), nameof(ShowSplash), 80);
							MessageBox.Show(this, Localization.SecureClient_HasBeenUpdated, Localization.SecureClient_Update, MessageBoxButtons.OK);
						}
						else
						{
							if (new FileInfo(AppDomain.CurrentDomain.BaseDirectory + "byod.txt").Exists)
							{
								_logger.LogDebugEvent("BYOD file found.", nameof(SecureClientSplash), nameof(ShowSplash), 79);
								_byodEnabled = true;
							}
							StartClient();
						}
						return;
					}
					_logger.LogDebugEvent("The update could not be run.", nameof(SecureClientSplash), nameof(ShowSplash), 81);
					string message = string.Join(Environment.NewLine, Localization.CouldNotConnectToServer, Localization.ContactLocalAdmin);
					MessageBox.Show(this, message, Localization.Error, MessageBoxButtons.OK);
					return;
				}
				StartClient();
				return;
			}
			// Server unreachable: web-client mode stops here, showing the proxy error if there is
			// one, while other modes start the client offline.
			if (_runWebClient)
			{
				if (!string.IsNullOrEmpty(_proxyChecksError))
				{
					MessageBox.Show(this, _proxyChecksError, Localization.Error, MessageBoxButtons.OK);
				}
				return;
			}
			_isOnline = false;
			StartClient();
		}

		private bool RunUpdate()
		{
			// Each pass returns true only when the updater replaced itself, so the loop repeats
			// until a pass leaves no Updater.tmp marker or fails.
			while (CheckForUpdates())
			{
			}
			return !_errorsOccurredChecker;
		}

		private void LocalizeComponent()
		{
			label2.Text = Localization.CheckingForUpdates;
			label3.Text = Localization.PleaseBePatient;
		}

		/// <summary>
		/// Logs the web keys and the sub-keys built from the application location, then writes two
		/// registrations under the same sub-key path; the file registration uses its own key list
		/// but reuses the web sub-keys.
		/// </summary>
		private void AddedRegitryKeysForSurpassMoniker()
		{
			UpdateRegistry updateRegistry = new UpdateRegistry();
			string applicationLocation = UpdateRegistry.GetApplicationLocation();
			_logger.LogDebugEvent(string.Format(CultureInfo.InvariantCulture, "Application location: {0}", applicationLocation), nameof(SecureClientSplash), nameof(AddedRegitryKeysForSurpassMoniker), 82);
			List<KeyValuePair<string, string>> keysWeb = SurpassUrlArgumentHandler.GetKeysWeb();
			foreach (KeyValuePair<string, string> item in keysWeb)
			{
				_logger.LogDebugEvent(string.Format(CultureInfo.InvariantCulture, "Key: {0}, value: {1}", string.IsNullOrEmpty(item.Key) ? "(empty)" : item.Key, string.IsNullOrEmpty(item.Value) ? "(empty)" : item.Value), nameof(SecureClientSplash), nameof(AddedRegitryKeysForSurpassMoniker), 83);
			}
			List<Tuple<string, string, string>> subKeysWeb = SurpassUrlArgumentHandler.GetSubKeysWeb(applicationLocation);
			foreach (Tuple<string, string, string> item2 in subKeysWeb)
			{
				_logger.LogDebugEvent(string.Format(CultureInfo.InvariantCulture, "Sub key: {0}, {1}, {2}", item2.Item1, item2.Item2, item2.Item3), nameof(SecureClientSplash), nameof(AddedRegitryKeysForSurpassMoniker), 84);
			}
			updateRegistry.Update("SurpassWeb", RegistryUpdate.Constants.SurpassSubKeyPath, keysWeb, subKeysWeb);
			List<KeyValuePair<string, string>> keysFile = SurpassUrlArgumentHandler.GetKeysFile();
			updateRegistry.Update("SurpassFile", RegistryUpdate.Constants.SurpassSubKeyPath, keysFile, subKeysWeb);
		}

		private bool CheckForUpdates()
		{
			try
			{
				_logger.LogEvent("Checking for updates.", nameof(SecureClientSplash), nameof(CheckForUpdates), 94);
				if (_errorsOccurredChecker)
				{
					_logger.LogError("Errors occurred while checking for updates.", nameof(SecureClientSplash), nameof(CheckForUpdates), 99);
					return false;
				}
				Process process = new Process();
				process.EnableRaisingEvents = false;
				// Plain concatenation, so UPDATER_DIRECTORY_NAME must end with a path separator
				// for the executable path to land inside that folder.
				string text = string.Concat(AppDomain.CurrentDomain.BaseDirectory, Settings.Default.UPDATER_DIRECTORY_NAME, Settings.Default.UPDATER_FILE_NAME);
				process.StartInfo.FileName = text;
				_logger.LogEvent(string.Format(CultureInfo.InvariantCulture, "Starting updater: {0}", text), nameof(SecureClientSplash), nameof(CheckForUpdates), 95);
				string proxySettings = GetProxySettings();
				string updaterTlsVersion = ConfigurationManager.AppSettings["UpdaterTLSVersion"];
				// Each value is wrapped in double quotes, giving for example "<password>" "<proxy
				// xml>" "<tls>" and, for a custom client, a trailing "<suffix>"; the proxy part is
				// an empty "" when no proxy is used.
				string arguments = string.Concat(new string[] { "\"", _encryptionPassword, "\" \"", proxySettings, "\" \"", updaterTlsVersion, "\"" });
				// CustomClient also sets _suffix as a side effect, so it must run before _suffix
				// is appended.
				if (CustomClient())
				{
					_logger.LogDebugEvent(string.Format(CultureInfo.InvariantCulture, "Custom client suffix: {0}", _suffix), nameof(SecureClientSplash), nameof(CheckForUpdates), 96);
					process.StartInfo.Arguments = string.Concat(arguments, " \"", _suffix, "\"");
				}
				else
				{
					process.StartInfo.Arguments = arguments;
				}
				process.StartInfo.UseShellExecute = false;
				process.StartInfo.RedirectStandardOutput = false;
				process.StartInfo.CreateNoWindow = true;
				process.Start();
				// Blocks the UI thread until the updater process exits; its exit code is not read.
				process.WaitForExit();
				process.Dispose();
				if (_errorsOccurredChecker)
				{
					_logger.LogError("Errors occurred while checking for updates.", nameof(SecureClientSplash), nameof(CheckForUpdates), 98);
					return false;
				}
				_logger.LogEvent("The updater has finished.", nameof(SecureClientSplash), nameof(CheckForUpdates), 97);
				// Exceptions from the reflection run or the config refresh also land in the catch
				// below and set the error flag.
				return UpdateUpdaterAndShouldRunAgain(Settings.Default.UPDATER_DIRECTORY_NAME);
			}
			catch (Exception ex)
			{
				_logger.LogException(ex, nameof(SecureClientSplash), nameof(CheckForUpdates), 100);
				_errorsOccurredChecker = true;
				return false;
			}
		}

		private string GetProxySettings()
		{
			// Empty unless CheckForProxy fell back to a proxy; a missing or malformed proxy file
			// also yields empty after logging.
			string result = string.Empty;
			try
			{
				if (_useProxy)
				{
					XmlDocument xmlDocument = new XmlDocument();
					xmlDocument.Load(AppDomain.CurrentDomain.BaseDirectory + Settings.Default.PROXY_FILE);
					result = xmlDocument.OuterXml;
				}
			}
			catch (Exception e)
			{
				_logger.LogException(e, nameof(SecureClientSplash), nameof(GetProxySettings), 101);
				result = string.Empty;
			}
			return result;
		}

		private void RunUpdaterViaReflection()
		{
			_logger.LogDebugEvent("Running the updater via reflection.", nameof(SecureClientSplash), nameof(RunUpdaterViaReflection), 102);
			// The updater assembly runs in its own AppDomain rooted at the startup path, and that
			// domain is unloaded afterwards.
			AppDomainSetup appDomainSetup = new AppDomainSetup();
			appDomainSetup.ApplicationBase = Application.StartupPath;
			AppDomain appDomain = AppDomain.CreateDomain("UpdaterDomain", null, appDomainSetup);
			string text = AppDomain.CurrentDomain.BaseDirectory + "Updater.dll";
			_logger.LogDebugEvent(string.Format(CultureInfo.InvariantCulture, "Loading assembly {0}", text), nameof(SecureClientSplash), nameof(RunUpdaterViaReflection), 103);
			Type type = appDomain.Load(AssemblyName.GetAssemblyName(text)).GetType("Updater.UpdaterRunner");
			if (type != null)
			{
				_logger.LogDebugEvent(string.Format(CultureInfo.InvariantCulture, "Found type {0}", "Updater.UpdaterRunner"), nameof(SecureClientSplash), nameof(RunUpdaterViaReflection), 104);
				_logger.LogDebugEvent(string.Format(CultureInfo.InvariantCulture, "Invoking {0} on {1}", "GetInstance", "Updater.UpdaterRunner"), nameof(SecureClientSplash), nameof(RunUpdaterViaReflection), 105);
				// GetInstance is called as a static method with no arguments, and its result
				// becomes the target of the parameterless Run call.
				object obj = type.GetMethod("GetInstance").Invoke(null, null);
				_logger.LogDebugEvent(string.Format(CultureInfo.InvariantCulture, "Invoking {0} on {1}", "Run", "Updater.UpdaterRunner"), nameof(SecureClientSplash), nameof(RunUpdaterViaReflection), 106);
				type.GetMethod("Run").Invoke(obj, null);
				_logger.LogDebugEvent("The updater has run.", nameof(SecureClientSplash), nameof(RunUpdaterViaReflection), 107);
			}
			else
			{
				_logger.LogError(string.Format(CultureInfo.InvariantCulture, "Type {0} not found in {1}", "Updater.UpdaterRunner", text), nameof(SecureClientSplash), nameof(RunUpdaterViaReflection), 108);
			}
			AppDomain.Unload(appDomain);
		}

		private bool UpdateUpdaterAndShouldRunAgain(string updaterFolder)
		{
			RunUpdaterViaReflection();
			// Updater.tmp in the updater folder marks that the updater replaced itself; deleting
			// it makes the next pass return false unless the updater writes it again.
			if (File.Exists(string.Concat(AppDomain.CurrentDomain.BaseDirectory, updaterFolder, "Updater.tmp")))
			{
				_logger.LogDebugEvent("The updater has been updated.", nameof(SecureClientSplash), nameof(UpdateUpdaterAndShouldRunAgain), 109);
				File.Delete(string.Concat(AppDomain.CurrentDomain.BaseDirectory, updaterFolder, "Updater.tmp"));
				Thread.Sleep(3000);
				// Reloads these configuration sections from disk, so the next pass reads current
				// values such as UpdaterTLSVersion instead of cached ones.
				ConfigurationManager.RefreshSection("appSettings");
				ConfigurationManager.RefreshSection("userSettings");
				return true;
			}
			_logger.LogDebugEvent("The updater is up to date.", nameof(SecureClientSplash), nameof(UpdateUpdaterAndShouldRunAgain), 111);
			return false;
		}

		private bool CheckForUpdateErrors()
		{
			return File.Exists(AppDomain.CurrentDomain.BaseDirectory + Settings.Default.UPDATER_DIRECTORY_NAME + "Defective.txt");
		}

		/// <summary>
		/// Returns true when some direct address answers or an entered proxy authenticates; each
		/// fallback rethrows the original WebException to reach the next stage, so the status and
		/// message checked at the end come from the first LOCAL_URL failure.
		/// </summary>
		private bool CheckForProxy()
		{
			bool result = false;
			_logger.LogDebugEvent("Checking the connection to the server.", nameof(SecureClientSplash), nameof(CheckForProxy), 112);
			try
			{
				string localUrl = Settings.Default.LOCAL_URL;
				_logger.LogDebugEvent(string.Format(CultureInfo.InvariantCulture, "Pinging {0}", localUrl), nameof(SecureClientSplash), nameof(CheckForProxy), 113);
				PingURL(localUrl);
				_logger.LogDebugEvent(string.Format(CultureInfo.InvariantCulture, "Reached {0}", localUrl), nameof(SecureClientSplash), nameof(CheckForProxy), 114);
				_useProxy = false;
				result = true;
			}
			catch (WebException exception)
			{
				_logger.LogException(exception, nameof(SecureClientSplash), nameof(CheckForProxy), 115);
				try
				{
					if (_argList.Any())
					{
						// SingleOrDefault throws InvalidOperationException if more than one
						// argument contains "url=", and the WebException handlers here do not
						// catch it.
						string urlArgument = _argList.SingleOrDefault((string a) => a.Contains("url="));
						if (!string.IsNullOrEmpty(urlArgument))
						{
							// Takes the second '/'-separated segment of the argument as the
							// address to ping.
							string url = urlArgument.Split('/')[1];
							_logger.LogDebugEvent(string.Format(CultureInfo.InvariantCulture, "Pinging address from arguments {0}", url), nameof(SecureClientSplash), nameof(CheckForProxy), 116);
							PingURL(url);
							_logger.LogDebugEvent(string.Format(CultureInfo.InvariantCulture, "Reached {0}", url), nameof(SecureClientSplash), nameof(CheckForProxy), 117);
							_useProxy = false;
							result = true;
							return result;
						}
						throw exception;
					}
					throw exception;
				}
				catch (WebException argumentException)
				{
					_logger.LogException(argumentException, nameof(SecureClientSplash), nameof(CheckForProxy), 118);
					try
					{
						string pacFilePath = AppDomain.CurrentDomain.BaseDirectory + "pacFile.pac";
						_logger.LogDebugEvent("Reading the pac file.", nameof(SecureClientSplash), nameof(CheckForProxy), 119);
						if (!File.Exists(pacFilePath))
						{
							// A missing pac file skips straight to the proxy stage by rethrowing
							// the original exception.
							throw exception;
						}
						XDocument pacFile = XDocument.Load(pacFilePath);
						bool found = false;
						// Tries each url element in document order and stops at the first that
						// answers; failed pings are logged and the loop moves on.
						foreach (XElement element in pacFile.Descendants("url"))
						{
							try
							{
								_logger.LogDebugEvent(string.Format(CultureInfo.InvariantCulture, "Pinging {0}", element.Value), nameof(SecureClientSplash), nameof(CheckForProxy), 120);
								PingURL(element.Value);
								_logger.LogDebugEvent(string.Format(CultureInfo.InvariantCulture, "Reached {0}", element.Value), nameof(SecureClientSplash), nameof(CheckForProxy), 121);
								_useProxy = false;
								found = true;
								_logger.LogEvent("A reachable address was found in the pac file.", nameof(SecureClientSplash), nameof(CheckForProxy), 122);
								break;
							}
							catch (WebException pingException)
							{
								_logger.LogException(pingException, nameof(SecureClientSplash), nameof(CheckForProxy), 123);
							}
						}
						if (!found)
						{
							_logger.LogEvent("No reachable address was found in the pac file.", nameof(SecureClientSplash), nameof(CheckForProxy), 124);
							throw exception;
						}
						result = true;
					}
					catch (WebException pacException)
					{
						_logger.LogException(pacException, nameof(SecureClientSplash), nameof(CheckForProxy), 125);
						_useProxy = true;
						int connectionFlags;
						// The proxy dialog is offered only when WinINet reports a connection and
						// the first failure was a protocol error, connect failure or
						// name-resolution failure; any other case falls through to the
						// local-server error.
						if (_unmanagedDllFactory.GetUnmanagedDll<IWinINet>().InternetGetConnectedState(out connectionFlags, 0))
						{
							if (exception.Status == WebExceptionStatus.ProtocolError || exception.Status == WebExceptionStatus.ConnectFailure || exception.Status == WebExceptionStatus.NameResolutionFailure)
							{
								_logger.LogDebugEvent("Asking for the proxy settings.", nameof(SecureClientSplash), nameof(CheckForProxy), 126);
								SecureClientProxy proxyDialog = new SecureClientProxy(false);
								proxyDialog.ShowDialog();
								TopMost = false;
								proxyDialog.TopMost = true;
								if (proxyDialog.DialogResult == DialogResult.OK)
								{
									_logger.LogDebugEvent(string.Format(CultureInfo.InvariantCulture, "Proxy settings: {0}", string.IsNullOrEmpty(proxyDialog.ProxyXml) ? "none" : "provided"), nameof(SecureClientSplash), nameof(CheckForProxy), 127);
									if (!string.IsNullOrEmpty(proxyDialog.ProxyXml))
									{
										XmlDocument proxyDocument = new XmlDocument();
										proxyDocument.LoadXml(proxyDialog.ProxyXml);
										string proxyFilePath = AppDomain.CurrentDomain.BaseDirectory + Settings.Default.PROXY_FILE;
										// The entered proxy XML is saved to PROXY_FILE before
										// authenticating, so later GetProxySettings calls hand the
										// same XML to the updater.
										proxyDocument.Save(proxyFilePath);
										if (ProxyAuthenticator.AuthenticateProxy(Settings.Default.LOCAL_URL, proxyFilePath))
										{
											_logger.LogDebugEvent("The proxy has been authenticated.", nameof(SecureClientSplash), nameof(CheckForProxy), 128);
											return true;
										}
										_proxyChecksError = Localization.ProxyServer_AuthError;
										_logger.LogDebugEvent(string.Format(CultureInfo.InvariantCulture, "Proxy check error: {0}", _proxyChecksError), nameof(SecureClientSplash), nameof(CheckForProxy), 129);
										return false;
									}
									// OK with no proxy XML counts as a communication failure, as
									// does a cancelled dialog below.
									_proxyChecksError = Localization.Server_CommunicationError + Environment.NewLine + exception.Message;
									_logger.LogDebugEvent(string.Format(CultureInfo.InvariantCulture, "Proxy check error: {0}", _proxyChecksError), nameof(SecureClientSplash), nameof(CheckForProxy), 130);
									return false;
								}
								_proxyChecksError = Localization.Server_CommunicationError + Environment.NewLine + exception.Message;
								_logger.LogDebugEvent(string.Format(CultureInfo.InvariantCulture, "Proxy check error: {0}", _proxyChecksError), nameof(SecureClientSplash), nameof(CheckForProxy), 131);
								return false;
							}
						}
						_proxyChecksError = Localization.LocalServer_CommunicationError + Environment.NewLine + exception.Message;
						_logger.LogDebugEvent(string.Format(CultureInfo.InvariantCulture, "Proxy check error: {0}", _proxyChecksError), nameof(SecureClientSplash), nameof(CheckForProxy), 132);
						result = false;
					}
				}
			}
			return result;
		}

		private void PingURL(string url)
		{
			// Any response GetResponse returns counts as reachable; connection failures and error
			// HTTP statuses throw WebException, and the using block disposes the response at once.
			using (WebRequest.Create(url).GetResponse())
			{
			}
		}

		private void SecureClientSplash_Paint(object sender, PaintEventArgs e)
		{
			try
			{
				// Advances the GIF to its current frame before drawing; exceptions are swallowed,
				// including the one from drawing a null bitmap after a failed load.
				ImageAnimator.UpdateFrames();
				e.Graphics.DrawImage(_animatedProgressBar, new Point(382, 236));
			}
			catch
			{
			}
		}

		private void SecureClientSplash_Load(object sender, EventArgs e)
		{
			try
			{
				string directoryName = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
				if (directoryName == null)
				{
					directoryName = string.Empty;
				}
				// The GIF is read from an Images folder beside the executing assembly; an empty
				// directory name falls back to a relative path.
				string path = Path.Combine(directoryName, "Images", "progress.gif");
				_animatedProgressBar = new Bitmap(path);
				// ImageAnimator calls Image_FrameChanged on each frame change; that handler
				// invalidates the form, which raises Paint.
				ImageAnimator.Animate(_animatedProgressBar, Image_FrameChanged);
			}
			catch
			{
			}
		}

		private void Image_FrameChanged(object sender, EventArgs e)
		{
			try
			{
				Invalidate();
			}
			catch (Exception e2)
			{
				_logger.LogException(e2, nameof(SecureClientSplash), nameof(Image_FrameChanged), 135);
			}
		}

		private bool CustomClient()
		{
			string path = AppDomain.CurrentDomain.BaseDirectory + Settings.Default.CUSTOM_CLIENT_FILENAME;
			// A missing file, or a file with an empty Suffix, means a standard client and leaves
			// _suffix unchanged.
			if (!File.Exists(path))
			{
				return false;
			}
			// JSON that deserializes to null makes the Suffix access throw, which CheckForUpdates'
			// catch records as an update error.
			CustomClientParameters customClientParameters = JsonConvert.DeserializeObject<CustomClientParameters>(File.ReadAllText(path));
			if (string.IsNullOrEmpty(customClientParameters.Suffix))
			{
				return false;
			}
			_suffix = customClientParameters.Suffix;
			_logger.LogDebugEvent(string.Format(CultureInfo.InvariantCulture, "Custom client suffix: {0}", _suffix), nameof(SecureClientSplash), nameof(CustomClient), 136);
			return true;
		}

		private string GetSecureClientPath()
		{
			return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds a borderless, top-most window that stays out of the taskbar; red pixels are
		/// see-through because of TransparencyKey, and the label texts are replaced by
		/// LocalizeComponent.
		/// </summary>
		private void InitializeComponent()
		{
			this.pictureBox2 = new PictureBox();
			this.label2 = new Label();
			this.label3 = new Label();
			((System.ComponentModel.ISupportInitialize)this.pictureBox2).BeginInit();
			this.SuspendLayout();
			this.pictureBox2.BackgroundImage = Resources.secureclient_logo;
			this.pictureBox2.Image = Resources.secureclient_logoR10;
			this.pictureBox2.Location = new System.Drawing.Point(66, 137);
			this.pictureBox2.Name = "pictureBox2";
			this.pictureBox2.Size = new System.Drawing.Size(167, 176);
			this.pictureBox2.TabIndex = 2;
			this.pictureBox2.TabStop = false;
			this.label2.BackColor = Color.Transparent;
			this.label2.Font = new Font("Microsoft Sans Serif", 9f, FontStyle.Bold, GraphicsUnit.Point, 0);
			this.label2.Location = new System.Drawing.Point(78, 40);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(284, 144);
			this.label2.TabIndex = 4;
			this.label2.Text = "Checking for updates";
			this.label2.TextAlign = ContentAlignment.MiddleLeft;
			this.label2.UseMnemonic = false;
			this.label3.AutoSize = true;
			this.label3.BackColor = Color.Transparent;
			this.label3.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
			this.label3.Location = new System.Drawing.Point(78, 70);
			this.label3.MaximumSize = new System.Drawing.Size(380, 0);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(350, 20);
			this.label3.TabIndex = 5;
			this.label3.Text = "Please be patient";
			this.label3.TextAlign = ContentAlignment.MiddleLeft;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.BackColor = Color.White;
			this.BackgroundImage = Resources.updates_bg1;
			this.BackgroundImageLayout = ImageLayout.Center;
			this.ClientSize = new System.Drawing.Size(444, 325);
			this.ControlBox = false;
			this.Controls.Add(this.label3);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.pictureBox2);
			this.FormBorderStyle = FormBorderStyle.None;
			this.Name = "SecureClientSplash";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterScreen;
			this.Text = "SecureClientSplash";
			this.TopMost = true;
			this.TransparencyKey = Color.Red;
			this.Load += SecureClientSplash_Load;
			this.Paint += SecureClientSplash_Paint;
			((System.ComponentModel.ISupportInitialize)this.pictureBox2).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
