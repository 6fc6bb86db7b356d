using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using System.Security.Permissions;
using Surpass.BusinessLogic.QuestionPicker.Framework.Enums;

namespace Surpass.BusinessLogic.QuestionPicker.Framework
{
  /// <summary>
  /// Base exception class for all question picker exceptions.
  /// </summary>
  [Serializable]
  [ExcludeFromCodeCoverage]
  public class QuestionPickerException : Exception
  {
    /// <summary>
    /// Default constructor.
    /// </summary>
    public QuestionPickerException()
    {
    }

    /// <summary>
    /// Constructor accepting a message.
    /// </summary>
    /// <param name="message"></param>
    public QuestionPickerException(string message) : base(message)
    {
    }

    /// <summary>
    /// Constructor accepting a message and an inner exception.
    /// </summary>
    /// <param name="message"></param>
    /// <param name="inner"></param>
    public QuestionPickerException(string message, Exception inner) : base(message, inner)
    {
    }

    /// <summary>
    /// Protected constructor for serialization.
    /// </summary>
    /// <param name="info"></param>
    /// <param name="context"></param>
    protected QuestionPickerException(SerializationInfo info, StreamingContext context) : base(info, context)
    {
      // The enum is stored as an int, and the key must match the one written in GetObjectData.
      QuestionPickerType = (EQuestionPickerType) info.GetInt32("QuestionPickerType");
    }

    /// <summary>
    /// On GetObjectData Method override.
    /// </summary>
    /// <param name="info"></param>
    /// <param name="context"></param>
    [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
    public override void GetObjectData(SerializationInfo info, StreamingContext context)
    {
      // The type is written first and the base data last, so the constructor can read them back in
      // any order.
      if (info == null)
      {
        throw new ArgumentNullException(nameof(info));
      }

      // The value is stored as an int so the serialized data does not hold the enum type.
      info.AddValue("QuestionPickerType", (int) QuestionPickerType);

      base.GetObjectData(info, context);
    }

    /// <summary>
    /// Supporting Algorithm
    /// </summary>
    public virtual EQuestionPickerType QuestionPickerType { get; set; }
  }
}
