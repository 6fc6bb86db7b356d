/*
 * Exception that carries only a message and adds no fields of its own.
 */
using System;
using SecureClient.Common;

namespace SecureClientCore.Exceptions
{
    public class CCoreConsoleArgsException : Exception
    {
        public CCoreConsoleArgsException(string message) : base(message)
        { }
    }
}
