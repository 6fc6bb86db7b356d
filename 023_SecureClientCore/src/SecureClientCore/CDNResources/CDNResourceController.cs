/*
 * Fetches one file from the CDN base URL into a local cache folder and skips the fetch when the
 * file is already cached. DownloadCDNFilesWithReattempt runs DownloadCDNFile up to ten times,
 * pausing three seconds after each failure except the last. DownloadCDNFile builds the URL and
 * local paths and creates the top-level folder. A web client from the injected factory does the
 * transfer. Each failure is logged both inside DownloadCDNFile and in the retry loop, so one
 * failed attempt writes two critical log entries.
 */
using System;
using System.Globalization;
using SecureClientCore.Data.FileStorage;
using SecureClient.Common;
using SecureClientCore.Utility;
using SecureClientCore.Exceptions;


namespace SecureClientCore.CDNResources
{
    public class CDNResourceController : ICDNResourceController
    {
        /// <summary>
        /// The error ids the download failures are logged with.
        /// </summary>
        private static class Constants
        {
            public const int ERROR_CODE_VIDEO_DOWNLOAD_FAIL = (int)EErrorCodes.CCORE_CDN_VIDEODOWNLOAD_ERROR;
            public const int ERROR_CODE_FILE_DOWNLOAD_FAIL = (int)EErrorCodes.CDNFileDownloadFailure;
        }

        readonly IStorage _fileStorage;
        readonly IConstants _constants;
        readonly ILogger _logger;
        readonly IWebClientFactory _webClientFactory;

        public CDNResourceController(IStorage storage, IConstants constants, ILogger logger, IWebClientFactory webClientFactory)
        {
            _fileStorage = storage;
            _constants = constants;
            _logger = logger;
            _webClientFactory = webClientFactory;
        }

        /// <summary>
        /// A null path throws ArgumentNullException inside DownloadCDNFile, and that is caught and
        /// retried like any other error. After the tenth failure (i == 9), only the last error
        /// message is passed on, in a CCoreException.
        /// </summary>
        public void DownloadCDNFilesWithReattempt(string relativePayloadPath)
        {
            for (int i = 0; i < 10; i++)
            {
                try
                {
                    DownloadCDNFile(relativePayloadPath);
                    break;
                }
                catch (Exception ex)
                {
                    _logger.LogCriticalError($"Error while SecureClientCore -> CDNResourceController -> DownloadCDNFilesWithReattempt : Error Message : {ex.Message}",
                        "SecureClientCore -> CDNResourceController -> DownloadCDNFilesWithReattempt", "CDN video file downloading failed.", Constants.ERROR_CODE_VIDEO_DOWNLOAD_FAIL);
                    if (i == 10 - 1)
                    {
                        throw new CCoreException(ex.Message, EErrorCodes.CCORE_CDN_VIDEODOWNLOAD_ERROR);
                    }
                    else
                    {
                        // Sleeps only between attempts, so at most nine pauses, 27 seconds in all,
                        // come before the final throw.
                        System.Threading.Thread.Sleep(3000);
                    }
                }
            }
        }
        private void DownloadCDNFile(string relativePayloadPath)
        {
            string csDnRelativepath = null;
            string csLocalCDNResourcePath = null;
            string csDnFilename = null;

            if (relativePayloadPath == null)
            {
                throw new ArgumentNullException(nameof(relativePayloadPath));
            }

            try
            {
                // Plain concatenation: CQT_CDN_URL must end with a separator unless
                // relativePayloadPath starts with one.
                string csDnCompleteUrl = string.Format(CultureInfo.CurrentCulture, "{0}{1}", _constants.CQT_CDN_URL, relativePayloadPath);
                bool directoryExists;

                // Only the first segment becomes a folder. For "abc/video.mp4" the folder is
                // LOCAL_CDN_RESOURCE_PATH + "abc", and the file keeps the full relative path.
                // Deeper segments, as in "a/b/c.mp4", get no folder created here.
                csDnRelativepath = relativePayloadPath.Split("/".ToCharArray())[0];
                csLocalCDNResourcePath = _constants.LOCAL_CDN_RESOURCE_PATH + csDnRelativepath;
                csDnFilename = string.Format(CultureInfo.CurrentCulture, "{0}{1}", _constants.LOCAL_CDN_RESOURCE_PATH, relativePayloadPath);

                directoryExists = _fileStorage.DirectoryExists(csLocalCDNResourcePath);

                if (!directoryExists)
                {
                    _fileStorage.CreateDirectory(csLocalCDNResourcePath);
                }

                // Any file already at that path counts as downloaded, and its contents are not
                // checked.
                if (!_fileStorage.FileExists(csDnFilename))
                {
                    DownloadFile(csDnCompleteUrl, csDnFilename);
                }
            }
            catch (Exception ex)
            {
                _logger.LogCriticalError("Error in SecureClientCore -> CCDNResourceController -> OnCacheUpdateErrorReceived : Message : " + ex.Message,
                    "SecureClientCore -> CCDNResourceController -> OnCacheUpdateErrorReceived", "CDN file downloading failed.", Constants.ERROR_CODE_FILE_DOWNLOAD_FAIL);
                // Rethrowing keeps the stack and lets the retry loop see the failure and try
                // again.
                throw;
            }
        }

        private void DownloadFile(string fileUrl, string filePath)
        {
            // The using block disposes the client after every transfer, including one where
            // DownloadFile throws.
            using (IWebClient webClient = _webClientFactory.Build())
            {
                webClient.DownloadFile(fileUrl, filePath);
            }
        }
    }
}
