/*
 * Kills one wrapped process and owns its disposal; a failed kill is logged at Info level rather
 * than thrown, so a caller sweeping many processes is not stopped by one.
 */
using SecureClientCore.Logging;

namespace ProcessInvigilation
{
    using System;

    public class Process2Monitor : IDisposable
    {
        public Process2Monitor(ExtendedProcess proc)
        {
            this._process = proc;
        }

        ~Process2Monitor()
        {
            this.Dispose(false);
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        public void Handle()
        {
            try
            {
                this._process.Kill();
            }
            catch (Exception e)
            {
                // Process.Kill throws when the process has already exited or access is denied;
                // both end here.
                Logger.GetInstance().LogException(e, this.GetType().Name, LogType.Info.ToString(), (int)LogType.Info);
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposing)
            {
                return;
            }

            if (this._process == null)
            {
                return;
            }

            this._process.Dispose();
            // Cleared so a second Dispose does nothing.
            this._process = null;
        }

        private ExtendedProcess _process;
    }
}
