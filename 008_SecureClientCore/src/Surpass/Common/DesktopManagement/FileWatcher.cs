/*
 * Polls a file's last-write time on a timer and calls the supplied callback with the path and the
 * flags true and false whenever that time differs from the last one seen. The starting time is
 * recorded before polling, so only later writes trigger the callback.
 */
using System;
using System.IO;
using System.Timers;

namespace Surpass.Common.DesktopManagement {

    public class FileWatcher : IFileWatcher, IDisposable {

        public void CheckFileModificationAndRunAction(string filePath, System.Action<string, bool, bool> uploadSecureFileAttach, int timeInterval)
        {
            var fileInfo = new FileInfo(filePath);
            _fileLastUpdatedTime = fileInfo.LastWriteTime;
            _fileWatchTimer = new Timer();
            _fileWatchTimer.Elapsed += (object sender, ElapsedEventArgs e) =>
            {
                // System.Timers.Timer can raise Elapsed on overlapping pool threads, so the lock
                // stops two ticks from both seeing the old time and calling the callback twice.
                lock (syncLock)
                {
                    var lastInfo = new FileInfo(filePath);
                    var updatedTime = lastInfo.LastWriteTime;
                    if (_fileLastUpdatedTime == updatedTime)
                    {
                        return;
                    }
                    _fileLastUpdatedTime = updatedTime;
                    uploadSecureFileAttach(filePath, true, false);
                }
            };

            // Interval is in milliseconds, so 5000 checks every five seconds; setting Enabled
            // starts repeated ticks.
            _fileWatchTimer.Interval = timeInterval;
            _fileWatchTimer.Enabled = true;
		}

        public void Stop()
        {
            if (_fileWatchTimer != null)
            {
                _fileWatchTimer.Stop();
            }
        }

        private bool _disposed;
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        protected virtual void Dispose(bool disposing)
        {
            // The flag makes repeat Dispose calls return early.
            if (_disposed)
            {
                return;
            }
            if (_fileWatchTimer != null)
            {
                _fileWatchTimer.Stop();
            }
            _disposed = true;
        }

        private readonly object syncLock = new object();
        private DateTime _fileLastUpdatedTime;
        private Timer _fileWatchTimer;
    }
}
