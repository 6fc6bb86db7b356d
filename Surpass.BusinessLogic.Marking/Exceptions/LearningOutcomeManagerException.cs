/*
 * Exception for learning-outcome manager failures, with an optional inner exception for the
 * underlying cause.
 */
using System;

namespace Surpass.BusinessLogic.Marking.Exceptions
{
    public class LearningOutcomeManagerException : Exception
    {
        public LearningOutcomeManagerException(string message) : base(message)
        {
        }

        public LearningOutcomeManagerException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
