/*
 * Serves browser requests from a local folder by mapping the URL path onto the configured local
 * resource path and returning the file's bytes. ProcessRequestAsync returns ContinueAsync at once,
 * and a thread-pool task does the work. That task rejects any path that resolves outside the base
 * folder, buffers the whole file in memory, then sets length, MIME type and status 200. On any
 * failure it logs the exception and sets 404. In every case it calls callback.Continue.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using System.Web;
using CefSharp;
using MimeTypes;
using SecureClientCore.Logging;
using SecureClientCore.Utility;

namespace ZALNOLIA.Surpass.SecureClient.ChromiumHandlers
{
    public class CDNContentRequestHandler : ResourceHandler
    {
        private static readonly IConstantsFactory ConstantsFactory = new CConstantsFactory();

        public override CefReturnValue ProcessRequestAsync(IRequest request, ICallback callback)
        {
            // The work runs off the calling thread. The matching ContinueAsync return tells CEF to
            // wait until callback.Continue is called.
            Task.Run(() =>
            {
                // The callback is disposed only after Continue has run at the end of this block.
                using (callback)
                {
                    try
                    {
                        string path = string.Empty;
                        Uri url = new Uri(request.Url);

                        string basePath = ConstantsFactory.GetConstants().LOCAL_CDN_RESOURCE_PATH;
                        // AbsolutePath already begins with '/', so it is appended to the base
                        // without a separator. For example, "/js/a%20b.js" becomes basePath +
                        // "/js/a b.js".
                        path = basePath + HttpUtility.UrlDecode(url.AbsolutePath);

                        // Adding a trailing separator before resolving means a sibling folder
                        // sharing the prefix does not pass the check. For example, base "C:\cdn"
                        // gives "C:\cdn\", which "C:\cdn2\x.js" does not start with.
                        string baseDirectory = Path.GetFullPath(basePath + Path.DirectorySeparatorChar);
                        if (!Path.GetFullPath(path).StartsWith(baseDirectory, StringComparison.OrdinalIgnoreCase))
                        {
                            throw new UnauthorizedAccessException("Requested resource is outside the resource folder.");
                        }

                        // The whole file is buffered first so that ResponseLength is known before
                        // the stream is handed over.
                        MemoryStream memoryStream = new MemoryStream();
                        using (FileStream fileStream = File.OpenRead(path))
                        {
                            fileStream.CopyTo(memoryStream);
                        }
                        memoryStream.Position = 0;

                        string decodedPath = HttpUtility.UrlDecode(url.AbsolutePath);

                        ResponseLength = memoryStream.Length;
                        MimeType = MimeTypeMap.GetMimeType(Path.GetExtension(decodedPath));
                        StatusCode = 200;
                        Stream = memoryStream;
                    }
                    catch (DirectoryNotFoundException exception)
                    {
                        // Any exception, including the rejection above or a missing file, ends as
                        // a logged 404.
                        Logger.GetInstance().LogException(exception, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                        StatusCode = 404;
                    }
                    catch (Exception exception)
                    {
                        Logger.GetInstance().LogException(exception, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                        StatusCode = 404;
                    }

                    // Continue runs on both the success and the failure path, so the request is
                    // always released.
                    callback.Continue();
                }
            });

            return CefReturnValue.ContinueAsync;
        }
    }
}
