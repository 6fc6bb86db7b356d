/*
 * Adapts a System.Diagnostics process to IProcess, caching its name, title and id at construction
 * and forwarding waits, kill and close to it. The process's Exited event is passed on as the
 * wrapper's own Exited, with the wrapper as sender, once EnableRaisingEvents is set. Each wrapper
 * owns a FileWatcher driven by Watch and StopFileWatcher. Kill and Dispose mark the wrapper as
 * exiting, and Save does nothing here, leaving it to subclasses.
 */
using System;
using System.Diagnostics;
using ProcessAttachmentTypeEnum = Surpass.Common.DesktopManagement.LockDownTypeEnum.AttachmentTypeEnum;

namespace Surpass.Common.DesktopManagement
{
    public class ProcessWrapper : IProcess, IDisposable
    {
        public event EventHandler Exited;
        public event EventHandler<Exception> UnhandledException;

        private readonly Process _process;
        private readonly FileWatcher _fileWatcher;
        private readonly object _eventLock;

        public ProcessWrapper(Process process)
        {
            _eventLock = new object();
            // A no-op subscriber is attached so UnhandledException starts with a handler.
            UnhandledException += delegate { };

            // A null process throws NullReferenceException here rather than failing later on first
            // use.
            if (process == null)
            {
                throw new NullReferenceException("Process object is null");
            }

            ProcessAttachmentType = ProcessAttachmentTypeEnum.Unknown;
            _process = process;
            MainWindowTitle = _process.MainWindowTitle;
            ProcessName = _process.ProcessName;
            Id = process.Id;
            _fileWatcher = new FileWatcher();

            _process.Exited += RaiseExited;

        }

        public ProcessAttachmentTypeEnum ProcessAttachmentType { get; private set; }
        public bool HasExited => _process.HasExited;
        public IntPtr MainWindowHandle => _process.MainWindowHandle;
        /// <summary>
        /// The title is cached at construction and updated only by Refresh.
        /// </summary>
        public virtual string MainWindowTitle { get; private set; }
        public virtual string ProcessName { get; private set; }

        public string ApplicationName
        {
            get
            {
                var name = string.Empty;

                // An exited process gives an empty name without reading its modules.
                if (_process.HasExited)
                {
                    return name;
                }

                try
                {
                    // Notepad is named directly; other processes use their main module's file
                    // description, and if reading it throws, the cached process name is used.
                    if (_process.ProcessName.Equals("Notepad", StringComparison.InvariantCultureIgnoreCase))
                    {
                        name = "Notepad";
                    }
                    else
                    {
                        name = _process.MainModule.FileVersionInfo.FileDescription;
                    }
                }
                catch (Exception)
                {
                    name = ProcessName;
                }

                return name;
            }
        }

        public bool EnableRaisingEvents
        {
            get { return _process.EnableRaisingEvents; }
            set { _process.EnableRaisingEvents = value; }
        }

        public string DocId { get; set; }
        public bool RequiresSaveOnExit { get; set; }
        public bool IsExiting { get; internal set; }
        public int Id { get; private set; }

        public int ExitCode
        {
            get { return _process.ExitCode; }
        }

        public virtual void Kill()
        {
            // Set before killing, so it stays true even if the kill fails; Kill then waits for
            // exit and closes the handle, ignoring any exception.
            IsExiting = true;

            try
            {
                _process.Kill();
                _process.WaitForExit();
                _process.Close();
            }
            catch (Exception)
            {
            }
        }

        public void WaitForExit()
        {
            _process.WaitForExit();
        }

        public void Refresh()
        {
            _process.Refresh();
            // Refresh discards the process's cached data, so the title is read again here; the
            // other cached values are not.
            MainWindowTitle = _process.MainWindowTitle;
        }

        public bool WaitForInputIdle()
        {
            return _process.WaitForInputIdle();
        }

        public bool WaitForInputIdle(int timeout)
        {
            return _process.WaitForInputIdle(timeout);
        }

        public virtual void Dispose()
        {
            IsExiting = true;

            if (_process != null)
            {
                _process.Dispose();
            }
        }

        public void BringToFront(IntPtr handle, IntPtr ownerHandle, Func<IntPtr, IntPtr, bool, bool> bringToFront)
        {
            // Passes false as the third argument; the delegate does the work, and a null delegate
            // is skipped.
            bringToFront?.Invoke(handle, ownerHandle, false);
        }

        public void Watch(string filePath, Action<string, bool, bool> watchingAction, int timeInterval)
        {
            _fileWatcher.CheckFileModificationAndRunAction(filePath, watchingAction, timeInterval);
        }

        public void StopFileWatcher()
        {
            _fileWatcher.Stop();
        }

        public virtual void Save()
        {
            // Do Nothing
        }

        public void Close()
        {
            _process.Close();
        }

        protected virtual void RaiseExited(object sender, EventArgs e)
        {
            EventHandler tempExited;
            // The handler list is copied under the lock and invoked outside it, so handlers run
            // without holding the lock.
            lock (_eventLock)
            {
                tempExited = Exited;
            }

            tempExited?.Invoke(this, e);
        }
    }
}
