using System;
using SecureClientCore.Utility;

namespace SecureClientCore.ExternalTools
{
    /// <summary>
    /// Delegate for informing about tool being closed
    /// </summary>
    public delegate void CloseToolDelegate();

    /// <summary>
    /// Interface representing basic UI for <see cref="BaseExternalTool"/> instances
    /// </summary>
    public interface IExternalTool
    {
        /// <summary>
        /// Two separate close notifications exist: Close takes no arguments, while
        /// ExternalToolEvent carries an id, data and event type.
        /// </summary>
        event ExternalToolEventDelegate ExternalToolEvent;

        event CloseToolDelegate Close;

        ToolSettings Settings { get; }

        /// <summary>
        /// Notification of the tool closing
        /// </summary>
        void OnClosing(ZalnoliaPopupClosingEventArgs popupClosingEventArgs);

        /// <summary>
        /// Notification of the tool has closed
        /// </summary>
        void OnClosed();

        /// <summary>
        /// Sits alongside OnClosing and OnClosed, which take and raise nothing respectively, as a
        /// close that goes through neither notification path.
        /// </summary>
        void CloseSilently();
    }
}
