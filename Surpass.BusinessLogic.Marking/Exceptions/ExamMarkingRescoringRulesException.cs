/*
 * Exception for failures while applying rescoring rules to exam marking, optionally wrapping the
 * error that caused it.
 */
using System;

namespace Surpass.BusinessLogic.Marking.Exceptions
{
    public class ExamMarkingRescoringRulesException : Exception
    {
        public ExamMarkingRescoringRulesException(string message) : base(message)
        {
            
        }

        public ExamMarkingRescoringRulesException(string message, Exception innerException) : base(message, innerException)
        {
            
        }
    }
}
