/*
 * Event data that carries one IProcess, set once in the constructor and exposed only through a
 * read-only property.
 */
using Surpass.Common.DesktopManagement;
using System;

namespace SecureClientCore.Attachments
{
    public class ProcessExitedEventArgs : EventArgs
    {
        private readonly IProcess _process;

        public ProcessExitedEventArgs(IProcess process)
        {
            _process = process;
        }

        public IProcess Process
        {
            get { return _process; }
        }
    }
}
