namespace Surpass.BusinessLogic.QuestionPicker
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.Serialization;
    using System.Security.Permissions;

    /// <summary>
    /// Exception thrown when a branching condition is invalid.
    /// </summary>
    [ExcludeFromCodeCoverage]
    [Serializable]
    public class InvalidBranchingConditionException : BranchingException
    {
        /// <summary>Initializes a new instance of the <see cref="InvalidBranchingConditionException" /> class.</summary>
        public InvalidBranchingConditionException()
            : base()
        {
        }

        /// <summary>Initializes a new instance of the <see cref="InvalidBranchingConditionException" /> class.</summary>
        /// <param name="message">The message.</param>
        public InvalidBranchingConditionException(string message)
            : base(message)
        {
        }

        /// <summary>Initializes a new instance of the <see cref="InvalidBranchingConditionException" /> class.</summary>
        /// <param name="message">The message.</param>
        /// <param name="inner">The inner.</param>
        public InvalidBranchingConditionException(string message, System.Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>
        /// Restores ItemId and Condition under the keys GetObjectData writes. BranchingRulesXml is
        /// already restored by the base constructor.
        /// </summary>
        protected InvalidBranchingConditionException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            this.ItemId = info.GetString("ItemId");
            this.Condition = info.GetString("Condition");
        }

        /// <summary>
        /// Gets or sets the condition.
        /// </summary>
        /// <value>
        /// The condition.
        /// </value>
        public string Condition { get; set; }

        /// <summary>
        /// Gets or sets a unique item identifier.
        /// </summary>
        /// <value>
        /// The item identifier.
        /// </value>
        public string ItemId { get; set; }

        /// <summary>
        /// Gets a message that describes the current exception.
        /// </summary>
        /// <value>
        /// The message.
        /// </value>
        public override string Message
        {
            // Format placeholders are out of argument order: {2} is Condition and {1} is ItemId.
            // For example, base message "Bad.", item "q7" and condition "x>1" give "Bad. Could not
            // evaluate condition 'x>1' for item id 'q7'." Null values print as empty.
            get
            {
                string displayMessage = string.Format(
                    "{0} Could not evaluate condition '{2}' for item id '{1}'.",
                    base.Message,
                    this.ItemId,
                    this.Condition);

                return displayMessage;
            }
        }

        /// <summary>
        /// Requires formatter permission and rejects a null info. Own fields are written before the
        /// base adds BranchingRulesXml and its state.
        /// </summary>
        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info == null)
            {
                throw new System.ArgumentNullException("info");
            }

            info.AddValue("ItemId", this.ItemId);
            info.AddValue("Condition", this.Condition);

            base.GetObjectData(info, context);
        }
    }
}
