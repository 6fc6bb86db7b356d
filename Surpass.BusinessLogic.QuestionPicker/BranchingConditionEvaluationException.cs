using System;
using System.Diagnostics.CodeAnalysis;
using System.Security.Permissions;
using Surpass.BusinessLogic.QuestionPicker.Framework;

namespace Surpass.BusinessLogic.QuestionPicker
{
  /// <summary>
  ///   This exception is thrown whenever a user response compared to a desired response (as expressed by the branching condition / rule) represents
  ///   an invalid operation.
  /// </summary>
  [Serializable]
  [ExcludeFromCodeCoverage]
  public class BranchingConditionEvaluationException : BranchingException
  {
    /// <summary>
    /// Default constructor.
    /// </summary>
    public BranchingConditionEvaluationException()
    {
    }

    /// <summary>
    /// Constructor accepting a message
    /// </summary>
    /// <param name="message"></param>
    public BranchingConditionEvaluationException(string message) : base(message)
    {
    }

    /// <summary>
    /// Constructor accepting a message and iner exception
    /// </summary>
    /// <param name="message"></param>
    /// <param name="inner"></param>
    public BranchingConditionEvaluationException(string message, Exception inner) : base(message, inner)
    {
    }

    /// <summary>
    /// Protected constructor for serialialization.
    /// </summary>
    /// <param name="info"></param>
    /// <param name="context"></param>
    protected BranchingConditionEvaluationException(System.Runtime.Serialization.SerializationInfo info,
      System.Runtime.Serialization.StreamingContext context) : base(info, context)
    {
      // These keys must stay the same as the ones written in GetObjectData, or deserializing
      // fails.
      ItemId = info.GetString("ItemId");
      OriginalCondition = info.GetString("OriginalCondition");
      EvaluatedCondition = info.GetString("EvaluatedCondition");
    }

    /// <summary>
    /// On GetObjectData Method override
    /// </summary>
    /// <param name="info"></param>
    /// <param name="context"></param>
    [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
    public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
    {
      if (info == null)
      {
        throw new ArgumentNullException(nameof(info));
      }

      // The ItemId added here is set by the controller, not by the condition evaluator.
      info.AddValue("ItemId", ItemId);
      info.AddValue("OriginalCondition", OriginalCondition);
      info.AddValue("EvaluatedCondition", EvaluatedCondition);

      base.GetObjectData(info, context);
    }

    /// <summary>
    /// Identifies the item for which the failed evaluation occurred.
    /// </summary>
    public string ItemId { get; set; }
    /// <summary>
    /// The original condition as found in the skinning file.
    /// </summary>
    public string OriginalCondition { get; set; }
    /// <summary>
    /// The modified "C#-like" condition as evaluted by the inner datatable compute method.
    /// </summary>
    public string EvaluatedCondition { get; set; }
  }
}
