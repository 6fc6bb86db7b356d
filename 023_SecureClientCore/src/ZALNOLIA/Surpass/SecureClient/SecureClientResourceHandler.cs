/*
 * Serves local files to an embedded CefSharp browser instead of fetching from the network. Each
 * request URL is mapped to a file path, which must resolve under the application's base directory.
 * The file is read into memory and returned with a MIME type taken from its extension. Errors
 * become 404 or 500 responses.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Web;
using CefSharp;
using MimeTypes;
using SecureClientCore.Logging;

namespace ZALNOLIA.Surpass.SecureClient
{
    public class SecureClientResourceHandler : ResourceHandler
    {
        #region Public Constructors

        #endregion

        #region Public Methods and Operators

        public override CefReturnValue ProcessRequestAsync(IRequest request, ICallback callback)
        {
            // The file is read on a pool thread, and the response comes back later through the
            // callback.
            Task.Run(() =>
            {
                using (callback)
                {
                    try
                    {
                        string url = string.Empty;
                        var uri = new Uri(request.Url);
                        if (request.Url.ToLower().Contains(@"sec://app-media/"))
                        {
                           url = AppDomain.CurrentDomain.BaseDirectory + @"SecureClient\Dependencies\NextGen\Media\" + HttpUtility.UrlDecode(uri.AbsolutePath).TrimStart('/');
                        }
                        else if (request.Url.Contains(@"https") || request.Url.Contains(@"http"))
                        {
                            // Any URL that contains "http" anywhere, matched case-sensitively,
                            // gets a 404.
                            throw new DirectoryNotFoundException();
                        }
                        else
                        {
                            url = HttpUtility.UrlDecode(uri.AbsolutePath);
                        }

                        // GetFullPath collapses ".." segments, so a path that lands outside the
                        // base directory gets a 404 before any file is opened.
                        if (!Path.GetFullPath(url).StartsWith(AppDomain.CurrentDomain.BaseDirectory, StringComparison.OrdinalIgnoreCase))
                        {
                            throw new DirectoryNotFoundException();
                        }

                        var stream = new MemoryStream();
                        // A missing file throws FileNotFoundException, which falls to the general
                        // catch and gives a 500.
                        using (var fs = File.OpenRead(url))
                        {
                            fs.CopyTo(stream);
                        }

                        // reset the stream position
                        stream.Position = 0;

                        // set the resource data with additional information
                        ResponseLength = stream.Length;
                        MimeType = MimeTypeMap.GetMimeType(Path.GetExtension(url));
                        StatusCode = (int) System.Net.HttpStatusCode.OK;
                        Stream = stream;
                    }
                    catch (DirectoryNotFoundException ex)
                    {
                        Logger.GetInstance()
                            .LogException(ex, "SecureClientResourceHandler", "ProcessRequestAsync", 279);
                        StatusCode = (int) System.Net.HttpStatusCode.NotFound;
                    }
                    catch (Exception exp)
                    {
                        Logger.GetInstance()
                            .LogException(exp, "SecureClientResourceHandler", "ProcessRequestAsync", 118);
                        StatusCode = (int) System.Net.HttpStatusCode.InternalServerError;
                    }

                    // This runs after success or after either catch.
                    callback.Continue();
                }
            });

            return CefReturnValue.ContinueAsync;
        }

        #endregion
    }
}
