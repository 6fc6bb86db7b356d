/*
 * Exception type for the client core that always passes an integer error code to CBaseException.
 * Constructors without an EErrorCodes argument use the application code constant, and the others
 * cast the given enum value.
 */
using Surpass.Common.Errors;
using System;
using Surpass.Common.SecureClient.ConstantsPrivate;

namespace SecureClientCore
{
    public class CCoreException : CBaseException
    {
        public CCoreException()
        : base((int)Constant.ApplicationCode) { }

        public CCoreException(String message)
        : base((int)Constant.ApplicationCode, message) { }

        public CCoreException(String message, Exception innerException)
        : base((int)Constant.ApplicationCode, message, innerException) { }
        public CCoreException(EErrorCodes errorCode)
        : base((int)errorCode) { }

        public CCoreException(String message, EErrorCodes errorCode)
        : base((int)errorCode, message) { }

        public CCoreException(String message, Exception innerException, EErrorCodes errorCode)
        : base((int)errorCode, message, innerException) { }

        /// <summary>
        /// Unlike the message-bearing overloads, this base constructor takes the inner exception
        /// before the code.
        /// </summary>
        public CCoreException(Exception innerException, EErrorCodes errorCode)
        : base(innerException, (int)errorCode) { }
    }

}
