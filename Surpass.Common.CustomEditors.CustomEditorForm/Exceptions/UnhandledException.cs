/*
 * Wraps failures the editor form catches in Open, Close, BringToFront and auto-save before they
 * are raised through its event.
 */
namespace Surpass.Common.CustomEditors.CustomEditorForm.Exceptions
{
    using System;

    public class UnhandledException : Exception
    {
        public UnhandledException()
        {
        }

        public UnhandledException(string message)
            : base(message)
        {
        }

        public UnhandledException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
