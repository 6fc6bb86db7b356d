namespace ZALNOLIA.Updater.Remote
{
    using System;
    using System.Globalization;
    using System.IO;
    using System.Net;

    using ZALNOLIA.Updater.Configuration;
    using ZALNOLIA.Updater.Utility;
    using ZALNOLIA.Utilities.Logging;

    /// <summary>
    /// The update provider of unified mode: the CMS update api (its root URL and api path joined),
    /// asked over HTTP GET with the program, versions and client suffix as query values. It answers
    /// the same versions list as the update web service, and the update's bytes.
    /// </summary>
    internal class AppUpdateProviderCMSService : AppUpdateProviderServiceBase, IUpdateProvider
    {
        private readonly WebProxy _proxy;
        private readonly string _url;
        private readonly int _timeout;
        private readonly string _suffix;

        public AppUpdateProviderCMSService(IStorage storage, WebProxy proxy, string url, int timeout, string suffix)
            : base(storage)
        {
            _proxy = proxy;
            _url = url;
            _timeout = timeout;
            _suffix = suffix ?? string.Empty;
        }

        public decimal[] GetAvailableUpdateVersions(string programName, decimal currentVersion)
        {
            CLog.WriteDebug("Fetching available update versions from the CMS");

            string stringXml;
            using (var reader = new StreamReader(new MemoryStream(Download(BuildUrl(programName, currentVersion, null)))))
            {
                stringXml = reader.ReadToEnd();
            }

            CLog.WriteDebug("CMS Output (stringXml): " + stringXml);

            return ParseVersionXml(stringXml);
        }

        public string GetUpdate(string programName, decimal currentVersion, decimal requiredVersion)
        {
            var update = Download(BuildUrl(programName, currentVersion, requiredVersion));

            return _storage.StoreByteArray(update, CConstants.DEFAULT_TEMPORARY_FILE_EXTENSION);
        }

        public void Dispose()
        {
        }

        private string BuildUrl(string programName, decimal currentVersion, decimal? requiredVersion)
        {
            var url = string.Format(CultureInfo.InvariantCulture, "{0}{1}programName={2}&currentVersion={3}&suffix={4}",
                _url, _url.Contains("?") ? "&" : "?", Uri.EscapeDataString(programName), currentVersion, Uri.EscapeDataString(_suffix));

            if (requiredVersion.HasValue)
            {
                url += string.Format(CultureInfo.InvariantCulture, "&requiredVersion={0}", requiredVersion.Value);
            }

            return url;
        }

        private byte[] Download(string url)
        {
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.Timeout = _timeout;

            if (_proxy != null)
            {
                request.Proxy = _proxy;
            }

            using (var response = request.GetResponse())
            using (var stream = response.GetResponseStream())
            using (var buffer = new MemoryStream())
            {
                stream.CopyTo(buffer);
                return buffer.ToArray();
            }
        }
    }
}
