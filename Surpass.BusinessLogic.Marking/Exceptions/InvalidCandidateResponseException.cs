/*
 * Exception thrown when a candidate response breaks the item's answer rules.
 */
using System;

namespace Surpass.BusinessLogic.Marking.Exceptions
{
    public class InvalidCandidateResponseException : Exception
    {
        public InvalidCandidateResponseException(string message) : base(message)
        {
        }
    }
}
