/*
 * Represents a REST API failure as an exception that can carry the HTTP status code and a custom
 * message, which is also passed on as the base Exception message.
 */
using System;
using System.Net;
using System.Runtime.Serialization;

namespace SecureClientCore.RestApiClient
{
    [Serializable]
    public class ApiException : Exception
    {
        public ApiException()
        {
        }

        public ApiException(string message, Exception innerException) : base(message, innerException)
        {
        }

        public ApiException(HttpStatusCode statusCode, string customErrorMessage) : base(customErrorMessage)
        {
            StatusCode = statusCode;
            CustomErrorMessage = customErrorMessage;
        }

        public ApiException(string customErrorMessage) : base(customErrorMessage)
        {
            CustomErrorMessage=customErrorMessage;
        }

        protected ApiException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        /// <summary>
        /// Only the status-code constructor sets this; every other constructor leaves it at
        /// default(HttpStatusCode), which is the numeric value 0.
        /// </summary>
        public HttpStatusCode StatusCode { get; private set; }
        public string CustomErrorMessage { get; set; }
    }
}
