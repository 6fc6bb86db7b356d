using System;

namespace Aliasing.LIB
{
    /// <summary>
    /// Exception that is thrown when a Keyword element could not be found or was otherwise invalid.
    /// </summary>
    [Serializable]
    public class CMissingKeywordException : Exception
    {
        public CMissingKeywordException()
        { }

        public CMissingKeywordException(string message) : base(message)
        { }

        public CMissingKeywordException(string message, Exception innerException) : base(message, innerException)
        { }

        /// <summary>
        /// Serialization constructor, required so the exception keeps its data when serialized with
        /// [Serializable].
        /// </summary>
        protected CMissingKeywordException(
            System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        { }
    }
}
