/*
 * Core exception type that always passes an integer error code to CBaseException. The constructors
 * without an error code use code 54, and the EErrorCodes overloads cast the enum to int.
 */
using Surpass.Common.Errors;
using System;

namespace SecureClientCore
{
    public class CCoreException : CBaseException
    {
        private const int DefaultErrorCode = 54;

        public CCoreException() : base(DefaultErrorCode)
        {
        }

        public CCoreException(string message) : base(DefaultErrorCode, message)
        {
        }

        public CCoreException(string message, Exception innerException) : base(DefaultErrorCode, message, innerException)
        {
        }

        public CCoreException(EErrorCodes errorCode) : base((int)errorCode)
        {
        }

        public CCoreException(string message, EErrorCodes errorCode) : base((int)errorCode, message)
        {
        }

        public CCoreException(string message, Exception innerException, EErrorCodes errorCode) : base((int)errorCode, message, innerException)
        {
        }

        /// <summary>
        /// The base constructor takes the inner exception first and the code second, which is the
        /// reverse of the other overloads.
        /// </summary>
        public CCoreException(Exception innerException, EErrorCodes errorCode) : base(innerException, (int)errorCode)
        {
        }
    }
}
