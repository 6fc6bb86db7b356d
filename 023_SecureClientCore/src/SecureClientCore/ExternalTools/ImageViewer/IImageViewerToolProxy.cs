namespace SecureClientCore.ExternalTools.ImageViewer
{
    /// <summary>
    /// Interface of the image viewer tool to be used by JavaScript
    /// </summary>
    public interface IImageViewerToolProxy
    {
        /// <summary>
        /// Get XML data for images
        /// </summary>
        /// <returns>XML-serialized collection of <see cref="Images"/></returns>
        string getData();
    }

    /// <summary>
    /// Returns the string passed in, unchanged, with no parsing or checks. getData keeps the
    /// lowercase name it has on the interface used by JavaScript.
    /// </summary>
    public class ImageViewerToolProxy : IImageViewerToolProxy
    {
        private readonly string _data;

        public ImageViewerToolProxy(string jsonData)
        {
            _data = jsonData;
        }

        public string getData() => _data;
    }
}
