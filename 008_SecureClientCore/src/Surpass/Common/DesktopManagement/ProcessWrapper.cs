/*
 * Wraps a System.Diagnostics.Process behind IProcess. It caches the Id, name and window title at
 * construction and forwards waits, kills and closing to the process. The process's Exited event is
 * rerouted through RaiseExited, so subscribers receive this wrapper as sender, and both events use
 * lock-free compare-and-swap subscription. Each wrapper owns a FileWatcher that backs Watch and
 * StopFileWatcher. Save and the name and title properties are virtual for derived types.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;
using Surpass.Common.Windows.HelperClasses;
using Surpass.Common.Windows.UnmanagedDlls;

namespace Surpass.Common.DesktopManagement
{
    /// <inheritdoc />
    public class ProcessWrapper : IProcess, IDisposable
    {
        private readonly Process _process;

        private readonly FileWatcher _fileWatcher;

        public ProcessAttachmentTypeEnum ProcessAttachmentType { get; private set; }

        private readonly object _eventLock = new object();
        /// <summary>
        /// Holds the combined subscriber list. It is replaced as a whole on each add or remove,
        /// never mutated.
        /// </summary>
        private EventHandler _exited;

        /// <inheritdoc />
        public event EventHandler Exited
        {
            // This retry loop builds the combined delegate from a snapshot. It swaps the result in
            // only if no other thread changed the field meanwhile; otherwise it rereads and tries
            // again, so concurrent subscriptions are not lost.
            add
            {
                EventHandler handler;

                do
                {
                    handler = _exited;

                } while (handler != Interlocked.CompareExchange(ref _exited, (EventHandler)Delegate.Combine(handler, value), handler));
            }
            remove
            {
                EventHandler handler;

                do
                {
                    handler = _exited;

                } while (handler != Interlocked.CompareExchange(ref _exited, (EventHandler)Delegate.Remove(handler, value), handler));
            }
        }
        /// <summary>
        /// Starts as an empty delegate, so the field holds a non-null value even before anyone
        /// subscribes.
        /// </summary>
        private EventHandler<Exception> _unhandledException = (s, e) => { };

        public event EventHandler<Exception> UnhandledException
        {
            add
            {
                EventHandler<Exception> handler;

                do
                {
                    handler = _unhandledException;

                } while (handler != Interlocked.CompareExchange(ref _unhandledException, (EventHandler<Exception>)Delegate.Combine(handler, value), handler));
            }
            remove
            {
                EventHandler<Exception> handler;

                do
                {
                    handler = _unhandledException;

                } while (handler != Interlocked.CompareExchange(ref _unhandledException, (EventHandler<Exception>)Delegate.Remove(handler, value), handler));
            }
        }

        /// <inheritdoc />
        public bool HasExited => _process.HasExited;

        /// <inheritdoc />
        public IntPtr MainWindowHandle => _process.MainWindowHandle;

        /// <inheritdoc />
        public virtual string MainWindowTitle { get; private set; }

        /// <inheritdoc />
        public virtual string ProcessName { get; private set; }

        /// <inheritdoc />
        public string ApplicationName
        {
            get
            {
                var description = string.Empty;

                // An exited process has no readable modules, so it yields an empty string instead.
                if (_process == null || _process.HasExited)
                {
                    return description;
                }

                try
                {
                    // Explorer gets a fixed display name, e.g. a process named "EXPLORER" also
                    // matches because the comparison ignores case.
                    if (_process.ProcessName.Equals("explorer", StringComparison.OrdinalIgnoreCase))
                    {
                        description = "Windows File Explorer";
                    }
                    else
                    {
                        description = _process.MainModule.FileVersionInfo.FileDescription;
                    }
                }
                catch (Exception)
                {
                    // Reading MainModule can throw, for example when access to the process is
                    // denied. In that case the name cached at construction is used.
                    description = ProcessName;
                }

                return description;
            }
        }

        /// <inheritdoc />
        public bool EnableRaisingEvents
        {
            get
            {
                return _process.EnableRaisingEvents;
            }
            set
            {
                _process.EnableRaisingEvents = value;
            }
        }

        public string DocId { get; set; }

        /// <inheritdoc />
        public bool RequiresSaveOnExit { get; set; }

        /// <inheritdoc />
        public bool IsExiting { get; internal set; }

        /// <inheritdoc />
        public int Id { get; private set; }

        /// <inheritdoc />
        public int ExitCode => _process.ExitCode;

        public ProcessWrapper(Process process)
        {
            if (process == null)
            {
                throw new NullReferenceException("Process can not to be null");
            }

            ProcessAttachmentType = ProcessAttachmentTypeEnum.Attached;
            _process = process;
            // Process raises Exited only while EnableRaisingEvents is true, which callers set
            // through the property above.
            _process.Exited += RaiseExited;
            _fileWatcher = new FileWatcher();

            // These values are copied now because Process members like ProcessName throw once the
            // process has exited. The cached copies stay readable afterwards.
            Id = process.Id;
            ProcessName = _process.ProcessName;
            MainWindowTitle = _process.MainWindowTitle;
        }

        /// <inheritdoc />
        public virtual void Kill()
        {
            // IsExiting is set before killing, so it is already true when Exited fires.
            // WaitForExit blocks until the kill completes. After Close, members that read the
            // underlying process, such as HasExited, throw; the cached Id and name do not.
            IsExiting = true;
            _process.Kill();
            _process.WaitForExit();
            _process.Close();
        }

        /// <inheritdoc />
        public void WaitForExit()
        {
            _process.WaitForExit();
        }

        /// <inheritdoc />
        public void Refresh()
        {
            _process.Refresh();
            // Process caches window information, so Refresh must run first or the title would stay
            // stale.
            MainWindowTitle = _process.MainWindowTitle;
        }

        /// <inheritdoc />
        public bool WaitForInputIdle()
        {
            return _process.WaitForInputIdle();
        }

        /// <inheritdoc />
        public bool WaitForInputIdle(int timeout)
        {
            return _process.WaitForInputIdle(timeout);
        }

        /// <inheritdoc />
        public virtual void Dispose()
        {
            // Marks the wrapper as exiting before releasing the process, matching Kill.
            IsExiting = true;
            if (_process != null)
            {
                _process.Dispose();
            }
        }

        /// <inheritdoc />
        public void BringToFront(IntPtr handle, IntPtr ownerHandle, Func<IntPtr, IntPtr, bool, bool> bringToFront)
        {
            // The handles are passed through unchanged, with false always given as the third
            // argument.
            bringToFront(handle, ownerHandle, false);
        }

        /// <inheritdoc />
        public void Watch(string filePath, Action<string, bool, bool> watchingAction, int timeInterval)
        {
            _fileWatcher.CheckFileModificationAndRunAction(filePath, watchingAction, timeInterval);
        }

        /// <inheritdoc />
        public void StopFileWatcher()
        {
            // Stops only the watcher started by Watch; the process itself is untouched.
            _fileWatcher.Stop();
        }

        /// <inheritdoc />
        public virtual void Save()
        {
        }

        /// <inheritdoc />
        public void Close()
        {
            _process.Close();
        }

        protected virtual void RaiseExited(object sender, EventArgs e)
        {
            EventHandler handler;
            // The delegate is copied to a local first, so invoking it is unaffected by
            // subscriptions changing concurrently.
            lock (_eventLock)
            {
                handler = _exited;
            }
            handler?.Invoke(this, e);
        }
    }
}
