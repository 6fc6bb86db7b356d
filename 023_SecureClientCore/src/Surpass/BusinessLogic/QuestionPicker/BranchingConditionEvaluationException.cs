namespace Surpass.BusinessLogic.QuestionPicker
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.Serialization;
    using System.Security.Permissions;

    /// <summary>
    /// Exception thrown when branching conditions cannot be evaluated at runtime.
    /// </summary>
    [ExcludeFromCodeCoverage]
    [Serializable]
    public class BranchingConditionEvaluationException : BranchingException
    {
        public BranchingConditionEvaluationException() : base()
        {
        }

        public BranchingConditionEvaluationException(string message) : base(message)
        {
        }

        public BranchingConditionEvaluationException(string message, System.Exception inner) : base(message, inner)
        {
        }

        /// <summary>
        /// Reads the three keys GetObjectData writes. The names must match, or GetString throws
        /// SerializationException. The base constructor has already restored BranchingRulesXml.
        /// </summary>
        protected BranchingConditionEvaluationException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            this.ItemId = info.GetString("ItemId");
            this.OriginalCondition = info.GetString("OriginalCondition");
            this.EvaluatedCondition = info.GetString("EvaluatedCondition");
        }

        /// <summary>
        /// Gets or sets an identifier for the item whose condition could not be evaluated.
        /// </summary>
        /// <value>
        /// The item identifier.
        /// </value>
        public string ItemId { get; set; }

        /// <summary>
        /// Gets or sets the original condition specified for traversing to the item.
        /// </summary>
        /// <value>
        /// The original condition.
        /// </value>
        public string OriginalCondition { get; set; }

        /// <summary>
        /// Gets or sets the condition after it has been substituted with evaluation results from previously evaluated conditions.
        /// </summary>
        /// <value>
        /// The evaluated condition.
        /// </value>
        public string EvaluatedCondition { get; set; }

        /// <summary>
        /// Requires serialization formatter permission. The null check comes before any AddValue.
        /// The three fields are written first, and the base then adds its own state, including
        /// BranchingRulesXml.
        /// </summary>
        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info == null)
            {
                throw new System.ArgumentNullException("info");
            }

            info.AddValue("ItemId", this.ItemId);
            info.AddValue("OriginalCondition", this.OriginalCondition);
            info.AddValue("EvaluatedCondition", this.EvaluatedCondition);
            
            base.GetObjectData(info, context);
        }
    }
}
