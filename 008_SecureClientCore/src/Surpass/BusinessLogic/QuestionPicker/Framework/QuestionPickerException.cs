using Surpass.BusinessLogic.QuestionPicker.Framework.Enums;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace Surpass.BusinessLogic.QuestionPicker.Framework
{
    /// <summary>
    ///     Represents an exception from a question picker,.
    /// </summary>
    [Serializable]
    [ExcludeFromCodeCoverage]
    public class QuestionPickerException : Exception
    {
        /// <summary>
        ///     Initializes a new instance of the QuestionPickerException.
        /// </summary>
        public QuestionPickerException()
        {
        }

        /// <summary>
        ///     Initializes a new instance of the QuestionPickerException.
        /// </summary>
        /// <param name="message">Error message</param>
        public QuestionPickerException(string message) : base(message)
        {
        }

        /// <summary>
        ///     Initializes a new instance of the QuestionPickerException.
        /// </summary>
        /// <param name="message">Error message</param>
        /// <param name="inner">Inner exception</param>
        public QuestionPickerException(string message, Exception inner) : base(message, inner)
        {
        }

        /// <summary>
        ///     Initializes a new instance of the QuestionPickerException.
        /// </summary>
        /// <param name="info">Serialization info</param>
        /// <param name="context">Streaming context</param>
        protected QuestionPickerException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            // Reads the value written by GetObjectData under the same key. It is stored as an int,
            // so the enum round-trips by its numeric value.
            QuestionPickerType = (EQuestionPickerType)info.GetInt32("QuestionPickerType");
        }

        /// <summary>
        ///     Gets or sets the question picker type.
        /// </summary>
        public virtual EQuestionPickerType QuestionPickerType
        {
            // No constructor sets this, so it holds the enum's zero value unless assigned.
            get; set;
        }

        [SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info == null)
            {
                throw new ArgumentNullException("info");
            }
            // The key must match the one read by the serialization constructor.
            info.AddValue("QuestionPickerType", (int)QuestionPickerType);

            base.GetObjectData(info, context);
        }
    }
}
