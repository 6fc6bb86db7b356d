/*
 * Turns a path and argument string into a custom editor process wrapper instead of launching a
 * real process; wrapping an existing Process is not supported.
 */
using System;
using System.Diagnostics;
using Surpass.Common.CustomEditors;

namespace Surpass.Common.DesktopManagement.ProcessStarter
{
    public class DocumentEditorStarter : IProcessStarterBase
    {
        private readonly ICustomEditor _customEditor;
        private readonly SecureClient.Common.ILogger _logger;

        public DocumentEditorStarter(ICustomEditor customEditor, SecureClient.Common.ILogger logger)
        {
            _customEditor = customEditor;
            _logger = logger;
        }

        public IProcess Create(Process process)
        {
            throw new NotSupportedException();
        }

        public IProcess CreateProcess(string path, string args, string windowTitle)
        {
            // The document id is args with each "/ei" removed and outer spaces and quotes trimmed,
            // so /ei "42" gives 42; the path is not used.
            var docId = args.Replace("/ei", string.Empty).Trim().Trim('"');
            return new CustomEditorProcessWrapper(_customEditor, _logger, docId, windowTitle);
        }
    }
}
