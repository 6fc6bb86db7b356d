/*
 * Holds the text for the image viewer's hide and show labels, stored exactly as given (null
 * included) and changeable later.
 */
namespace SecureClientCore.ExternalTools.ImageViewer
{
    /// <summary>
    ///     ZoomLabel used by ImageViewerTool
    /// </summary>
    public class ZoomLabel
    {
        public ZoomLabel(string hideLabel, string showLabel)
        {
            HideLabel = hideLabel;
            ShowLabel = showLabel;
        }

        public string HideLabel { get; set; }

        public string ShowLabel { get; set; }
    }
}
