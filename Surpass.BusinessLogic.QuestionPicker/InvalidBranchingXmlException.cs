using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;

namespace Surpass.BusinessLogic.QuestionPicker
{
  /// <summary>
  /// Branching exception for branching XML that fails to load; it adds no fields of its own.
  /// </summary>
  [Serializable]
  [ExcludeFromCodeCoverage]
  public class InvalidBranchingXmlException : BranchingException
  {
    /// <summary>
    ///   Exception that occurs if there is an error trying to extract the BranchingSree
    /// </summary>
    public InvalidBranchingXmlException()
    {
    }

    /// <summary>
    ///   Constructor accepting a message
    /// </summary>
    /// <param name="message"></param>
    public InvalidBranchingXmlException(string message) : base(message)
    {
    }

    /// <summary>
    ///   Constructor accepting a message and inner exception
    /// </summary>
    /// <param name="message"></param>
    /// <param name="inner"></param>
    public InvalidBranchingXmlException(string message, Exception inner) : base(message, inner)
    {
    }

    /// <summary>
    ///   Protected constructor for serialialization.
    /// </summary>
    /// <param name="info"></param>
    /// <param name="context"></param>
    protected InvalidBranchingXmlException(SerializationInfo info, StreamingContext context) : base(info, context)
    {
    }
  }
}
