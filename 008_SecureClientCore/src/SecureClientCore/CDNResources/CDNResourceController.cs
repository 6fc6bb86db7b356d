/*
 * Fetches a payload from the CDN into a local cache by appending the same relative path to a
 * remote root and a local root. DownloadCDNFilesWithReattempt wraps the private download in a
 * retry loop that logs each failure and waits 600 ms. The download ensures the cache folder exists
 * and calls a newly built web client only when the file is not already on disk.
 */
using System;
using System.Linq;
using SecureClient.Common;
using SecureClientCore.Data.FileStorage;
using SecureClientCore.Utility;

namespace SecureClientCore.CDNResources
{
    public class CDNResourceController : ICDNResourceController
    {
        private readonly IStorage _fileStorage;
        private readonly IConstants _constants;
        private readonly ILogger _logger;
        private readonly IWebClientFactory _webClientFactory;

        public CDNResourceController(IStorage storage, IConstants constants, ILogger logger, IWebClientFactory webClientFactory)
        {
            _fileStorage = storage;
            _constants = constants;
            _logger = logger;
            _webClientFactory = webClientFactory;
        }

        public void DownloadCDNFilesWithReattempt(string relativePayloadPath)
        {
            for (int i = 0; i < 3; i++)
            {
                try
                {
                    DownloadCDNFiles(relativePayloadPath);
                    break;
                }
                catch (Exception ex)
                {
                    var message = $"COREWARN: DownloadCDNFiles: Fetch from CDN failed, Exception: {ex.Message}";
                    _logger.LogCriticalError(message, "CDNResourceController", "DownloadCDNFilesWithReattempt");

                    System.Threading.Thread.Sleep(600);
                    // Each failure advances i twice, here and in the for header. Failures at i=0
                    // and then i=2 bring i to 3, so the CCoreException follows the second failed
                    // attempt.
                    i++;

                    if (i == 3)
                    {
                        throw new CCoreException(ex.Message, EErrorCodes.ERR_CDN_FILE_DOWNLOAD_FAIL);
                    }
                    continue;
                }
            }
        }

        private void DownloadCDNFiles(string relativePayloadPath)
        {
            // This throws before the inner try, so it is not logged here, but the retry loop still
            // catches it and reports it as a CDN download failure.
            if (relativePayloadPath == null)
            {
                throw new ArgumentNullException(nameof(relativePayloadPath));
            }

            try
            {
                string cdnUri = string.Format("{0}{1}",
                _constants.CQT_CDN_URL,
                relativePayloadPath);

                // For "pkg/a/b.pdf" this gives "pkg", so the cache folder is the local root plus
                // "pkg", while localPath is the root plus the full "pkg/a/b.pdf".
                string fileName = relativePayloadPath.Split('/')[0];
                string cacheFolder = _constants.LOCAL_CDN_RESOURCE_PATH + fileName;
                string localPath = string.Format("{0}{1}",
                _constants.LOCAL_CDN_RESOURCE_PATH,
                relativePayloadPath);

                if (!_fileStorage.DirectoryExists(cacheFolder))
                {
                    _fileStorage.CreateDirectory(cacheFolder);
                }

                if (!_fileStorage.FileExists(localPath))
                {
                    DownloadStream(cdnUri, localPath);
                }
            }
            catch (Exception ex)
            {
                _logger.LogCriticalError("COREWARN: DownloadCDNFiles: CDN fetch exception: " + ex.Message, "CDNResourceController", "DownloadCDNFiles");
                // Rethrowing keeps the original stack and lets the retry loop count the failure.
                throw;
            }
        }

        private void DownloadStream(string cdnUri, string localPath)
        {
            using(IWebClient webClient = _webClientFactory.Build())
            {
                webClient.DownloadFile(cdnUri, localPath);
            }
        }
    }
}
