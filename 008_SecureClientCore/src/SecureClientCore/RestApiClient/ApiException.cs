using System;
using System.Net;
using System.Runtime.Serialization;

namespace SecureClientCore.RestApiClient
{
    /// <summary>
    /// Exception raised when a web method from the given web service returns an HTTP error status
    /// </summary>
    [Serializable]
    public class ApiException : Exception
    {
        /// <summary>
        /// Leaves StatusCode at its default of zero and CustomErrorMessage null.
        /// </summary>
        public ApiException()
        {
        }

        /// <summary>
        /// Sets neither StatusCode nor CustomErrorMessage, so callers wrapping another failure get
        /// a zero status code.
        /// </summary>
        public ApiException(string message, Exception innerException) : base(message, innerException)
        {
        }

        public ApiException(HttpStatusCode statusCode, string customErrorMessage) : base(customErrorMessage)
        {
            StatusCode = statusCode;
            CustomErrorMessage = customErrorMessage;
        }

        /// <summary>
        /// For errors without an HTTP response; StatusCode stays zero.
        /// </summary>
        public ApiException(string customErrorMessage) : base(customErrorMessage)
        {
            CustomErrorMessage = customErrorMessage;
        }

        /// <summary>
        /// Used when serializing and deserializing
        /// </summary>
        protected ApiException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// The status code of the HTTP response
        /// </summary>
        public HttpStatusCode StatusCode { get; private set; }

        /// <summary>
        /// Public setter, so the message can change after construction and differ from Message.
        /// </summary>
        public string CustomErrorMessage { get; set; }
    }
}
