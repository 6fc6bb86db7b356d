namespace SecureClientCore.ExternalTools.ImageViewer
{
    public interface IImageViewerToolProxy
    {
        string getData();
    }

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
