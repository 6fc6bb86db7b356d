using System.Xml.Linq;

namespace ZALNOLIA.Surpass.SecureClient.WebViewerWhiteList
{
    public interface IWhiteListLoader
    {
        XDocument LoadWhiteList();
    }
}
