/*
 * Base for branching question picker errors. It adds the rules XML as a serialized field and pins
 * QuestionPickerType to Branching: the getter always returns that value and the setter discards
 * whatever is assigned. GetObjectData writes the field under the key the protected constructor
 * reads, then passes on to the base exception. Subclasses that call it after adding their own
 * values therefore keep every layer's data.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using System.Security.Permissions;
using JetBrains.Annotations;
using Surpass.BusinessLogic.QuestionPicker.Framework;
using Surpass.BusinessLogic.QuestionPicker.Framework.Enums;

namespace Surpass.BusinessLogic.QuestionPicker
{
    [Serializable]
    [ExcludeFromCodeCoverage]
    public class BranchingException : QuestionPickerException
    {
        public BranchingException()
        {
        }

        public BranchingException([NotNull] string message) : base(message)
        {
        }

        public BranchingException([NotNull] string message, Exception inner)
            : base(message, inner)
        {
        }

        protected BranchingException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            BranchingRulesXml = info.GetString("BranchingRulesXml");
        }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData([NotNull] SerializationInfo info, StreamingContext context)
        {
            if (info == null) throw new ArgumentNullException(nameof(info));
            info.AddValue("BranchingRulesXml", BranchingRulesXml);
            base.GetObjectData(info, context);
        }

        public string BranchingRulesXml { get; set; }

        public override EQuestionPickerType QuestionPickerType
        {
            get => EQuestionPickerType.Branching;
            set { }
        }
    }
}
