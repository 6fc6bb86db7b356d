/*
 * Carries the saved file path and any errors from failed attempts before success.
 */
namespace Surpass.Common.CustomEditors.CustomEditorForm.Events
{
    using Exceptions;
    using System;

    public class SavedEventArgs : EventArgs
    {
        public string Path { get; set; }
        public SavingException Exception { get; set; }
    }
}
