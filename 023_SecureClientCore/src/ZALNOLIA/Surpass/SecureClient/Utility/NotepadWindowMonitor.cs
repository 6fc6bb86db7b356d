/*
 * Watches the most recently started Notepad process after a file is opened, and invokes a callback
 * with that file's path once the process exits. StartMonitoring records the path, picks the newest
 * notepad process and launches a background task. MonitorNotepadClosure polls that task for the
 * exit, and StopMonitoring cancels it. The path, the process and the cancellation source are
 * shared fields, so a second StartMonitoring call replaces the values that a running task reads.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using SecureClient.Common;

namespace ZALNOLIA.Surpass.SecureClient.Utility
{
    public class NotepadWindowMonitor
    {
        private Process _notepadProcess;
        private readonly Action<string> _onNotepadClosing;
        private string _monitoredFilePath;
        private CancellationTokenSource _cancellationTokenSource;
        private readonly ILogger _logger;

        public NotepadWindowMonitor(Action<string> onNotepadClosing, ILogger logger)
        {
            this._onNotepadClosing = onNotepadClosing;
            this._logger = logger;
        }

        public void StartMonitoring(string filePath)
        {
            try
            {
                _monitoredFilePath = filePath;

                // Nothing is watched when the file does not exist or no notepad process is
                // running, although the path is still stored.
                if (!File.Exists(filePath))
                    return;

                _notepadProcess = FindNotepadProcess();

                if (_notepadProcess == null)
                    return;

                _cancellationTokenSource = new CancellationTokenSource();
                var cancellationToken = _cancellationTokenSource.Token;
                // The task is not awaited, so MonitorNotepadClosure logs its own exceptions.
                Task.Run(() => MonitorNotepadClosure(cancellationToken), cancellationToken);
            }
            catch (Exception ex)
            {
                _logger.LogException(ex, "NotepadWindowMonitor", "StartMonitoring");
            }
        }

        private Process FindNotepadProcess()
        {
            try
            {
                var notepadProcesses = Process.GetProcessesByName("notepad");
                if (notepadProcesses.Length == 0)
                    return null;
                var newestNotepadProcess = notepadProcesses[0];
                // Reading StartTime can throw, for example when a process has already exited or
                // cannot be queried, so such entries are skipped and the first element stays the
                // fallback.
                for (var i = 0; i < notepadProcesses.Length; i++)
                {
                    var notepadProcess = notepadProcesses[i];
                    try
                    {
                        if (notepadProcess.StartTime > newestNotepadProcess.StartTime)
                            newestNotepadProcess = notepadProcess;
                    }
                    catch { }
                }
                return newestNotepadProcess;
            }
            catch (Exception ex)
            {
                _logger.LogException(ex, "NotepadWindowMonitor", "FindNotepadProcess");
                return null;
            }
        }

        public void StopMonitoring()
        {
            try
            {
                _cancellationTokenSource?.Cancel();
                _cancellationTokenSource?.Dispose();
            }
            catch (Exception ex)
            {
                _logger.LogException(ex, "NotepadWindowMonitor", "StopMonitoring");
            }
        }

        private void MonitorNotepadClosure(CancellationToken cancellationToken)
        {
            try
            {
                if (_notepadProcess == null)
                    return;
                // Waits in 317 ms steps, so a cancellation is noticed within one step even while
                // the process keeps running.
                while (!_notepadProcess.WaitForExit(317))
                {
                    if (cancellationToken.IsCancellationRequested)
                        return;
                }

                // The callback fires only after a real exit, following a 93 ms pause, and never
                // after a cancellation.
                if (!cancellationToken.IsCancellationRequested)
                {
                    Thread.Sleep(93);
                    _onNotepadClosing?.Invoke(_monitoredFilePath);
                }
            }
            catch (Exception ex)
            {
                _logger.LogException(ex, "NotepadWindowMonitor", "MonitorNotepadClosure");
            }
            finally
            {
                // Cancels and disposes the token source when the loop ends, whether it ended
                // through exit, cancellation or error.
                StopMonitoring();
            }
        }
    }
}
