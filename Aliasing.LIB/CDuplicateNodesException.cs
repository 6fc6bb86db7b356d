using System;

namespace Aliasing.LIB
{
    /// <summary>
    /// Exception that is thrown when a duplicate item could not be added to a collection as it already exists.
    /// </summary>
    [Serializable]
    public class CDuplicateNodesException : Exception
    {
        public CDuplicateNodesException()
        { }

        public CDuplicateNodesException(string message) : base(message)
        { }

        public CDuplicateNodesException(string message, Exception innerException) : base(message, innerException)
        { }

        /// <summary>
        /// Serialization constructor, required so the exception keeps its data when serialized with
        /// [Serializable].
        /// </summary>
        protected CDuplicateNodesException(
            System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        { }
    }
}
