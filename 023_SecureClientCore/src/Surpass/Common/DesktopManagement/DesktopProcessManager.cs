/*
 * Starts desktop processes through a process starter chosen from the path and arguments, and keeps
 * a locked list of the processes it launched. Optionally it polls the running processes on a
 * background thread and reports processes that appear or disappear. CreateProcess hooks each new
 * process's Exited event, so an exit kills the process and removes it from the list;
 * KillLaunchedProcesses empties that list. StartProcessMonitor and StopProcessMonitor control a
 * loop that compares each snapshot with two tracked lists and raises ProcessStarted or
 * ProcessStopped for every difference, on the monitor thread.
 */
namespace Surpass.Common.DesktopManagement
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using Autofac.Features.Indexed;

    using Surpass.Common.DesktopManagement.ProcessStarter;

    public class DesktopProcessManager : IDesktopProcessManager
    {
        /// <summary>
        /// Set only by the first constructor, and used only while _processStarters is null.
        /// </summary>
        private readonly IProcessStarterBase _processStarter;

        private readonly RunnerTypeDetector _runnerTypeWrapper;

        /// <summary>
        /// Running processes that are neither launched here nor already in
        /// _monitoredExpectedProcesses; their changes are reported as
        /// MonitoredProcessType.UnExpected.
        /// </summary>
        protected List<IProcess> _monitoredUnexpectedProcesses;

        /// <summary>
        /// Every other process in a snapshot, including this process and launched ones; its changes
        /// are reported as MonitoredProcessType.Monitored.
        /// </summary>
        protected List<IProcess> _monitoredExpectedProcesses;

        private IProcessHelper _processHelper;

        /// <summary>
        /// Guarded by locking on the list itself in CreateProcess, KillProcess and
        /// ProcessMonitorWorker.
        /// </summary>
        private List<IProcess> _launchedProcesses;

        private bool _processMonitorRunning;

        private Thread _processMonitorThread;

        /// <summary>
        /// Polling period; zero or less disables the monitor, and StopProcessMonitor also uses it
        /// as its join timeout.
        /// </summary>
        private int _processMonitorIntervalSeconds;

        /// <summary>
        /// Set only by the second constructor; when present, GetProcessStarter always picks the
        /// starter from it.
        /// </summary>
        private IIndex<RunnerType, IProcessStarterBase> _processStarters;

        public DesktopProcessManager(
            IProcessStarterBase processStarter,
            IProcessHelper processHelper,
            RunnerTypeDetector runnerTypeWrapper,
            int byodMonitoringIntervalSeconds)
        {
            this._processStarter = processStarter;
            this._processHelper = processHelper;
            this._monitoredUnexpectedProcesses = new List<IProcess>();
            this._monitoredExpectedProcesses = new List<IProcess>();
            this._launchedProcesses = new List<IProcess>();
            this._processMonitorRunning = false;
            this._processMonitorIntervalSeconds = byodMonitoringIntervalSeconds;
            _runnerTypeWrapper = runnerTypeWrapper;
            // StartProcessMonitor replaces this thread with a new one, because a started Thread
            // cannot be started again.
            this._processMonitorThread = new Thread(this.RunProcessMonitor);
        }


        public DesktopProcessManager(
            IIndex<RunnerType, IProcessStarterBase> processStarters,
            IProcessHelper processHelper,
            RunnerTypeDetector runnerTypeWrapper,
            int byodMonitoringIntervalSeconds)
        {
            this._processStarters = processStarters;
            this._processHelper = processHelper;
            this._monitoredUnexpectedProcesses = new List<IProcess>();
            this._monitoredExpectedProcesses = new List<IProcess>();
            this._launchedProcesses = new List<IProcess>();
            this._processMonitorRunning = false;
            this._processMonitorIntervalSeconds = byodMonitoringIntervalSeconds;
            _runnerTypeWrapper = runnerTypeWrapper;
            this._processMonitorThread = new Thread(this.RunProcessMonitor);
        }

        public event EventHandler<MonitoredProcessEventArgs> ProcessStarted = delegate { };

        public event EventHandler<MonitoredProcessEventArgs> ProcessStopped = delegate { };

        public event EventHandler<Exception> UnhandledException = delegate { };

        public IProcess CreateProcess(string path, string args, string windowTitle = null)
        {
            var processStarter = this.GetProcessStarter(path, args);
            var process = processStarter.CreateProcess(path, args, windowTitle);

            if (process == null)
            {
                return null;
            }

            // If the list already holds this Id, the process is returned without a second Exited
            // handler or another ProcessStarted event.
            if (!this._launchedProcesses.All(a => a.Id != process.Id))
            {
                return process;
            }

            // On exit, the Exited hook routes through KillProcess, which raises ProcessStopped and
            // drops the process from the list.
            process.Exited += this.CreatedProcessOnExited;
            lock (this._launchedProcesses)
            {
                this._launchedProcesses.Add(process);
            }

            this.OnProcessStarted(process, MonitoredProcessType.Monitored);

            return process;
        }

        public List<IProcess> GetLaunchedProcesses()
        {
            // Returns the internal list rather than a copy, so callers see later additions and
            // removals.
            return this._launchedProcesses;
        }

        public IProcess GetProcessById(int processId)
        {
            return this._processHelper.GetProcessById(processId);
        }

        public void KillLaunchedProcesses()
        {
            // The loop ends because KillProcess removes from the list each process it is given;
            // every pass takes whatever entry is currently first.
            while (this._launchedProcesses.Any())
            {
                var process = this._launchedProcesses.FirstOrDefault();
                this.KillProcess(process);
            }
        }

        public void StartProcessMonitor()
        {
            if (this._processMonitorRunning || this._processMonitorIntervalSeconds <= 0)
            {
                return;
            }

            // The flag is set before the thread starts, so the loop in RunProcessMonitor sees it
            // as true on its first check.
            this._processMonitorRunning = true;
            this._processMonitorThread = new Thread(this.RunProcessMonitor);
            this._processMonitorThread.Start();
        }

        public void StopProcessMonitor()
        {
            if (!this._processMonitorRunning)
            {
                return;
            }

            this._processMonitorRunning = false;
            // Waits up to one interval for the loop to notice the cleared flag after its sleep; if
            // the thread is still running, it is then aborted.
            this._processMonitorThread.Join(this._processMonitorIntervalSeconds * 1000);
            this._processMonitorThread.Abort();
        }

        protected void ProcessMonitorWorker()
        {
            var processes = this._processHelper.GetRunningProcesses();
            var currentProcessId = Process.GetCurrentProcess().Id;
            // Leaves this process out of the first set, so it never counts as unexpected.
            var filteredProcesses = processes.Where(a => a.Id != currentProcessId);

            IProcess[] launchedProcesses;
            lock (this._launchedProcesses)
            {
                // Takes a snapshot under the lock; launched processes already exiting are not
                // excluded and can show up as unexpected.
                launchedProcesses = this._launchedProcesses.Where(a => !a.IsExiting)
                    .ToArray();
            }

            // Example: running {10 self, 20 launched, 30 other} with empty tracked lists gives
            // {30}, which becomes unexpected; {10, 20} then becomes expected.
            var monitoredProcesses = filteredProcesses.Except(
                    launchedProcesses,
                    new ProcessEqualityComparer())
                .Except(this._monitoredExpectedProcesses, new ProcessEqualityComparer()).ToList();

            this.UpdateProcessMonitorLists(
                monitoredProcesses,
                this._monitoredUnexpectedProcesses,
                MonitoredProcessType.UnExpected);

            // The complement of the first set among all running processes; this feeds the expected
            // list.
            var unexpectedProcesses = processes.Except(monitoredProcesses, new ProcessEqualityComparer()).ToList();

            this.UpdateProcessMonitorLists(
                unexpectedProcesses,
                this._monitoredExpectedProcesses,
                MonitoredProcessType.Monitored);
        }

        private void UpdateProcessMonitorLists(
            List<IProcess> foundProcesses,
            List<IProcess> trackedProcess,
            MonitoredProcessType monitoredProcessType)
        {
            // New processes are those found but not tracked; stopped ones are tracked but no
            // longer found, as judged by ProcessEqualityComparer.
            var newProcesses = foundProcesses.ToList()
                .Except(trackedProcess, new ProcessEqualityComparer()).ToList();
            var stoppedProcesses =
                trackedProcess.ToList().Except(foundProcesses.ToList(), new ProcessEqualityComparer()).ToList();
            // Events are raised before the tracked list changes, so handlers still see the
            // previous contents.
            newProcesses.ForEach(a => this.OnProcessStarted(a, monitoredProcessType));
            stoppedProcesses.ForEach(a => this.OnProcessStopped(a, monitoredProcessType));

            trackedProcess.AddRange(newProcesses);
            // Removal matches by Id, and the tracked list is changed in place.
            trackedProcess.RemoveAll(a => stoppedProcesses.Any(b => b.Id == a.Id));
        }


        private IProcessStarterBase GetProcessStarter(string path, string args)
        {
            // If process starters is null, then return the original process starter.
            if (_processStarter != null && _processStarters == null)
            {
                return _processStarter;
            }

            // --mock-main-app-output-directory parameter passed to the SecureClient from command line.
            var fileName = Path.GetExtension(args.Replace("--mock-main-app-output-directory ", string.Empty)).Replace(@"""", string.Empty).TrimStart('.');

            // Example: path "C:\\x\\Runner.exe" and args "--mock-main-app-output-directory
            // out\\app.dll" give "Runner" and "dll". On this path, args must not be null.
            var fileNameWithoutExt = Path.GetFileNameWithoutExtension(path);
            var runnerType = _runnerTypeWrapper.GetRunner(fileNameWithoutExt, fileName);
            return _processStarters[runnerType];
        }

        private RunnerType ParseProcessRunner(string value)
        {
            // Matches a case-sensitive enum name and maps any other string to RunnerType.Unknown.
            return Enum.IsDefined(typeof(RunnerType), value) ? (RunnerType) Enum.Parse(typeof(RunnerType), value) : RunnerType.Unknown;
        }


        private void OnProcessStarted(IProcess process, MonitoredProcessType processType)
        {
            // Handlers run synchronously on the calling thread, which is the monitor thread for
            // changes found by polling.
            this.ProcessStarted?.Invoke(this, new MonitoredProcessEventArgs(process, processType));
        }

        private void OnProcessStopped(IProcess process, MonitoredProcessType processType)
        {
            this.ProcessStopped?.Invoke(this, new MonitoredProcessEventArgs(process, processType));
        }

        private void CreatedProcessOnExited(object sender, EventArgs e)
        {
            // Assumes the sender is the IProcess that CreateProcess subscribed to.
            this.KillProcess((IProcess)sender);
        }

        private void KillProcess(IProcess process)
        {
            if (process != null)
            {
                // Unhooking first keeps a later Exited event from running KillProcess again for
                // this process.
                process.Exited -= this.CreatedProcessOnExited;

                // Kill is skipped once the process is exiting or has exited, so this also handles
                // the Exited callback.
                if (!process.IsExiting && !process.HasExited)
                {
                    process.Kill();
                }
            }

            // ProcessStopped is raised whether or not Kill was called.
            this.OnProcessStopped(process, MonitoredProcessType.Monitored);
            lock (this._launchedProcesses)
            {
                if (this._launchedProcesses.Any(a => a.Id == process.Id))
                {
                    this._launchedProcesses.Remove(process);
                }
            }
        }

        private void RunProcessMonitor()
        {
            // The abort issued by StopProcessMonitor is caught here, so the thread ends quietly;
            // other exceptions are not caught.
            try
            {
                while (this._processMonitorRunning)
                {
                    this.ProcessMonitorWorker();
                    // Sleeping after each pass means a stop request can take up to one interval to
                    // be noticed.
                    Thread.Sleep(this._processMonitorIntervalSeconds * 1000);
                }
            }
            catch (ThreadAbortException)
            {
                // eat it
            }
        }
    }
}
