/*
 * Launches desktop programs through a chosen process starter, tracks the processes it launched,
 * and can poll the system on a background thread to sort every running process into expected and
 * unexpected sets, raising started and stopped events as those sets change. CreateProcess picks a
 * starter, records the new process and subscribes to its Exited event, which leads to
 * KillAndRemoveProcess taking it off the list. StartProcessMonitor must be called before any
 * polling happens. It runs ProcessMonitorWorker once per interval until StopProcessMonitor clears
 * the flag and aborts the thread. The launched list is shared by callers, exit handlers and the
 * monitor thread, and CreateProcess, KillAndRemoveProcess and the worker lock the list itself
 * while using it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Linq;
using Autofac.Features.Indexed;
using Surpass.Common.DesktopManagement.ProcessStarter;

namespace Surpass.Common.DesktopManagement
{
    public class DesktopProcessManager : IDesktopProcessManager
    {
        #region Поля класса

        // Метод запуска приложения
        private readonly IProcessStarterBase _processStarter;

        // Подсистема, которая определяет, какой запускальщик процессов нужно использовать
        private readonly RunnerTypeDetector _runnerTypeWrapper;
        /// <summary>
        /// Processes the monitor has seen that were neither launched here nor already expected; in
        /// this class only ProcessMonitorWorker changes it or _monitoredExpectedProcesses.
        /// </summary>
        protected List<IProcess> _monitoredUnexpectedProcesses;
        protected List<IProcess> _monitoredExpectedProcesses;

        private IProcessHelper _processHelper;
        
        // Список запущенных процессов
        private List<IProcess> _launchedProcesses;

        // Работает ли монитор процессов
        private bool _processMonitorRunning;

        // Поток для мониторинга процессов
        private Thread _processMonitorThread;

        // Интервал мониторинга процессов
        private readonly int _processMonitorIntervalSeconds;

        // Список методов запуска приложения
        private readonly IIndex<RunnerType, IProcessStarterBase> _processStarters;

        #endregion

        #region Чисто конструлторы
        /// <summary>
        /// Single-starter setup: _processStarters stays null, so GetProcessStarter returns this
        /// starter for every path.
        /// </summary>
        public DesktopProcessManager(IProcessStarterBase processStarter, IProcessHelper processHelper,
          RunnerTypeDetector runnerTypeWrapper, int processMonitorIntervalSeconds)
        {
            _processStarter = processStarter;
            _runnerTypeWrapper = runnerTypeWrapper;
            _monitoredExpectedProcesses = new List<IProcess>();
            _monitoredUnexpectedProcesses = new List<IProcess>();
            _processHelper = processHelper;
            _launchedProcesses = new List<IProcess>();
            _processMonitorRunning = false;
            // StartProcessMonitor builds a fresh Thread before each start, because a started
            // Thread cannot be started again; this instance only keeps the field non-null.
            _processMonitorThread = new Thread(ProcessMonitorThread);
            _processMonitorIntervalSeconds = processMonitorIntervalSeconds;
        }

        // Конструктор делает то же, что и основной - только с использованием списка методов запуска
        public DesktopProcessManager(IIndex<RunnerType, IProcessStarterBase> processStarters, IProcessHelper processHelper,
          RunnerTypeDetector runnerTypeWrapper, int processMonitorIntervalSeconds)
        {
            // Indexed setup: _processStarter stays null, so GetProcessStarter picks a starter by
            // runner type on each call.
            _processStarters = processStarters;
            _runnerTypeWrapper = runnerTypeWrapper;
            _monitoredUnexpectedProcesses = new List<IProcess>();
            _processMonitorRunning = false;
            _launchedProcesses = new List<IProcess>();
            _monitoredExpectedProcesses = new List<IProcess>();
            _processMonitorThread = new Thread(ProcessMonitorThread);
            _processMonitorIntervalSeconds = processMonitorIntervalSeconds;
            _processHelper = processHelper;
        }

        #endregion
        #region События
        #region PR - process.ProcessStarted

        /// <summary>
        /// The empty delegate means raising the event with no subscribers does nothing instead of
        /// failing.
        /// </summary>
        public event EventHandler<MonitoredProcessEventArgs> ProcessStarted = delegate { };

        #endregion

        #region PS - process.ProcessStopped

        public event EventHandler<MonitoredProcessEventArgs> ProcessStopped = delegate { };

        #endregion
        #region UH - process.ProccessUnhandledException

        public event EventHandler<System.Exception> UnhandledException = delegate { };

        #endregion
        #endregion
        #region Создание и манипуляция процессом

        public IProcess CreateProcess(string path, string args, string windowTitle = null)
        {
            var startup = GetProcessStarter(path, args);

            IProcess process = startup.CreateProcess(path, args, windowTitle);

            // A starter that returns null leaves the manager unchanged: nothing is tracked and no
            // event is raised.
            if (process == null)
            {
                return process;
            }

            // Если в списке запущенных процессов нет указанного процесса, добавим его в таковой
            lock (_launchedProcesses)
            {
                // Deduplicating by Id means a process that is already tracked gets no second
                // Exited handler and no second started event.
                if (_launchedProcesses.All(a => a.Id != process.Id))
                {
                    process.Exited += ProcessExit;
                    _launchedProcesses.Add(process);
                    TryToRaiseProcessStartedEvent(process, MonitoredProcessType.Expected);
                }
            }

            return process;
        }

        // Из методов запуска приложения выбираем автоматом тот, что подходит
        private IProcessStarterBase GetProcessStarter(string path, string args)
        {
            if (_processStarter != null && _processStarters == null)
            {
                return _processStarter;
            }

            // Example: path "C:\Apps\viewer.exe" with args "guide.pdf" gives base name "viewer"
            // and extension "" because ".pdf" is stripped first, "notes.hlp" also gives "" and
            // "notes.txt" gives ".txt". In this setup args must be non-null, since Replace is
            // called on it.
            string originalExeBaseName = Path.GetFileNameWithoutExtension(path);
            string extension = Path.GetExtension(args.Replace(".pdf", string.Empty))
                .Replace(".hlp", string.Empty);
            RunnerType runnerType = _runnerTypeWrapper.GetRunner(originalExeBaseName, extension);

            // The indexer resolves the starter registered under the detected runner type.
            return _processStarters[runnerType];
        }

        public List<IProcess> GetLaunchedProcesses()
        {
            // Returns the internal list itself rather than a copy, so callers see later additions
            // and removals.
            return _launchedProcesses;
        }

        public IProcess GetProcessById(int processId)
        {
            return _processHelper.GetProcessById(processId);
        }
        #endregion

        #region Убивать все процессы
        public void KillLaunchedProcesses()
        {
            // Each pass kills the first entry and KillAndRemoveProcess removes it, so the loop
            // ends when the list is empty.
            while (_launchedProcesses.Any()) // Пока есть запущенные процессы - проходим по ним
            {
                IProcess process = _launchedProcesses.FirstOrDefault();
                KillAndRemoveProcess(process);
            }
        }
        #endregion

        #region Включить монитор процессов
        public void StartProcessMonitor()
        {
            // Если монитор уже запущен или интервал не задан - выходим
            if (_processMonitorRunning || _processMonitorIntervalSeconds <= 0)
            {
                return;
            }

            _processMonitorRunning = true;
            _processMonitorThread = new Thread(ProcessMonitorThread);
            _processMonitorThread.Start();
        }
        #endregion

        #region Выключить монитор процессов
        public void StopProcessMonitor()
        {
            if (!_processMonitorRunning)
            {
                return;
            }

            // Clearing the flag first ends the loop even if the abort is not delivered. Join then
            // waits at most one interval for the thread to finish.
            _processMonitorRunning = false;
            _processMonitorThread.Abort();
            _processMonitorThread.Join(_processMonitorIntervalSeconds * 1000);
        }
        #endregion

        #region Исследовать процесс на предмет его ожидаемости
        protected void ProcessMonitorWorker()
        {
            // Example: running {A, B, C, self}, launched {A}, already expected {B}. The unexpected
            // set becomes {C}, because self is filtered out, A was launched and B is known. The
            // expected set becomes running minus {C}, which is {A, B, self}, so this process
            // itself counts as expected.
            List<IProcess> runningProcesses = _processHelper.GetRunningProcesses();
            int currentProcessId = Process.GetCurrentProcess().Id;

            IEnumerable<IProcess> processesWeCanControl = runningProcesses
                                                      .Where(a => a.Id != currentProcessId);
            IProcess[] processesWeExecuted;
            lock (_launchedProcesses)
            {
                // Launched processes that are exiting are left out, so they count as ours only if
                // they are already in the expected list.
                processesWeExecuted = _launchedProcesses
                .Where(a => !a.IsExiting)
                .ToArray();
            }
            List<IProcess> foundUnexpectedProcesses = processesWeCanControl
                     .Except(processesWeExecuted, new ProcessEqualityComparer())
                     .Except(_monitoredExpectedProcesses, new ProcessEqualityComparer())
                     .ToList();
            UpdateProcessList(foundUnexpectedProcesses, _monitoredUnexpectedProcesses, MonitoredProcessType.Unexpected);

            List<IProcess> foundExpectedProcesses = runningProcesses
                .Except(foundUnexpectedProcesses, new ProcessEqualityComparer())
                .ToList();
            UpdateProcessList(foundExpectedProcesses, _monitoredExpectedProcesses, MonitoredProcessType.Expected);
        }

        /// <summary>
        /// processesA is the fresh snapshot and processesB is the persistent list, updated in
        /// place. Example: B {1, 2} and A {2, 3} give a stopped event for 1, then a started event
        /// for 3, leaving B as {2, 3}. All stopped events are raised before any started events.
        /// </summary>
        private void UpdateProcessList(List<IProcess> processesA, List<IProcess> processesB, MonitoredProcessType monitoredProcessType)
        {
            List<IProcess> stoppedProcesses = processesB.Except(processesA, new ProcessEqualityComparer()).ToList();

            // Removal matches on Id, so entries whose process object changed but whose Id is the
            // same are also dropped.
            processesB.RemoveAll(stoppedProcess => stoppedProcesses.Any(monitoredProcess => monitoredProcess.Id == stoppedProcess.Id));
            stoppedProcesses.ForEach(monitoredProcess =>
            {
                TryToRaiseProcessStoppedEvent(monitoredProcess, monitoredProcessType);
            });

            List<IProcess> startedProcesses = processesA.Except(processesB, new ProcessEqualityComparer()).ToList();

            processesB.AddRange(startedProcesses);
            startedProcesses.ForEach(monitoredProcess =>
            {
                TryToRaiseProcessStartedEvent(monitoredProcess, monitoredProcessType);
            });
        }
        #endregion

        #region Получить тип запускальщика

        private RunnerType GetRunnerTypeByExeName(string exeName)
        {
            if (!Enum.IsDefined(typeof(RunnerType), exeName))
            {
                return RunnerType.None;
            }

            return (RunnerType)Enum.Parse(typeof(RunnerType), exeName);
        }
        #endregion

        #region Триггеры событий

        #region PR

        private void TryToRaiseProcessStartedEvent(IProcess process, MonitoredProcessType monitoredProcessType)
        {
            if (ProcessStarted != null)
            {
                ProcessStarted(this, new MonitoredProcessEventArgs(process, monitoredProcessType));
            }
        }

        #endregion

        #region PS

        private void TryToRaiseProcessStoppedEvent(IProcess process, MonitoredProcessType monitoredProcessType)
        {
            if (ProcessStopped != null)
            {
                ProcessStopped(this, new MonitoredProcessEventArgs(process, monitoredProcessType));
            }
        }

        #endregion

        #endregion

        #region Методы, ответственные за внедрённые и исключаемые процессы

        /// <summary>
        /// Fires when a launched process exits. Kill is skipped because HasExited is true, but the
        /// stopped event and the removal from the list still happen.
        /// </summary>
        private void ProcessExit(object sender, EventArgs e)
        {
            KillAndRemoveProcess((IProcess)sender);
        }

        private void KillAndRemoveProcess(IProcess process)
        {
            // Unsubscribing before Kill stops the Exited raised by that kill from calling back
            // into this method for the same process.
            process.Exited -= ProcessExit;

            if (process != null && !process.IsExiting && !process.HasExited)
            {
                process.Kill();
            }

            // Raised as Expected for every removal, whether the process was killed here or exited
            // by itself.
            TryToRaiseProcessStoppedEvent(process, MonitoredProcessType.Expected);

            // Далее исключаем его из списка запущенных.
            lock (_launchedProcesses)
            {
                if (_launchedProcesses.Any(c => c.Id == process.Id))
                {
                    _launchedProcesses.Remove(process);
                }
            }
        }
        #endregion

        #region ProcessMonitor
        /// <summary>
        /// The abort from StopProcessMonitor lands here and is swallowed, so stopping does not
        /// surface as an error.
        /// </summary>
        private void ProcessMonitorThread()
        {
            try
            {
                while (_processMonitorRunning)
                {
                    ProcessMonitorWorker();

                    // The interval is given in seconds, so 5 sleeps 5000 ms. The running flag is
                    // checked only after the sleep.
                    Thread.Sleep(_processMonitorIntervalSeconds * 1000);
                }
            }
            catch (ThreadAbortException) // Поймали исключение при остановке - ничего не делаем
            {
            }
        }
        #endregion
    }
}
