/*
 * Collects the exceptions from save attempts; the form fills in Critical and LastSuccessfulSave
 * when saving fails.
 */
namespace Surpass.Common.CustomEditors.CustomEditorForm.Exceptions
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class SavingException : AggregateException
    {
        public bool Critical { get; set; }
        public DateTime LastSuccessfulSave { get; set; }

        public SavingException()
        {
        }

        public SavingException(string message)
            : base(message)
        {
        }

        public SavingException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        public SavingException(IEnumerable<Exception> innerExceptions)
            : base(innerExceptions)
        {
        }

        public SavingException(params Exception[] innerExceptions)
            : base(innerExceptions)
        {
        }

        public override string ToString()
        {
            // Example: message M with two inner exceptions gives M, a tabbed "Inner exceptions:"
            // line, then each inner exception's text on its own line indented by two tabs; with
            // none, only M and a newline-tab remain.
            return $"{Message}\n\t{(InnerExceptions.Count > 0 ? "Inner exceptions:\n" : "")}{InnerExceptions.Aggregate("", (result, exception) => $"{result}\n\t\t{exception}")}";
        }
    }
}
