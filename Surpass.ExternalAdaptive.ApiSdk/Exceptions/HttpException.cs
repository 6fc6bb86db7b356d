using System;
using System.Net;

namespace Surpass.ExternalAdaptive.ApiSdk.Exceptions
{
    /// <summary>
    /// Represents an exception that occured during communication with the external adaptive api.
    /// </summary>
    public class HttpException : Exception
    {
        /// <summary>
        /// Status of the failed call, so callers can branch on it without parsing Message.
        /// </summary>
        public HttpStatusCode StatusCode { get; set; }

        public HttpException(HttpStatusCode statusCode, string message) : base(message)
        {
            StatusCode = statusCode;
        }
    }
}
