using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using System.Security.Permissions;
using Surpass.BusinessLogic.QuestionPicker.Framework.Enums;

namespace Surpass.BusinessLogic.QuestionPicker.Framework
{
    /// <summary>
    /// Represents an exception that is thrown interfacing and executing various question picker logic.
    /// </summary>
    [Serializable]
    [ExcludeFromCodeCoverage]
    public class QuestionPickerException : Exception
    {
        /// <summary>
        /// Initialises a new instance of the <see cref="QuestionPickerException"/> class.
        /// </summary>
        public QuestionPickerException() { }

        /// <summary>
        /// Initialises a new instance of the <see cref="QuestionPickerException"/> class for the 
        /// given message.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        public QuestionPickerException(string message)
            : base(message) { }

        /// <summary>
        /// Initialises a new instance of the <see cref="QuestionPickerException"/> for the given 
        /// message and inner Exception instance.
        /// </summary>
        /// <param name="message">The error message that explains the reason for the exception.</param>
        /// <param name="inner">The exception that is the cause of the current exception. If the inner
        /// parameter is not null, the current exception is raised in a catch block that handles the inner
        /// exception.</param>
        public QuestionPickerException(string message, Exception inner)
            : base(message, inner) { }

        /// <summary>
        /// Initialises a new instance of the <see cref="QuestionPickerException"/> class with serialized data.
        /// </summary>
        /// <param name="info">The System.Runtime.Serialization.SerializationInfo that holds
        /// the serialized object data about the exception being thrown.</param>
        /// <param name="context">The System.Runtime.Serialization.StreamingContext that
        /// contains contextual information about the source or destination.</param>
        protected QuestionPickerException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // Reads the integer written by GetObjectData under the same key. The key must match on
            // both sides, and enum numeric values must stay stable or restored exceptions carry
            // the wrong picker type.
            QuestionPickerType = (EQuestionPickerType)info.GetInt32("QuestionPickerType");
        }

        #region ISerializable overrides
        /// <summary>
        /// Sets the System.Runtime.Serialization.SerializationInfo with information about
        /// the exception.
        /// </summary>
        /// <param name="info">The System.Runtime.Serialization.SerializationInfo that holds
        /// the serialized object data about the exception being thrown.</param>
        /// <param name="context">The System.Runtime.Serialization.StreamingContext that
        /// contains contextual information about the source or destination.</param>
        /// <exception cref="ArgumentNullException">The info parameter is a null reference.</exception>
        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Checked explicitly so the documented ArgumentNullException is raised before any
            // value is written.
            if (info == null)
            {
                throw new ArgumentNullException(nameof(info));
            }

            // The enum is stored as its integer value under the key the serialisation constructor
            // reads. The base data is added afterwards, and both are needed to restore the
            // exception.
            info.AddValue("QuestionPickerType", (int)QuestionPickerType);

            base.GetObjectData(info, context);
        }
        #endregion

        /// <summary>
        /// Gets/sets the associated <see cref="EQuestionPickerType"/> associated with this exception.
        /// </summary>
        public virtual EQuestionPickerType QuestionPickerType { get; set; }
    }
}
