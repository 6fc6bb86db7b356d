// A stand-in for the CefSharp browser engine (not served): the resource handler base class the
// secure client's handlers derive from. A handler fills StatusCode, MimeType, ResponseLength,
// Headers and Stream in ProcessRequestAsync and calls the callback; the browser then reads them.
using System;
using System.Collections.Specialized;
using System.IO;

namespace CefSharp
{
    public class ResourceHandler : IResourceHandler
    {
        public ResourceHandler()
        {
            StatusCode = 200;
            StatusText = "OK";
            MimeType = "text/html";
            Headers = new NameValueCollection();
            AutoDisposeStream = false;
        }

        public int StatusCode { get; set; }
        public string StatusText { get; set; }
        public string MimeType { get; set; }
        public string Charset { get; set; }
        public long? ResponseLength { get; set; }
        public NameValueCollection Headers { get; set; }
        public Stream Stream { get; set; }
        public bool AutoDisposeStream { get; set; }
        public string RedirectUrl { get; set; }

        /// <summary>
        /// Starts answering the request. The default answers at once with what the properties hold.
        /// </summary>
        public virtual CefReturnValue ProcessRequestAsync(IRequest request, ICallback callback)
        {
            callback.Continue();
            return CefReturnValue.Continue;
        }

        public virtual void GetResponseHeaders(IResponse response, out long responseLength, out string redirectUrl)
        {
            response.StatusCode = StatusCode;
            response.StatusText = StatusText;
            response.MimeType = MimeType;
            response.Charset = Charset;
            if (Headers != null)
            {
                response.Headers.Add(Headers);
            }

            responseLength = ResponseLength ?? (Stream != null && Stream.CanSeek ? Stream.Length : -1);
            redirectUrl = RedirectUrl;
        }

        public Stream GetResponseStream()
        {
            return Stream;
        }

        public virtual void Cancel()
        {
        }

        public virtual void Dispose()
        {
            if (AutoDisposeStream && Stream != null)
            {
                Stream.Dispose();
                Stream = null;
            }
        }
    }

    /// <summary>
    /// The engine's own handler factory. The client makes it empty (no handler is registered in it),
    /// so it hands no handler out and the request goes on to the request handler or the network.
    /// </summary>
    public class ResourceRequestHandlerFactory : IResourceRequestHandlerFactory
    {
        public ResourceRequestHandlerFactory(System.Collections.Generic.IEqualityComparer<string> comparer = null)
        {
        }

        public virtual bool HasHandlers => false;

        public virtual IResourceRequestHandler GetResourceRequestHandler(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request,
            bool isNavigation, bool isDownload, string requestInitiator, ref bool disableDefaultHandling)
        {
            return null;
        }
    }
}
