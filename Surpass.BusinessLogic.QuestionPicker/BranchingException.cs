using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using System.Security.Permissions;
using Surpass.BusinessLogic.QuestionPicker.Branching.Utility;
using Surpass.BusinessLogic.QuestionPicker.Framework;
using Surpass.BusinessLogic.QuestionPicker.Framework.Enums;

namespace Surpass.BusinessLogic.QuestionPicker
{
  /// <summary>
  /// Base exception class for all Branching excetpions.
  /// </summary>
  [Serializable]
  [ExcludeFromCodeCoverage]
  public class BranchingException : QuestionPickerException
  {
    /// <summary>
    /// Default constructor.
    /// </summary>
    public BranchingException()
    {
    }

    /// <summary>
    /// Constructor accepting a message.
    /// </summary>
    /// <param name="message"></param>
    public BranchingException(string message) : base(message)
    {
    }

    /// <summary>
    /// Constructor accepting a message and an inner exception.
    /// </summary>
    /// <param name="message"></param>
    /// <param name="inner"></param>
    public BranchingException(string message, Exception inner) : base(message, inner)
    {
    }

    /// <summary>
    /// Protected constructor for serialization.
    /// </summary>
    /// <param name="info"></param>
    /// <param name="context"></param>
    protected BranchingException(SerializationInfo info, StreamingContext context) : base(info, context)
    {
      // This may read back null; the key must match the one GetObjectData writes.
      BranchingRulesXml = info.GetString("BranchingRulesXml");
    }

    /// <summary>
    /// On GetObjectData Method override.
    /// </summary>
    /// <param name="info"></param>
    /// <param name="context"></param>
    [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
    public override void GetObjectData(SerializationInfo info, StreamingContext context)
    {
      if (info == null)
      {
        throw new ArgumentNullException(nameof(info));
      }

      info.AddValue("BranchingRulesXml", BranchingRulesXml);

      base.GetObjectData(info, context);
    }

    /// <summary>
    /// Branching Rules Xml (If serialization or deserialization fails, this value will be null.
    /// </summary>
    public string BranchingRulesXml { get; set; }
    /// <summary>
    /// Supporting Algorithm
    /// </summary>
    public override EQuestionPickerType QuestionPickerType
    {
      // The type is always Branching; the setter does nothing, so the value restored from
      // serialized data is ignored.
      get { return EQuestionPickerType.Branching; }
      set { }
    }
  }
}
