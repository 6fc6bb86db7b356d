/*
 * Event data that carries the IProcess whose exit is being reported, exposed read-only through
 * Process.
 */
using System;
using Surpass.Common.DesktopManagement;

namespace SecureClientCore.Attachments
{
    public class ProcessExitedEventArgs : EventArgs
    {
        private readonly IProcess _process;
        public ProcessExitedEventArgs(IProcess process)
        {
            _process = process;
        }

        public IProcess Process => _process;
    }
}
