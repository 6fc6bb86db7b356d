/*
 * Starts and stops a background thread that runs a ProcessManager, but only if configuration
 * enables invigilation. Start creates a fresh manager each time, and its blocking Start loop
 * occupies the thread until the manager's Stop, or its own finish, sets CanExit.
 */
using SecureClient.Common.ProcessInvigilation;

namespace ProcessInvigilation
{
    using System.Threading;

    public class ProcessInvigilator : IProcessInvigilator
    {
        private readonly bool _processInvigilationEnabled;
        private readonly int _processRefreshDelay;
        private bool _isRunning;
        private ProcessManager _invigilatorManager;
        private Thread _invigilator;

        public ProcessInvigilator(IConfigProcessInvigilation config)
        {
            // Passed to the manager as its timer interval in milliseconds.
            this._processRefreshDelay = config.ProcessInvigilationDelay;
            this._processInvigilationEnabled = config.ProcessInvigilationEnabled;
        }

        public bool IsRunning => this._isRunning;

        public bool ProcessInvigilation => this._processInvigilationEnabled;

        public int ProcessRefreshDelay => this._processRefreshDelay;

        public bool Start()
        {
            if (!this._processInvigilationEnabled)
            {
                return false;
            }

            if (this._isRunning)
            {
                return true;
            }

            // A thread left from an earlier run is aborted before a new manager replaces it.
            if (this._invigilator != null && this._invigilator.IsAlive)
            {
                this._invigilator.Abort();
                this._invigilator = null;
            }

            this._invigilatorManager = new ProcessManager(this._processRefreshDelay);
            this._invigilator = new Thread(this._invigilatorManager.Start);
            this._invigilator.Start();
            this._isRunning = true;

            return this._invigilator.IsAlive;
        }

        public bool Stop()
        {
            if (this._invigilator == null)
            {
                return false;
            }

            // Only a live thread has a manager loop to end; Stop still returns true and clears
            // IsRunning when the thread has already finished.
            if (this._invigilator.IsAlive)
            {
                this._invigilatorManager.Stop();
            }

            this._isRunning = false;
            return true;
        }
    }
}
