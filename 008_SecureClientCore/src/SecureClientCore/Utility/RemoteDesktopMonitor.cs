namespace SecureClientCore.Utility
{
    using System;
    using System.Threading;
    using SecureClientCore.Logging;

    /// <summary>
    /// Remote desktop monitor.
    /// </summary>
    public class RemoteDesktopMonitor
    {
        /// <summary>
        /// This is the constants that should be retrieved from a file.
        /// </summary>
        private static readonly IConstants Constants = new CConstantsFactory().GetConstants();

        /// <summary>
        /// The logger reference.
        /// </summary>
        private readonly SecureClient.Common.ILogger Logger = SecureClientCore.Logging.Logger.GetInstance();

        /// <summary>
        /// The event notification that the remote desktop is running.
        /// Subscribers should use this to take action on the remote desktop running event.
        /// </summary>
        public event Action RemoteDesktopHasBeenConnected;

        /// <summary>
        /// The flag used to check whether the thread is already running or not.
        /// </summary>
        private bool IsProcessMonitoringThreadRunning;

        /// <summary>
        /// The remote desktop monitor thread refernce.
        /// </summary>
        private Thread RemoteDesktopMonitorThread;

        /// <summary>
        /// The instance.
        /// </summary>
        private static RemoteDesktopMonitor Instance;

        /// <summary>
        /// Starts the remote desktop monitoring thread.
        /// </summary>
        public void StartRemoteDesktopMonitoringThread()
        {
            // The flag is only ever set to true here, so monitoring starts at most once per
            // instance, even after the watcher has ended or been aborted.
            if (IsProcessMonitoringThreadRunning)
            {
                return;
            }

            IsProcessMonitoringThreadRunning = true;
            // Each run gets its own thread, so the detection loop's sleeps never block the caller.
            RemoteDesktopMonitorThread = new Thread(RemoteDesktopMonitoringWatcher);
            RemoteDesktopMonitorThread.Start();
        }

        /// <summary>
        /// Stops the remote desktop monitor thread.
        /// </summary>
        public void Stop()
        {
            // Abort raises a ThreadAbortException inside the watcher. The handler below logs it
            // and does not restart the thread.
            RemoteDesktopMonitorThread.Abort();
        }

        /// <summary>
        /// Gets the instance.
        /// </summary>
        /// <returns>
        /// The <see cref="RemoteDesktopMonitor"/>.
        /// </returns>
        public static RemoteDesktopMonitor GetInstance()
        {
            // The instance is created on first use, and every later call returns that same object.
            return Instance = Instance ?? new RemoteDesktopMonitor();
        }

        /// <summary>
        /// The thread that continously watches the processes to verify whether the remote desktop is running or not at defined interval.
        /// </summary>
        private void RemoteDesktopMonitoringWatcher()
        {
            try
            {
                while (true)
                {
                    // The check runs before the first sleep, so a session that already exists at
                    // start is reported without waiting a full interval.
                    if (SecureClient.Common.RemoteDesktopChecker.IsRemoteDesktopRunning())
                    {
                        // With no subscribers, nothing is logged or raised, yet the loop still
                        // ends below. Anyone who subscribes later never hears about this session.
                        if (null != RemoteDesktopHasBeenConnected)
                        {
                            Logger.LogEvent(Constants.INFORMATION_REMOTE_DESKTOP_IS_RUNNING_SCREEN_TEXT, Constants.SECURECLIENT_CATEGORY, Constants.REMOTE_DESKTOP_MONITORING_THREAD_SOURCE_DETAILS, global::System.Convert.ToInt32(Constants.INFORMATION_EVENT_ID));
                            RemoteDesktopHasBeenConnected();
                        }

                        // The loop stops after the first detection, so listeners are told at most
                        // once and monitoring then ends.
                        break;
                    }

                    // The interval is set in seconds. For example, 5 gives Sleep(5000)
                    // milliseconds.
                    Thread.Sleep(1000 * Constants.REMOTE_DESKTOP_MONITORING_INTERVAL_IN_SECONDS);
                }
            }
            catch (ThreadAbortException abortException)
            {
                // An abort is expected when Stop is called, so it is logged with the informational
                // id and the watcher is not restarted.
                Logger.LogException(abortException, Constants.SECURECLIENT_CATEGORY, Constants.REMOTE_DESKTOP_MONITORING_THREAD_SOURCE_DETAILS, global::System.Convert.ToInt32(Constants.INFORMATIONAL_EVENT_ID));
            }
            catch (Exception e)
            {
                Logger.LogError(Constants.EXCEPTION_STRING_PREFIX + e.Message, Constants.SECURECLIENT_CATEGORY, Constants.REMOTE_DESKTOP_MONITORING_THREAD_SOURCE_DETAILS, global::System.Convert.ToInt32(Constants.ERROR_EVENT_ID));

                // Any other failure starts a fresh watcher thread after one interval and stores it,
                // so Stop aborts the new thread. The running flag stays true throughout.
                Thread.Sleep(1000 * Constants.REMOTE_DESKTOP_MONITORING_INTERVAL_IN_SECONDS);
                RemoteDesktopMonitorThread = new Thread(RemoteDesktopMonitoringWatcher);
                RemoteDesktopMonitorThread.Start();
            }
        }
    }
}
