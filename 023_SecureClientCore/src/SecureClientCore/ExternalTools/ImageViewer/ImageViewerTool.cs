using Autofac;

namespace SecureClientCore.ExternalTools.ImageViewer
{
    /// <summary>
    /// Tool used to open the Image Viewer.
    /// </summary>
    public class ImageViewerTool : WebBrowserBasedExternalTool
    {
        public ImageViewerTool(IWebBrowserControl webBrowserControl,
                               ToolSettings settings, 
                               IImageViewerToolProxy imageViewerToolProxy)
                                        : base(webBrowserControl, settings)
        {
            // Script on the page reads the image data through the name "imageViewerToolProxy".
            WebBrowserControl.RegisterJsObject("imageViewerToolProxy", imageViewerToolProxy);
        }

        /// <summary>
        /// Determines if this tool should be reused when given the same data to display.
        /// </summary>
        public override bool ShouldBeReused(ToolSettings newSettings)
        {
            // This tool is never reused, even for identical settings.
            return false;
        }
    }
}
