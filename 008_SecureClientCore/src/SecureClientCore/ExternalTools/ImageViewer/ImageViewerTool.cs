using SecureClientCore.Utility;

namespace SecureClientCore.ExternalTools.ImageViewer
{
    /// <summary>
    ///     ImageViewerTool is inherited from WebBrowserBasedExternalTool because we currently use
    ///     html/css/javascript technology to provide image annotation feature.
    /// </summary>
    public class ImageViewerTool : WebBrowserBasedExternalTool
    {
        /// <summary>
        /// The page script must use the name "image_viewer_tool_proxy" to reach the proxy.
        /// </summary>
        public ImageViewerTool(IWebBrowserControl webBrowserControl, ToolSettings settings,
            IImageViewerToolProxy imageViewerToolProxy)
            : base(webBrowserControl, settings)
        {
            // Associates the image viewer toolProxy with the jsObject name & jsObject instance to the webBrowser control associated with this external tool object.
            WebBrowserControl.RegisterJsObject("image_viewer_tool_proxy", imageViewerToolProxy);
        }

        /// <summary>
        /// Always false, so every new settings object gets a fresh tool.
        /// </summary>
        public override bool ShouldBeReused(ToolSettings newSettings)
        {
            // This tools do not support reusing in this phase
            return false;
        }
    }
}
