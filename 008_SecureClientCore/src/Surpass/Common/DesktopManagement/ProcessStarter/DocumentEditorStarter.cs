/*
 * Starts document editing through an ICustomEditor instead of launching a real process. Only
 * CreateProcess is supported; Create, which takes an existing Process, throws
 * NotSupportedException.
 */
using System;
using System.Diagnostics;
using Surpass.Common.CustomEditors;

namespace Surpass.Common.DesktopManagement.ProcessStarter
{
    /// <inheritdoc />
    public class DocumentEditorStarter : IProcessStarterBase
    {
        private readonly ICustomEditor _customEditor;

        private readonly SecureClient.Common.ILogger _logger;

        public DocumentEditorStarter(ICustomEditor customEditor, SecureClient.Common.ILogger logger)
        {
            _customEditor = customEditor;
            _logger = logger;
        }

        /// <inheritdoc />
        public IProcess Create(Process process)
        {
            throw new NotSupportedException();
        }

        /// <inheritdoc />
        public IProcess CreateProcess(string path, string args, string windowTitle)
        {
            // Removes the session-list argument so only the document path remains. For example,
            // "doc.docx" "SessionList" becomes "doc.docx" with its quotes kept.
            var documentPath = args.Replace(" \"SessionList\"", string.Empty);
            return new CustomEditorProcessWrapper(_customEditor, _logger, documentPath, windowTitle);
        }
    }
}
