using System;
using System.IO;
using System.Xml.Linq;
using SecureClientCore.Logging;
using SecureClientCore.Utility;

namespace ZALNOLIA.Surpass.SecureClient.WebViewerWhiteList
{
    /// <summary>
    /// Loads the viewer's white list (a root element holding Domain elements with a Value attribute)
    /// from VIEWER_WHITELIST_FILE_PATH. When the file is not there yet it is fetched from
    /// VIEWER_WHITELIST_FILE_URL and kept at that path. With neither, the list is empty, so only
    /// local files may be viewed.
    /// </summary>
    public class WhiteListLoader : IWhiteListLoader
    {
        private readonly IConstants _constants;
        private readonly IFileWrapper _fileWrapper;

        public WhiteListLoader(IConstants constants, IFileWrapper fileWrapper)
        {
            _constants = constants;
            _fileWrapper = fileWrapper;
        }

        public XDocument LoadWhiteList()
        {
            string path = _constants.VIEWER_WHITELIST_FILE_PATH;

            try
            {
                if (!string.IsNullOrEmpty(path) && !File.Exists(path) && !string.IsNullOrEmpty(_constants.VIEWER_WHITELIST_FILE_URL))
                {
                    using (var client = new System.Net.WebClient())
                    {
                        string content = client.DownloadString(_constants.VIEWER_WHITELIST_FILE_URL);
                        Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
                        _fileWrapper.WriteAllText(path, content);
                    }
                }

                if (!string.IsNullOrEmpty(path) && File.Exists(path))
                {
                    return XDocument.Parse(_fileWrapper.ReadAllText(path));
                }
            }
            catch (Exception ex)
            {
                Logger.GetInstance().LogException(ex, nameof(WhiteListLoader), nameof(LoadWhiteList));
            }

            return new XDocument(new XElement("Whitelist"));
        }
    }
}
