/*
 * External tool hosted in a browser control: adds a PDF selection event, a dock position chosen
 * from a default, and data refresh with a media type changed flag.
 */
using System.Windows.Forms;
using SecureClientCore.Utility;

namespace SecureClientCore.ExternalTools
{
    public delegate void ToolPdfFileSelectionEventDelegate(int i);

    public interface IWebBrowserExternalTool : IExternalTool
    {
        event ToolPdfFileSelectionEventDelegate ToolPdfFileSelectionChangedEvent;

        IWebBrowserControl WebBrowserControl { get; }

        EDockPosition GetToolDockPosition(EDockPosition defaultDeliveryDockPosition);

        void RefreshData(ToolSettings settings, bool mediaTypeChanged);

        void OnOpen();

        /// <summary>
        /// Tells whether new settings can be served by this tool instance rather than a new one.
        /// </summary>
        bool ShouldBeReused(ToolSettings newSettings);
    }
}
