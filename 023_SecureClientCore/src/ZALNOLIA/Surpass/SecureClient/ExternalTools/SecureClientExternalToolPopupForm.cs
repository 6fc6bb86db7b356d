using System;
using System.Windows.Forms;
using SecureClientCore.ExternalTools;
using ZALNOLIA.Surpass.SecureClient.ExternalTools;
using ZALNOLIA.Surpass.SecureClient.Extensions;
using ZALNOLIA.Surpass.SecureClient.ExternalTools.Extensions;

namespace ZALNOLIA.Surpass.SecureClient
{
    /// <summary>
    /// A window for an external tool the delivery layer opens (ExternalTools/Tools/{name}/index.html):
    /// the tool page gets its data and calls back through the "toolHost" object (ToolHostCallbacks).
    /// Closing the window tells the owner form, unless the owner closed it.
    /// </summary>
    public class SecureClientExternalToolPopupForm : SecureClientDisableRecordingForm
    {
        private const string ToolHostObjectName = "toolHost";

        private readonly SecureClientForm _owner;
        private readonly SurpassWebBrowser _browser;
        private bool _closedByOwner;

        public SecureClientExternalToolPopupForm(SecureClientForm owner, ExternalToolMetaData metaData, ToolAddress toolAddress, string toolXml, bool byodEnabled)
        {
            _owner = owner ?? throw new ArgumentNullException(nameof(owner));
            MetaData = metaData ?? throw new ArgumentNullException(nameof(metaData));

            Text = metaData.Name;
            _browser = new SurpassWebBrowser(toolAddress)
            {
                Dock = DockStyle.Fill,
                BrowserSettings = new SurpassBrowserSettings(),
                MenuHandler = new DisabledContextMenuHandler(),
                DragHandler = new DragDropHandler(),
                KeyboardHandler = new ChromiumKeyboardHandler()
            };
            _browser.RegisterJsObjectInRepository(ToolHostObjectName, new ToolHostCallbacks(this, metaData, toolXml));
            Controls.Add(_browser);

            FormClosed += OnFormClosed;
        }

        public ExternalToolMetaData MetaData { get; }

        /// <summary>Closes the window without telling the owner (the owner asked for it).</summary>
        public void CloseWithoutFlashCallback()
        {
            _closedByOwner = true;
            this.InvokeOnUiThreadIfRequired(Close);
        }

        public void ToolCallback_LogCandidateEvent(string message)
        {
            _owner.ToolPopup_LogCandidateEvent(MetaData, message);
        }

        public void ToolCallback_Resize(int width, int height)
        {
            this.InvokeOnUiThreadIfRequired(() => ClientSize = new System.Drawing.Size(width, height));
        }

        public void ToolCallback_SetWindowTitle(string title)
        {
            this.InvokeOnUiThreadIfRequired(() => Text = title);
        }

        public void ToolCallback_Close()
        {
            this.InvokeOnUiThreadIfRequired(Close);
        }

        private void OnFormClosed(object sender, FormClosedEventArgs e)
        {
            if (!_closedByOwner)
            {
                _owner.ToolPopup_Closed(MetaData.Id);
            }

            _browser.Dispose();
        }
    }
}
