/*
 * Base class for branching exceptions. It fixes the question picker type to Branching and carries
 * the branching rules XML through serialization, while subclasses add their own fields and then
 * call this GetObjectData.
 */
namespace Surpass.BusinessLogic.QuestionPicker
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.Serialization;
    using System.Security.Permissions;
    using Surpass.BusinessLogic.QuestionPicker.Framework;
    using Surpass.BusinessLogic.QuestionPicker.Framework.Enums;

    /// <summary>
    /// Base exception class for all branching exceptions.
    /// </summary>
    [ExcludeFromCodeCoverage]
    [Serializable]
    public class BranchingException : QuestionPickerException
    {
        public BranchingException() : base()
        {
        }

        public BranchingException(string message) : base(message)
        {
        }

        public BranchingException(string message, System.Exception inner) : base(message, inner)
        {
        }

        protected BranchingException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            // This reads the key written in GetObjectData, so the two names must stay identical.
            this.BranchingRulesXml = info.GetString("BranchingRulesXml");
        }

        /// <summary>
        /// Gets or sets the xml branching rules.
        /// </summary>
        /// <value>
        /// The branching rules xml.
        /// </value>
        public string BranchingRulesXml { get; set; }

        /// <summary>
        /// The setter discards assignments, so the type always reports Branching.
        /// </summary>
        public override EQuestionPickerType QuestionPickerType { get => EQuestionPickerType.Branching; set { } }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // A null info is rejected before any value is written.
            if (info == null)
            {
                throw new System.ArgumentNullException("info");
            }

            info.AddValue("BranchingRulesXml", this.BranchingRulesXml);

            // The base is called after adding this class's value, so the base exception's state is
            // serialized too.
            base.GetObjectData(info, context);
        }
    }
}
