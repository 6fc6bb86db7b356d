using System;
using Surpass.Common.CustomEditors.CustomEditorForm.Events;

namespace Surpass.Common.CustomEditors
{
    /// <summary>
    /// An in-process editor the core runs in place of an office program. Every event is raised
    /// with the ICustomEditor itself as sender.
    /// </summary>
    public interface ICustomEditor
    {
        event EventHandler Closed;
        event EventHandler<SavedEventArgs> Saved;
        event EventHandler<Exception> UnhandledException;

        IntPtr WindowHandle { get; }
        string ApplicationName { get; }
        bool IsClosing { get; }

        void Open(string path, string title);
        void Save();
        void Close();
        void BringToFront(IntPtr ownerHandle);
    }
}
