/*
 * Raised when a branching condition cannot be evaluated, carrying the item id and the condition
 * both as written and as evaluated. The controller fills in ItemId before rethrowing.
 * GetObjectData writes the three values under fixed keys, and the protected constructor reads them
 * back under the same keys, so a key renamed in one place must change in the other. Both then
 * defer to BranchingException for its rules XML field.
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
    public class BranchingConditionEvaluationException : BranchingException
    {
        public BranchingConditionEvaluationException()
        {
        }

        public BranchingConditionEvaluationException([NotNull] string message)
            : base(message)
        {
        }

        public BranchingConditionEvaluationException([NotNull] string message, Exception inner)
            : base(message, inner)
        {
        }

        protected BranchingConditionEvaluationException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            ItemId = info.GetString("ItemId");
            OriginalCondition = info.GetString("OriginalCondition");
            EvaluatedCondition = info.GetString("EvaluatedCondition");
        }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData([NotNull] SerializationInfo info, StreamingContext context)
        {
            if (info == null) throw new ArgumentNullException(nameof(info));
            info.AddValue("ItemId", ItemId);
            info.AddValue("OriginalCondition", OriginalCondition);
            info.AddValue("EvaluatedCondition", EvaluatedCondition);
            base.GetObjectData(info, context);
        }

        public string ItemId { get; set; }

        public string OriginalCondition { get; set; }

        public string EvaluatedCondition { get; set; }
    }
}
