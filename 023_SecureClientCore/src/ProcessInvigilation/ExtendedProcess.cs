/*
 * Wraps an existing Process so callers can kill it, dispose it and find its parent. Kill and
 * Dispose act on the wrapped instance, not on the inherited Process base. The parent is found
 * through Windows performance counters. First the process is matched to its counter instance name
 * by ID, then that instance's creating-process ID is read and opened.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using SecureClientCore.Logging;

namespace ProcessInvigilation
{
	public class ExtendedProcess: Process, IDisposable
	{
		public ExtendedProcess(Process process)
		{
			_context = process;
		}

		private ExtendedProcess()
		{
		}

		public string FilePath { get; set; }

		public string ApplicationName { get; set; }

		public Process Me => _context;

		/// <summary>
		/// This is computed on every read, so each access queries the performance counters again.
		/// </summary>
		public Process ParentProcess => ParentProcessUtilities(_context);

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		public void Kill()
		{
			_context.Kill();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing == false) return;
			if (_context == null) return;
			_context.Dispose();
		}

		~ExtendedProcess()
		{
			Dispose(false);
		}

		/// <summary>
		/// Processes with the same name appear as counter instances named name, name#1, name#2 and
		/// so on. For three processes called foo, the names foo, foo#1 and foo#2 are tried in turn
		/// until one reports pid. If none does, the last name tried is returned.
		/// </summary>
		private static string FindIndexedProcessName(int pid)
		{
			const string counterInstanceName = "ID Process";
			var processName = Process.GetProcessById(pid).ProcessName;
			var processesByName = Process.GetProcessesByName(processName);
			string instanceName = null;

			for (var index = 0; index < processesByName.Length; index++)
			{
				instanceName = index == 0 ? processName : string.Format(CultureInfo.CurrentCulture, "{0}#{1}", processName, index);
				using (var counter = new PerformanceCounter("Process", counterInstanceName, instanceName))
				{
					var value = (int)counter.NextValue();
					if (value == pid) return instanceName;
				}
			}

			return instanceName;
		}

		private static Process GetParentProcess(string processName)
		{
			using (var counter = new PerformanceCounter("Process", "Creating Process ID", processName))
			{
				return Process.GetProcessById((int)counter.NextValue());
			}
		}

		/// <summary>
		/// Any failure, such as a process that has already exited, is logged and yields null.
		/// </summary>
		private static Process ParentProcessUtilities(Process process)
		{
			Process parentProcess = null;
			try
			{
				var pName = FindIndexedProcessName(process.Id);
				parentProcess = GetParentProcess(pName);
			}
			catch (Exception ex)
			{
				Logger.GetInstance().LogException(ex, nameof(ExtendedProcess), nameof(ParentProcessUtilities));
			}
			return parentProcess;
		}

		private readonly Process _context;
	}
}
