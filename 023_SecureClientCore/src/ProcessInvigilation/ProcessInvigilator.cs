/*
 * Runs a ProcessManager on its own thread when the configuration enables invigilation, and asks it
 * to stop on request. The delay and the enabled flag are read once, at construction.
 */
using System.Threading;
using SecureClient.Common.ProcessInvigilation;

namespace ProcessInvigilation
{
	public class ProcessInvigilator : IProcessInvigilator
	{
		public ProcessInvigilator(IConfigProcessInvigilation config)
		{
			_processRefreshDelay = config.ProcessInvigilationDelay;
			_processInvigilationEnabled = config.ProcessInvigilationEnabled;
		}

		public bool IsRunning => _isRunning;

		public bool ProcessInvigilation => _processInvigilationEnabled;

		public int ProcessRefreshDelay => _processRefreshDelay;

		public bool Start()
		{
			if (_processInvigilationEnabled == false) return false;
			if (_isRunning) return true;

			// A thread that has already finished is dropped before a new manager and thread
			// replace it.
			if (_invigilator != null)
			{
				if (_invigilator.IsAlive == false)
				{
					_invigilator.Abort();
					_invigilator = null;
				}
			}

			_invigilatorManager = new ProcessManager(_processRefreshDelay);
			_invigilator = new Thread(_invigilatorManager.Start);
			_invigilator.Start();
			_isRunning = true;

			// The manager's Start blocks in its polling loop, so this thread stays alive until the
			// manager shuts down.
			return _invigilator.IsAlive;
		}

		public bool Stop()
		{
			// Returns false only when Start has never created a thread.
			if (_invigilator == null) return false;

			if (_invigilator.IsAlive)
			{
				_invigilatorManager.Stop();
			}

			_isRunning = false;
			return true;
		}

		private readonly bool _processInvigilationEnabled;
		private readonly int _processRefreshDelay;
		private bool _isRunning;
		private ProcessManager _invigilatorManager;
		private Thread _invigilator;
	}
}
