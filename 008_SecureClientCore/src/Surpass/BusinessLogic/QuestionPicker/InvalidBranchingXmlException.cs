/*
 * Marks branching rules XML as invalid. It adds no fields of its own: every constructor just
 * passes through to BranchingException, whose serialization already covers the rules XML.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;

namespace Surpass.BusinessLogic.QuestionPicker
{
    [Serializable]
    [ExcludeFromCodeCoverage]
    public class InvalidBranchingXmlException : BranchingException
    {
        public InvalidBranchingXmlException()
        {
        }

        public InvalidBranchingXmlException(string message) : base(message)
        {
        }

        public InvalidBranchingXmlException(string message, Exception inner)
            : base(message, inner)
        {
        }

        protected InvalidBranchingXmlException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
