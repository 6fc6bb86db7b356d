/*
 * Contract through which a host drives an editor window: open a file, save, show it above an owner
 * window and close it, while listening for saves, failures and closing.
 */
namespace Surpass.Common.CustomEditors.CustomEditorForm
{
    using Parameters;
    using Events;
    using System;

    public interface ICustomEditorForm : IDisposable
    {
        #region Events
        event EventHandler Closed;
        event EventHandler<SavedEventArgs> Saved;
        event EventHandler<Exception> UnhandledException;
        #endregion

        bool IsClosing { get; }
        IntPtr Handle { get; }
        CustomEditorFormParameters Parameters { get; }
        void Open(string path, string windowTitle = "");
        void Save();
        void BringToFront(IntPtr ownerHandle);
        void Close();
    }
}
