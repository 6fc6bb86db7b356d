/*
 * Owns one split-screen control that derived forms share, and routes the delivery engine control
 * either into it or straight onto a form. UpdateSplitContainer makes that choice from the settings
 * and records it. RemoveSplitContainer reads the recorded flag to undo the same path, so the two
 * are meant to be called in that order. The remaining helpers put external tool controls into the
 * split control's secondary panel, swap the panel sides, and close tools down.
 */
using System.Linq;
using System.Windows.Forms;
using ZALNOLIA.Surpass.SecureClient.ExternalTools;
using ZALNOLIA.Surpass.SecureClient.ExternalTools.WebBrowserControl;
using ZALNOLIA.Surpass.SecureClient.SplitScreen;
using SecureClientCore.ExternalTools;
using SecureClientCore.ExternalTools.ApplicationTool;
using SecureClientCore.Utility;


namespace ZALNOLIA.Surpass.SecureClient
{
	public abstract class SecureClientBaseLocalForm : SecureClientBaseForm
	{
		/// <summary>
		/// Created once in the constructor and kept hidden until split screen is turned on.
		/// </summary>
		private readonly SecureClientSplitScreenControl _splitScreenControl;

		protected bool IsUsingSplitContainer { get; private set; }
		protected bool IsHtmlResilence { get; private set; }

		public SecureClientBaseLocalForm(ISecureClientFormDependencies dependencies)
			: base(dependencies.CommandLineArgs.ByodEnabled)
		{
			_splitScreenControl = new SecureClientSplitScreenControl
			{
				Dock = DockStyle.Fill,
				Size = new System.Drawing.Size(366, 251),
				Visible = false,
				Location = new System.Drawing.Point(0, 0),
				SecondaryPanel = null,
				TabIndex = 0,
				Margin = new Padding(0),
				Name = "_splitScreenControl"
			};
			IsHtmlResilence = dependencies.CommandLineArgs.IsHtmlResilence;
		}

		public void AddSplitControlToParrent(Control parent)
		{
			parent.Controls.Add(_splitScreenControl);
		}

		protected void UpdateSplitContainer(Control form, SecureClientUISettings settings, Control deliveryEngineControl, SecureClientUISettings m_secureClientUISettings, SecureClientCore.CommandLineArgs.ICommandLineArgs commandLineArgs)
		{
			if (settings.SplitScreenEnabled)
			{
				_splitScreenControl.AddDeliveryEngine(deliveryEngineControl, m_secureClientUISettings);

				// Mock mode is detected from the raw command-line arguments, and only then are the
				// debug controls enabled.
				var isMockMode = commandLineArgs.OriginalArgs.Contains("MOCK_MODE");

				if (isMockMode)
				{
					_splitScreenControl.EnableDebugControls();
				}
				_splitScreenControl.Visible = true;
				// With split screen on, the split control is what goes on the form, and the
				// delivery engine sits inside it rather than on the form directly.
				form.Controls.Add(_splitScreenControl);
			}
			else
			{
				form.Controls.Add(deliveryEngineControl);
			}

			// Recorded so that RemoveSplitContainer later takes the matching path even if the
			// settings object changes in between.
			IsUsingSplitContainer = settings.SplitScreenEnabled;
		}

		protected void RemoveSplitContainer(Control form, Control deliveryEngineControl)
		{
			if (IsUsingSplitContainer)
			{
				// The split control detaches the engine itself; otherwise the engine was a direct
				// child of the form and is removed from there.
				_splitScreenControl.RemoveDeliveryEngine();
			}
			else
			{
				form.Controls.Remove(deliveryEngineControl);
			}

		}

		protected void CloseExternalTools(ExternalToolManager toolManager)
		{
			if (_splitScreenControl != null)
			{
				// The secondary panel is hidden first, then only the first application tool found
				// gets a silent close, and finally every controller is cleared from the manager.
				_splitScreenControl.HideSecondaryPanel(false);
				var controller = toolManager.Controllers.OfType<ApplicationTool>().FirstOrDefault();
				if (controller != null)
				{
					controller.CloseSilently();
				}
				toolManager.ClearControllers();
			}
		}

		protected void SwitchPanels(SecureClientCore.Utility.EDockPosition deliveryDockPosition)
		{
			_splitScreenControl.SwitchPanels(deliveryDockPosition, false); // Switch splitter panels
		}

		protected void AddSecondaryControl(WebBrowserBasedExternalToolUserControl webBrowserBasedExternalToolControl)
		{
			// Only this overload passes true for the last flag; the navigation and close-browser
			// controls pass false.
			_splitScreenControl.AddSecondaryControl(webBrowserBasedExternalToolControl, true, true);
		}

		protected void AddSecondaryControl(WebBrowserExternalToolNavigationUserControl externalToolControl)
		{
			_splitScreenControl.AddSecondaryControl(externalToolControl, true, false);
		}

		protected void AddSecondaryControl(CloseChromiumBrowserUserControl externalToolControl)
		{
			_splitScreenControl.AddSecondaryControl(externalToolControl, true, false);
		}
	}
}
