using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace Surpass.BusinessLogic.QuestionPicker
{
  /// <summary>
  ///   Invalid condition within skinning section
  /// </summary>
  [Serializable]
  [ExcludeFromCodeCoverage]
  public class InvalidBranchingConditionException : BranchingException
  {
    /// <summary>
    /// Constructor just initializes the base exception.
    /// </summary>
    public InvalidBranchingConditionException()
    {
    }

    /// <summary>
    /// Constructor for passing in a message to the base to be displayed.
    /// </summary>
    /// <param name="message"></param>
    public InvalidBranchingConditionException(string message) : base(message)
    {
    }

    /// <summary>
    /// Constructor for passing in a message to the base exception to be displayed as well as an 
    /// inner exception.
    /// </summary>
    /// <param name="message"></param>
    /// <param name="inner"></param>
    public InvalidBranchingConditionException(string message, Exception inner) : base(message, inner)
    {
    }

    /// <summary>
    /// Constructor for deserializing the exception.
    /// </summary>
    /// <param name="info"></param>
    /// <param name="context"></param>
    protected InvalidBranchingConditionException(SerializationInfo info, StreamingContext context) : base(info, context)
    {
      // These two keys must match the ones GetObjectData writes below.
      ItemId = info.GetString("ItemId");
      Condition = info.GetString("Condition");
    }

    /// <summary>
    /// Condition found in the branching rules.
    /// </summary>
    public string Condition { get; set; }
    /// <summary>
    /// ItemId for the instance of the Condition.
    /// </summary>
    public string ItemId { get; set; }

    /// <summary>
    /// Adds the item id and condition to the message, so logs show which rule was invalid.
    /// </summary>
    public override string Message => $"{base.Message} ItemId={ItemId}, Condition={Condition}";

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

      // ItemId and Condition are written before the base data, which adds BranchingRulesXml and
      // the picker type.
      info.AddValue("ItemId", ItemId);
      info.AddValue("Condition", Condition);
      base.GetObjectData(info, context);
    }
  }
}
