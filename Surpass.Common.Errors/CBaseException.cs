using System;

namespace Surpass.Common.Errors
{
    /// <summary>
    /// Base class for exceptions carrying an error code
    /// </summary>
    public abstract class CBaseException : Exception, IBaseException
    {
        /// <summary>
        /// Static and shared by every exception type. It must be replaced before exceptions are
        /// built, because messages are resolved in the constructors, not when Message is read.
        /// </summary>
        public static IErrorLookup ErrorLookup { get; set; } = new CDummyErrorLookup();

        /// <summary>
        /// The message is fixed here at construction from the lookup current at that moment.
        /// </summary>
        protected CBaseException(string languageCode, int errorCode, params object[] list) :
            base(ErrorLookup.GetErrorMessage(languageCode, errorCode, list))
        {
            this.ErrorCode = errorCode;
        }

        /// <summary>
        /// Constructor with limbo flag and argument list
        /// </summary>
        /// <param name="errorCode"> Error code </param>
        protected CBaseException(bool nonLimboException, int errorCode, params object[] list) :
            base(ErrorLookup.GetErrorMessage(string.Empty, errorCode, list))
        {
            this.NonLimboException = nonLimboException;
            this.ErrorCode = errorCode;
        }

        /// <summary>
        /// Constructor with argument list
        /// </summary>
        /// <param name="errorCode"> Error code </param>
        protected CBaseException(int errorCode, params object[] list) :
            base(ErrorLookup.GetErrorMessage(string.Empty, errorCode, list))
        {
            this.ErrorCode = errorCode;
        }

        /// <summary>
        /// Constructor with inner exception
        /// </summary>
        /// <param name="innerException">Inner exception</param>
        /// <param name="errorCode">Error code</param>
        protected CBaseException(Exception innerException, int errorCode) :
            base(ErrorLookup.GetErrorMessage(string.Empty, errorCode, innerException != null ? innerException.Message : string.Empty), innerException)
        {
            this.ErrorCode = errorCode;
        }

        /// <summary>
        /// Constructor with error code only
        /// </summary>
        /// <param name="errorCode"> error code </param>
        protected CBaseException(int errorCode) : base(ErrorLookup.GetErrorMessage(errorCode))
        {
            this.ErrorCode = errorCode;
        }

        /// <summary>
        /// Constructor with error code and message
        /// </summary>
        /// <param name="errorCode"> error code </param>
        /// <param name="message"> exception message </param>
        protected CBaseException(int errorCode, String message) : base(message)
        {
            this.ErrorCode = errorCode;
        }

        /// <summary>
        /// Constructor with error code, message and exception
        /// </summary>
        /// <param name="errorCode"> error code </param>
        /// <param name="message"> exception message </param>
        /// <param name="innerException"> inner exception </param>
        protected CBaseException(int errorCode, String message, Exception innerException) : base(message, innerException)
        {
            this.ErrorCode = errorCode;
        }

        public int ErrorCode { get; }


        /// <summary>
        /// True if we don't really want to include as an exception, a bit of a hack, used currently for tracing raising false exceptions
        /// This is here because CBaseException is common
        /// </summary>
        public bool NonLimboException { get; }

    }
}
