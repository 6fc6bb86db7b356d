/*
 * Defines the exception type the updater raises for its own failures. It has the usual constructor
 * set, and the protected serialization constructor goes with the Serializable attribute.
 */
using System;
using System.Runtime.Serialization;

namespace ZALNOLIA.Updater
{
    [Serializable]
    public class CUpdateException : Exception
    {
        public CUpdateException() : base()
        {

        }

        public CUpdateException(string message) : base(message)
        {

        }

        public CUpdateException(string message, Exception innerException) : base(message, innerException)
        {

        }

        protected CUpdateException(System.Runtime.Serialization.SerializationInfo serializationInfo, StreamingContext streamingContext)
            : base(serializationInfo, streamingContext)
        {

        }
    }
}
