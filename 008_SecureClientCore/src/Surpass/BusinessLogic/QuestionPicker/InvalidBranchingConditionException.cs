/*
 * Describes a branching condition found to be invalid, with the offending item id and condition.
 * Its Message appends both to the base message: base "Bad syntax", item "Q1" and condition "a>"
 * give "Bad syntax. Item Id: Q1 Condition: a>", and a null value renders as empty text. Both
 * values round-trip through serialization under matching keys in GetObjectData and the protected
 * constructor.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using System.Security.Permissions;
using JetBrains.Annotations;

namespace Surpass.BusinessLogic.QuestionPicker
{
    [Serializable]
    [ExcludeFromCodeCoverage]
    public class InvalidBranchingConditionException : BranchingException
    {
        public InvalidBranchingConditionException()
        {
        }

        public InvalidBranchingConditionException([NotNull] string message) : base(message)
        {
        }

        public InvalidBranchingConditionException([NotNull] string message, Exception inner)
            : base(message, inner)
        {
        }

        protected InvalidBranchingConditionException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            ItemId = info.GetString("ItemId");
            Condition = info.GetString("Condition");
        }

        public string Condition { get; set; }

        public string ItemId { get; set; }

        public override string Message => $"{base.Message}. Item Id: {ItemId} Condition: {Condition}";

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData([NotNull] SerializationInfo info, StreamingContext context)
        {
            if (info == null) throw new ArgumentNullException(nameof(info));
            info.AddValue("ItemId", ItemId);
            info.AddValue("Condition", Condition);
            base.GetObjectData(info, context);
        }
    }
}
