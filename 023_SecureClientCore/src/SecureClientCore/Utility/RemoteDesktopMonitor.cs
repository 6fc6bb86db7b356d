using System;
using SecureClient.Common;
using SecureClientCore.Logging;
using System.Threading;

namespace SecureClientCore.Utility
{
    /// <summary>
    /// Holds one shared monitor. Callers get it through GetInstance, and the main form subscribes
    /// to its event.
    /// </summary>
    public class RemoteDesktopMonitor
    {
        private static readonly IConstants Constants = new CConstantsFactory().GetConstants();
        private readonly ILogger Logger = SecureClientCore.Logging.Logger.GetInstance();

        /// <summary>
        /// Event subscribed to by the main form to notify that a connection to Remote Desktop Connection application
        /// has been established.
        /// </summary>
        public event Action RemoteDesktopHasBeenConnected;

        /// <summary>
        /// Tracks the singleton instance of this class.
        /// </summary>
        private static RemoteDesktopMonitor Instance;

        /// <summary>
        /// Keeps track of whether or not the process monitoring thread is running.
        /// </summary>
        private bool IsProcessMonitoringThreadRunning = false;

        /// <summary>
        /// The thread that is responsible for monitoring ES system processes.
        /// </summary>
        private Thread RemoteDesktopMonitorThread = null;

        /// <summary>
        /// Enables the secure client to monitor remote desktop connections to
        /// the ES system.
        /// </summary>
        public void StartRemoteDesktopMonitoringThread()
        {
            // The flag is only ever set to true, so once the monitor has been started, later calls
            // never start another thread.
            if (IsProcessMonitoringThreadRunning)
            {
                return;
            }

            IsProcessMonitoringThreadRunning = true;

            RemoteDesktopMonitorThread = new Thread(
                RemoteDesktopMonitoringThreadFunction);

            RemoteDesktopMonitorThread.Start();
        }

        public void Stop()
        {
            RemoteDesktopMonitorThread.Abort();
        }

        /// <summary>
        /// Gives out a bit of the actual singleton! :D
        /// </summary>
        /// <returns></returns>
        public static RemoteDesktopMonitor GetInstance()
        {
            if (Instance == null)
            {
                Instance = new RemoteDesktopMonitor();
            }

            return Instance;
        }

        //////////////////////////////////////////////////////////////////////////////
        /// PRIVATE METHODS
        //////////////////////////////////////////////////////////////////////////////
        /// <summary>
        /// Monitors remote desktop connections to the secure client machine.
        /// </summary>
        private void RemoteDesktopMonitoringThreadFunction()
        {
            try
            {
                // The loop runs until a remote desktop session is found. It then returns, so each
                // thread reports at most once.
                while (true)
                {
                    // Is an instance of remote desktop running?
                    if (RemoteDesktopChecker.IsRemoteDesktopRunning())
                    {
                        // If nothing has subscribed at the moment of detection, the thread still
                        // returns and no notification is sent.
                        if (RemoteDesktopHasBeenConnected != null)
                        {
                            // Log as message, then notify main form.
                            Logger.LogEvent("RemoteDesktopMonitorThread", "Remote_Desktop_Thread",
                                "RemoteDesktopMonitorThreadFunction", "Notify main form that a connection to "
                                + "Remote_Desktop_Thread has been successfully established.");

                            // This is raised on the monitoring thread, not the UI thread, so a
                            // Windows Forms subscriber has to marshal back to its own thread
                            // before touching controls.
                            RemoteDesktopHasBeenConnected();
                        }

                        return;
                    }
                    else
                    {
                        // Sleeping for 2 seconds (configurable from constants class) allows
                        // us to maintain a good balance between "fast" retrieval of 
                        // notifications and "slow" memory leakage.
                        Thread.Sleep(1000 * Constants.REMOTE_DESKTOP_MONITORING_INTERVAL_IN_SECONDS);
                    }
                }
            }
            catch (ThreadAbortException threadAbortException)
            {
                // When this catch block ends, the runtime raises the abort again automatically, so
                // the thread stops after logging.
                Logger.LogException(threadAbortException, "Remote_Desktop_Thread",
                    "RemoteDesktopMonitorThreadFunction",
                    "Remote Desktop connection check thread might be" +
                    " forced to stop because the machine is trying to leave sync. " +
                    "This might be because the person that booked the myplc machine " +
                    "might have manually closed the machine.");
            }
            catch (Exception ex)
            {
                Logger.LogError("Could not check remote desktop connections: " + ex.Message,
                    "Remote_Desktop_Thread", "RemoteDesktopMonitorThreadFunction");

                // Any other error starts a fresh thread running this same function, so monitoring
                // goes on. The failed thread then returns.
                Thread.Sleep(1000 * Constants.REMOTE_DESKTOP_MONITORING_INTERVAL_IN_SECONDS);
                RemoteDesktopMonitorThread = new Thread(RemoteDesktopMonitoringThreadFunction);
                RemoteDesktopMonitorThread.Start();

                return;
            }
        }
    }
}
