// A stand-in for the CefSharp browser engine (not served): the request, post data and response objects
// the stand-in control hands to the client's handlers.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Text;
using System.Threading;

namespace CefSharp
{
    public class Request : IRequest
    {
        private static long _lastIdentifier;

        public Request()
        {
            Identifier = (ulong)Interlocked.Increment(ref _lastIdentifier);
            Method = "GET";
            Headers = new NameValueCollection();
        }

        public Request(string url, string method = "GET", string referrerUrl = null) : this()
        {
            Url = url;
            Method = method;
            ReferrerUrl = referrerUrl;
        }

        public ulong Identifier { get; }
        public string Url { get; set; }
        public string Method { get; set; }
        public string ReferrerUrl { get; }
        public NameValueCollection Headers { get; set; }
        public IPostData PostData { get; set; }

        public string GetCharSet()
        {
            string contentType = Headers?["Content-Type"];
            if (string.IsNullOrEmpty(contentType))
            {
                return null;
            }

            foreach (string part in contentType.Split(';'))
            {
                string trimmed = part.Trim();
                if (trimmed.StartsWith("charset=", StringComparison.OrdinalIgnoreCase))
                {
                    return trimmed.Substring("charset=".Length).Trim('"');
                }
            }

            return null;
        }
    }

    public class PostData : IPostData
    {
        public IList<IPostDataElement> Elements { get; } = new List<IPostDataElement>();

        public void AddData(string data, Encoding encoding = null)
        {
            Elements.Add(new PostDataElement { Bytes = (encoding ?? Encoding.UTF8).GetBytes(data ?? string.Empty) });
        }
    }

    public class PostDataElement : IPostDataElement
    {
        private byte[] _bytes;
        private string _file;

        public PostDataElementType Type { get; private set; }

        public byte[] Bytes
        {
            get => _bytes;
            set { _bytes = value; _file = null; Type = value == null ? PostDataElementType.Empty : PostDataElementType.Bytes; }
        }

        public string File
        {
            get => _file;
            set { _file = value; _bytes = null; Type = value == null ? PostDataElementType.Empty : PostDataElementType.File; }
        }
    }

    public static class PostDataExtensions
    {
        /// <summary>
        /// The text of a post data element, decoded with the request's charset (UTF-8 when none is given).
        /// </summary>
        public static string GetBody(this IPostDataElement element, string charSet = null)
        {
            if (element == null)
            {
                throw new ArgumentNullException(nameof(element));
            }

            if (element.Type != PostDataElementType.Bytes || element.Bytes == null)
            {
                return string.Empty;
            }

            Encoding encoding = Encoding.UTF8;
            if (!string.IsNullOrEmpty(charSet))
            {
                try
                {
                    encoding = Encoding.GetEncoding(charSet);
                }
                catch (ArgumentException)
                {
                }
            }

            return encoding.GetString(element.Bytes);
        }
    }

    public class Response : IResponse
    {
        public int StatusCode { get; set; }
        public string StatusText { get; set; }
        public string MimeType { get; set; }
        public string Charset { get; set; }
        public NameValueCollection Headers { get; set; } = new NameValueCollection();
    }
}
