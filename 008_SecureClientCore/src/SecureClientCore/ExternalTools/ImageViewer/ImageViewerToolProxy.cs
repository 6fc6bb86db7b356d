namespace SecureClientCore.ExternalTools.ImageViewer
{
    public class ImageViewerToolProxy : IImageViewerToolProxy
    {
        private readonly string _data;

        public ImageViewerToolProxy(string jsonData)
        {
            // Kept as passed; getData returns the same string, null included.
            _data = jsonData;
        }

        /// <summary>
        /// Called by JavaScript to get the initial data
        /// </summary>
        /// <para>
        /// Data contains List of SourceMaterials.
        /// </para>
        public string getData()
        {
            return _data;
        }
    }
}
