/*
 * Exception carrying only a message, which it hands to the base Exception class.
 */
using System;
using System.Security.Cryptography.X509Certificates;

namespace SecureClientCore.Exceptions
{
    public class CCoreConsoleArgsException : Exception
    {
        public CCoreConsoleArgsException(string message) : base(message)
        {
        }
    }
}
