/*
 * Signals that the XML giving branching rules is invalid. It adds no state of its own, so
 * BranchingRulesXml and the Branching picker type come from the base class.
 */
namespace Surpass.BusinessLogic.QuestionPicker
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.Serialization;
    using System.Security.Permissions;

    /// <summary>
    /// Exception is thrown if the xml used to specify branching rules is invalid.
    /// </summary>
    [ExcludeFromCodeCoverage]
    [Serializable]
    public class InvalidBranchingXmlException : BranchingException
    {
        public InvalidBranchingXmlException() : base()
        {
        }

        public InvalidBranchingXmlException(string message) : base(message)
        {
        }

        public InvalidBranchingXmlException(string message, System.Exception inner) : base(message, inner)
        {
        }

        /// <summary>
        /// There is nothing extra to restore here, since the base constructor reads
        /// BranchingRulesXml.
        /// </summary>
        protected InvalidBranchingXmlException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
