/*
 * Polls a file's last-write time on a System.Timers.Timer and passes the path to the callback,
 * with false and true, whenever that time changes; the watch method sets a baseline and starts
 * polling, and Stop or Dispose halts it.
 */
using System;
using System.IO;
using System.Timers;

namespace Surpass.Common.DesktopManagement
{
    public class FileWatcher : IFileWatcher, IDisposable
    {
        #region Public Methods

        public void CheckFileModificationAndRunAction(string filePath, Action<string, bool, bool> uploadSecureFileAttach,
            int timeInterval)
        {
            var file = new FileInfo(filePath);
            // Baseline taken before the timer starts, so only later writes trigger the callback.
            _fileLastUpdatedTime = file.LastWriteTime;

            _fileWatchTimer = new Timer();
            // Interval is in milliseconds.
            _fileWatchTimer.Interval = timeInterval;
            _fileWatchTimer.Elapsed += delegate
            {
                // Elapsed runs on thread-pool threads and ticks can overlap, so the lock keeps
                // compare-and-update atomic.
                lock (syncLock)
                {
                    var lastUpdatedTime = new FileInfo(filePath).LastWriteTime;
                    if (_fileLastUpdatedTime == lastUpdatedTime)
                    {
                        return;
                    }

                    // Recorded before invoking, so one change reports once.
                    _fileLastUpdatedTime = lastUpdatedTime;
                    uploadSecureFileAttach?.Invoke(filePath, false, true);
                }
            };

            _fileWatchTimer.Enabled = true;
        }

        public void Stop()
        {
            if (_fileWatchTimer != null) _fileWatchTimer.Stop();
        }

        #endregion

        #region Private Fields

        private readonly object syncLock = new object();
        private bool _disposed;
        private DateTime _fileLastUpdatedTime;
        private Timer _fileWatchTimer;

        #endregion

        #region Dispose

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Repeat calls do nothing.
            if (_disposed) return;

            if (_fileWatchTimer != null) _fileWatchTimer.Stop();

            _disposed = true;
        }

        #endregion
    }
}
