/*
 * Base for external tools shown in a web browser control, which the constructor requires and keeps
 * for the tool's lifetime. Open, close and PDF-selection activity reaches subscribers through
 * three events, and derived classes raise their own data through the protected helpers. Derived
 * classes must decide reuse through ShouldBeReused, and may override the refresh and closing
 * hooks. GetToolDockPosition reduces a requested dock position to left or right using the style
 * profile.
 */
using SecureClient.Common;
using SecureClientCore.Data.Services.Documents;
using SecureClientCore.Enums;
using SecureClientCore.Utility;
using System;
namespace SecureClientCore.ExternalTools
{
    public abstract class WebBrowserBasedExternalTool : ExternalTool, IWebBrowserExternalTool
    {
        /// <summary>
        /// Indicates whether a new tool should be created with the new basic setting or whether the current tool should be redisplayed
        /// </summary>
        /// <param name="newSettings"></param>
        /// <returns>true if the tool should be redisplayed with no refresh; otherwise false</returns>
        public abstract bool ShouldBeReused(ToolSettings newSettings);

        protected WebBrowserBasedExternalTool(IWebBrowserControl webBrowserControl, ToolSettings settings) : base(settings)
        {
            // Null is rejected here, so the getter never hands null to callers.
            WebBrowserControl = webBrowserControl ?? throw new ArgumentNullException(nameof(webBrowserControl));
        }

        public event ExternalToolEventDelegate ExternalToolEvent;
        public event CloseToolDelegate Close;
        public event ToolPdfFileSelectionEventDelegate ToolPdfFileSelectionChangedEvent;

        public IWebBrowserControl WebBrowserControl { get; private set; }

        public virtual void RefreshData(ToolSettings settings, bool mediaTypeChanged)
        {
            // Allow override if required
        }

        public virtual void OnClosing(ZalnoliaPopupClosingEventArgs popupClosingEventArgs)
        {
            // Allow override if required
        }

        public virtual void OnOpen()
        {
            // The title goes in the data slot, so handlers receive the popup id, the title and
            // OnToolOpen.
            ExternalToolEvent?.Invoke(Settings.ToolPopupId, Settings.Title, ECallBackHandlerType.OnToolOpen);
        }

        public virtual void OnClosed()
        {
            ExternalToolEvent?.Invoke(Settings.ToolPopupId, Settings.Title, ECallBackHandlerType.OnToolAfterClosing);
        }

        public virtual void CloseSilently()
        {
            // Only Close is raised; no ExternalToolEvent is sent, unlike OnClosed.
            RaiseCloseEvent();
        }

        [Obsolete("Obsolete")]
        public virtual EDockPosition GetToolDockPosition(EDockPosition defaultDeliveryDockPosition)
        {
            var dockPosition = defaultDeliveryDockPosition;

            var styleProfile = Settings.StyleProfileManifest;

            // A left delivery alignment in the profile overrides whatever default was passed in.
            if (styleProfile != null && styleProfile.StyleProfileAttributes != null && styleProfile.StyleProfileAttributes.DeliveryHorizontalAlignment == StyleProfile.EDeliveryHorizontalAlignment.Left)
            {
                dockPosition = EDockPosition.Left;
            }

            else
            {
                // Inherit reaches this check only when the profile did not force left, and it
                // resolves to Left.
                if (dockPosition == EDockPosition.Inherit)
                {
                    return EDockPosition.Left;
                }
            }

            // Any value other than Left collapses to Right; for example, a default of Right with
            // no left alignment returns Right.
            return dockPosition == EDockPosition.Left ? EDockPosition.Left : EDockPosition.Right;
        }

        protected void RaiseExternalToolEvent(string data, ECallBackHandlerType callBackHandlerType)
        {
            ExternalToolEvent?.Invoke(Settings.ToolPopupId, data, callBackHandlerType);
        }

        protected void RaiseCloseEvent()
        {
            Close?.Invoke();
        }

        protected void RaiseToolPdfFileSelectionChangeEvent(int order)
        {
            ToolPdfFileSelectionChangedEvent?.Invoke(order);
            // Fires after the typed event and uses a fixed identifier instead of the popup id,
            // with the order as text, so 3 becomes "3".
            ExternalToolEvent?.Invoke("ToolPdfFileSelection", order.ToString(), ECallBackHandlerType.OnToolPdfSelectionChanged);
        }
    }
}
