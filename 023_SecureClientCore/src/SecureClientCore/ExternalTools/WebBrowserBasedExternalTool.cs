using System;
using System.Linq;
using System.Web;
using SecureClientCore.Utility;
using SecureClient.Common;
using SecureClientCore.Enums;
using SecureClientCore.Model;
using SecureClientCore.StyleProfile;
using CefSharp;
using CefSharp.WinForms;
using Surpass.Common.Utility.Xml;

namespace SecureClientCore.ExternalTools
{
    /// <summary>
    /// Class to manage external tools which are web browser based
    /// </summary>
    /// <seealso cref="SecureClientCore.ExternalTools.ExternalTool" />
    /// <seealso cref="SecureClientCore.ExternalTools.IWebBrowserExternalTool" />
    public abstract class WebBrowserBasedExternalTool : ExternalTool, IWebBrowserExternalTool
    {
        #region Events

        /// <summary>
        /// Raised by external tool when it has an event to report to its host.
        /// </summary>
        public event ExternalToolEventDelegate ExternalToolEvent;

        /// <summary>
        /// Called by external tool when it requires its parent popup to be closed/hidden.
        /// </summary>
        public event CloseToolDelegate Close;

        /// <summary>
        /// Raised when the PDF file selection of the tool changes.
        /// </summary>
        public event ToolPdfFileSelectionEventDelegate ToolPdfFileSelectionChangedEvent;

        #endregion Events

        #region Public Properties

        /// <summary>
        /// Gets the web browser platform agnostic control.
        /// </summary>
        /// <value>
        /// The web browser control.
        /// </value>
        public IWebBrowserControl WebBrowserControl { get; private set; }

        #endregion Public Properties

        #region Public Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="WebBrowserBasedExternalTool"/> class.
        /// </summary>
        /// <param name="webBrowserControl">The web browser control.</param>
        /// <param name="settings">External tool settings</param>
        /// <exception cref="System.ArgumentNullException">webBrowserControl</exception>
        protected WebBrowserBasedExternalTool(IWebBrowserControl webBrowserControl, ToolSettings settings)
            : base(settings)
        {
            if (webBrowserControl == null)
            {
                throw new ArgumentNullException(nameof(webBrowserControl));
            }

            WebBrowserControl = webBrowserControl;
        }

        #endregion Public Constructors

        #region Public methods

        /// <summary>
        /// Determines whether the [is parameter change] [the specified new settings].
        /// </summary>
        /// <param name="newSettings">The new settings.</param>
        /// <returns>
        ///   <c>true</c> if [is parameter change] [the specified new settings]; otherwise, <c>false</c>.
        /// </returns>
        public abstract bool ShouldBeReused(ToolSettings newSettings);

        /// <summary>
        /// Refreshes the external tool's data.
        /// </summary>
        /// <param name="settings">
        /// The tool settings.
        /// </param>
        /// <param name="mediaTypeChanged">
        /// The media type changed.
        /// </param>
        public virtual void RefreshData(ToolSettings settings, bool mediaTypeChanged)
        {
        }

        /// <summary>
        /// Called when [closing] [the specified blocking on closing].
        /// </summary>
        public virtual void OnClosing(ZalnoliaPopupClosingEventArgs popupClosingEventArgs)
        {
        }

        /// <summary>
        /// Called when [open].
        /// </summary>
        public virtual void OnOpen()
        {
            ExternalToolEvent?.Invoke(Settings.ToolPopupId, Settings.Title, ECallBackHandlerType.Loaded);
        }

        /// <summary>
        /// The on closed
        /// </summary>
        public virtual void OnClosed()
        {
            ExternalToolEvent?.Invoke(Settings.ToolPopupId, Settings.Title, ECallBackHandlerType.Unloaded);
        }

        /// <summary>
        /// Closes the silently.
        /// </summary>
        public virtual void CloseSilently()
        {
            RaiseCloseEvent();
        }

        /// <summary>
        /// Gets the tool dock position.
        /// The delivery dock position is taken from the style profile settings where present,
        /// and the tool is docked on the opposite side.
        /// </summary>
        /// <param name="defaultDeliveryDockPosition">
        /// default delivery dock position.
        /// </param>
        /// <returns>
        /// Dock position opposite the delivery dock position
        /// </returns>
        [Obsolete("Obsolete")]
        public virtual EDockPosition GetToolDockPosition(SecureClientCore.Utility.EDockPosition defaultDeliveryDockPosition)
        {
            var position = defaultDeliveryDockPosition;

            var styleProfileManifest = Settings.StyleProfileManifest;
            if (styleProfileManifest != null && styleProfileManifest.StyleProfileAttributes != null)
            {
                switch (styleProfileManifest.StyleProfileAttributes.DeliveryHorizontalAlignment)
                {
                    case EDeliveryHorizontalAlignment.Left:
                        position = EDockPosition.Left;
                        break;

                    case EDeliveryHorizontalAlignment.Center:
                    case EDeliveryHorizontalAlignment.Right:
                        position = EDockPosition.Right;
                        break;
                }
            }

            return position == EDockPosition.Left ? EDockPosition.Right : EDockPosition.Left;
        }
        #endregion Public methods

        #region Protected methods

        /// <summary>
        /// Raises the tool event.
        /// </summary>
        /// <param name="data">The data.</param>
        protected void RaiseExternalToolEvent(string data, ECallBackHandlerType callBackHandlerType)
        {
            this.ExternalToolEvent?.Invoke(Settings.ToolPopupId, data, callBackHandlerType);
        }

        /// <summary>
        /// Raises the close event.
        /// </summary>
        protected void RaiseCloseEvent()
        {
            this.Close?.Invoke();
        }

        protected void RaiseToolPdfFileSelectionChangeEvent(int order)
        {
            ToolPdfFileSelectionChangedEvent?.Invoke(order);
            ExternalToolEvent?.Invoke("ToolPdfFileSelectionChange", order.ToString(), ECallBackHandlerType.ToolPdfFileSelectionChanged);
        }

        #endregion Protected methods
    }
}
