/*
 * Exception that holds an HTTP status code beside its message. The code can still be set after
 * construction.
 */
using System;
using System.Net;

namespace Surpass.ExternalAdaptive.ApiSdk.Exceptions
{
    public class HttpException : Exception
    {
        public HttpStatusCode StatusCode { get; set; }

        public HttpException(HttpStatusCode statusCode, string message) : base(message)
        {
            StatusCode = statusCode;
        }
    }
}
