/*
 * Periodically kills processes whose names match a registered client application or contain the
 * secure-client literal. It shuts itself down once no running process contains that literal. Start
 * arms a timer and then blocks the calling thread in a sleep loop until _canExit is set. The scans
 * run in the timer callback. Stop and the self-terminate path both end in KillLoopAndShutdown,
 * which unhooks and clears the timer and the registry list.
 */
using System;
using System.Linq;
using System.Threading;
using System.Timers;
using SecureClientCore.Logging;
using SecureClientCore.Utility;
using Timer = System.Timers.Timer;

namespace ProcessInvigilation
{
	public class ProcessManager : IDisposable
	{
		public ProcessManager(int checkBrowserDelay)
		{
			_checkBrowserDelay = checkBrowserDelay;
			SetUpComponents();
		}

		~ProcessManager()
		{
			if (_timer != null)
			{
				_timer.Elapsed -= TimerPopHandle;
			}
			Dispose(false);
		}

		public bool CanExit => _canExit;

		public static bool CheckForSelfTerminate()
		{
			System.Diagnostics.Process[] processList = System.Diagnostics.Process.GetProcesses();
			var res = true;
			foreach (var t in processList)
			{
				if (t.ProcessName.Contains(Literals.SurpassSecureClient) == false) continue;
				res = false;
				break;
			}
			return res;
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		public void Start()
		{
			SetUpComponents();
			_timer.Interval = _checkBrowserDelay;
			_timer.Enabled = true;
			PollingLoop();
		}

		public void Stop()
		{
			KillLoopAndShutdown();
		}

		protected void Dispose(bool disposing)
		{
			if (disposing == false) return;
			if (_timer == null) return;
			_timer.Dispose();
			_timer = null;
		}

		private void SetUpComponents()
		{
			if (_registryEntries == null)
				_registryEntries = new RegistryEntities();
			if (_timer != null) return;
			_timer = new Timer();
			_timer.Elapsed += TimerPopHandle;
		}

		private void PollingLoop()
		{
			while (_canExit == false)
			{
				Thread.Sleep(15);
			}
		}

		private void TimerPopHandle(object sender, ElapsedEventArgs e)
		{
			// The timer is paused during a scan so ticks don't overlap. It is re-enabled only if
			// the scan did not shut the manager down and clear _timer.
			_timer.Enabled = false;
			CloseMatchingProcesses();
			if (_timer != null)
				_timer.Enabled = true;
		}

		private void CloseMatchingProcesses()
		{
			System.Diagnostics.Process.GetProcesses().ToList().ForEach(CloseProcessMatches);
			if (CheckForSelfTerminate() == false) return;
			KillLoopAndShutdown();
		}

		private void KillLoopAndShutdown()
		{
			_timer.Enabled = false;
			_timer.Elapsed -= TimerPopHandle;
			_timer = null;
			_registryEntries = null;
			Dispose();
			// Setting this last lets PollingLoop return and the owning thread finish.
			_canExit = true;
		}

		private void CloseProcessMatches(System.Diagnostics.Process process)
		{
			// The field is read into a local once, so a shutdown on another thread that clears it
			// can't make it null between the check and Exists.
			var registryEntries = _registryEntries;
			if ((registryEntries == null || registryEntries.Exists(process.ProcessName) == false) && process.ProcessName.Contains(Literals.SurpassSecureClient) == false)
				return;

			using (var handler = new Process2Monitor(new ExtendedProcess(process)))
			{
				handler.Handle();
			}
		}

		private Timer _timer;
		private RegistryEntities _registryEntries;
		private bool _canExit;
		/// <summary>
		/// Milliseconds between scans; the constructor always overwrites this initializer.
		/// </summary>
		private readonly int _checkBrowserDelay = 93;
	}
}
