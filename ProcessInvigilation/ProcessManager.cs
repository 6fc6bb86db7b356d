/*
 * Periodically sweeps running processes and kills those matching the registered-browser list or
 * named like conhost, until stopped or until no running process has a fixed name fragment. A
 * System.Timers.Timer fires sweeps on thread-pool threads while Start blocks its caller, polling a
 * finish flag every 50 ms. Fin, reached from Stop or from a sweep, disables and disposes the
 * timer, drops the browser list and raises that flag.
 */
using SecureClientCore.Logging;

namespace ProcessInvigilation
{
    using System;
    using System.Diagnostics;
    using System.Timers;

    public class ProcessManager : IDisposable
    {
        private readonly int _checkBrowserDelay;
        private Timer _timer;
        private RegistryEntities _registryEntries;
        private bool _canExit;

        public ProcessManager(int checkBrowserDelay)
        {
            this._checkBrowserDelay = checkBrowserDelay;
            // The constructor already builds the timer and browser list, so the call in Start
            // creates a timer only if none exists.
            this.SetupTimer();
        }

        ~ProcessManager()
        {
            if (this._timer != null)
            {
                this._timer.Elapsed -= null;
            }

            this.DisposeTimer(false);
        }

        public bool CanExit => this._canExit;

        public static bool CheckForSelfTerminate()
        {
            // Runs once: returns false at the first process whose name contains the fragment (a
            // case-sensitive match), and true when none does, which tells the caller to finish.
            for (var processes = Process.GetProcesses(); ;)
            {
                int i = 0;
                while (i < processes.Length)
                {
                    if (!processes[i].ProcessName.Contains("MyColibri"))
                    {
                        i++;
                        continue;
                    }

                    return false;
                }

                break;
            }

            return true;
        }

        public void Dispose()
        {
            this.DisposeTimer(true);
            GC.SuppressFinalize(this);
        }

        public void Start()
        {
            this.SetupTimer();

            // Milliseconds between sweeps; System.Timers.Timer throws ArgumentException for zero
            // or negative values.
            this._timer.Interval = this._checkBrowserDelay;

            this._timer.Enabled = true;

            // Blocks the calling thread, returning only after Fin sets the flag.
            while (true)
            {
                if (this._canExit)
                {
                    return;
                }

                System.Threading.Thread.Sleep(50);
            }
        }

        public void Stop()
        {
            this.Fin();
        }

        protected void DisposeTimer(bool disposing)
        {
            if (!disposing)
            {
                return;
            }

            if (this._timer == null)
            {
                return;
            }

            this._timer.Dispose();
            this._timer = null;
        }

        private void SetupTimer()
        {
            if (this._registryEntries == null)
            {
                this._registryEntries = new RegistryEntities();
            }

            if (this._timer != null)
            {
                return;
            }

            this._timer = new Timer();

            this._timer.Elapsed += this.onUpdateApprovedProcesses;
        }

        private void onUpdateApprovedProcesses(object sender, ElapsedEventArgs e)
        {
            var timer = this._timer;

            // Disabled during the sweep so a slow sweep cannot overlap the next tick.
            timer.Enabled = false;

            this.CheckProcesses();

            // Fin clears the timer when the sweep decided to finish; it is then left off.
            if (this._timer == null)
            {
                return;
            }

            this._timer.Enabled = true;
        }

        private void CheckProcesses()
        {
            Array.ForEach(Process.GetProcesses(), this.CheckProcessIsBlackListed);

            if (!CheckForSelfTerminate())
            {
                return;
            }

            this.Fin();
        }

        private void Fin()
        {
            this._timer.Enabled = false;

            this._registryEntries = null;

            this.Dispose();

            if (this._timer != null)
            {
                this._timer.Elapsed -= null;
            }

            // Ends the polling loop in Start.
            this._canExit = true;
            this._timer = null;
        }

        /// <summary>
        /// With a browser list present, a process is killed when its name contains a browser
        /// application name or "conhost". All others are skipped. A sweep still running when the
        /// manager finishes (its list is gone) skips every process.
        /// </summary>
        private void CheckProcessIsBlackListed(Process currentProcess)
        {
            if (this._registryEntries == null || (!this._registryEntries.Exists(currentProcess.ProcessName) && !
                currentProcess.ProcessName.Contains("conhost")))
            {
                return;
            }

            // The using block disposes the wrapper, and with it the Process object, once the kill
            // attempt ends.
            using (Process2Monitor context = new Process2Monitor(new ExtendedProcess(currentProcess)))
            {
                context.Handle();
            }
        }
    }
}
