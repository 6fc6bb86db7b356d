/*
 * Owns one ExtendedProcess for a single kill. Handle logs a failed kill rather than throwing it.
 * Dispose releases the wrapped process and clears the field, so a repeat call does nothing.
 */
using System;
using SecureClientCore.Logging;

namespace ProcessInvigilation
{
	public class Process2Monitor : IDisposable
	{
		public Process2Monitor(ExtendedProcess proc)
		{
			_process = proc;
		}

		~Process2Monitor()
		{
			Dispose(false);
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		public void Handle()
		{
			try
			{
				_process.Kill();
			}
			catch (Exception ex)
			{
				Logger.GetInstance().LogException(ex, nameof(Process2Monitor), nameof(Handle));
			}
		}

		protected virtual void Dispose(bool disposing)
		{
			if (disposing == false) return;
			if (_process == null) return;

			_process.Dispose();
			_process = null;
		}

		private ExtendedProcess _process;
	}
}
