/*
 * Exception type offering the three standard constructors: none, message only, and message with
 * inner exception.
 */
using System;

namespace SecureClientCore
{
    public class CCoreDecryptException : Exception
    {
        public CCoreDecryptException() { }
        public CCoreDecryptException(string message) : base(message) { }
        public CCoreDecryptException(string message, Exception inner) : base(message, inner) { }
    }

}
