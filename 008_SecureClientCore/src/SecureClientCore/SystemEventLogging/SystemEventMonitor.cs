/*
 * Relays Windows session switch, ending and ended notifications from SystemEvents through this
 * class's own events, and polls power status on a background thread to raise PowerEvent. Start
 * sets IsRunning, subscribes the three session handlers and launches a worker thread. Stop removes
 * the subscriptions, clears IsRunning and aborts the worker, and Dispose calls Stop. The worker
 * keeps the last reported status in m_lastPowerEventArgs. It raises PowerEvent only when line
 * status or charge status changes, or when the battery percentage moves enough to count.
 */
using Microsoft.Win32;
using SecureClientCore.Logging;
using System;
using System.Threading;

namespace SecureClientCore.SystemEventLogging
{
    public class SystemEventMonitor: ISystemEventMonitor, IDisposable
    {
        public event EventHandler<SessionSwitchEventArgs> SessionSwitchEvent;
        public event EventHandler<SessionEndingEventArgs> SessionEndingEvent;
        public event EventHandler<SessionEndedEventArgs> SessionEndedEvent;
        public event EventHandler<PowerEventArgs> PowerEvent;

        /// <summary>
        /// Poll interval in seconds; the worker sleeps 1000 * m_seconds milliseconds, so 30 gives
        /// 30000 ms between reads.
        /// </summary>
        private readonly int m_seconds;
        private Thread m_powerThread;

        public bool IsRunning { get; private set; }

        /// <summary>
        /// Last reported status, null until the first poll, so the first poll always raises
        /// PowerEvent.
        /// </summary>
        private PowerEventArgs m_lastPowerEventArgs;

        private const int BATTERY_CRITICAL_LEVEL = 20;
        private const int BATTERY_NORMAL_STEP = 5;
        private const int BATTERY_CRITICAL_STEP = 1;

        private readonly ISystemInformation m_systemInformation;

        public SystemEventMonitor(int seconds, ISystemInformation systemInformation)
        {
            m_systemInformation = systemInformation;
            m_seconds = seconds;
            m_powerThread = new Thread(powerWorker);
        }

        private void SystemEvents_SessionSwitch(object sender, SessionSwitchEventArgs e)
        {
            if (SessionSwitchEvent != null)
            {
                SessionSwitchEvent(sender, e);
            }
        }

        private void SystemEvents_SessionEnding(object sender, SessionEndingEventArgs e)
        {
            if (SessionEndingEvent != null)
            {
                SessionEndingEvent(sender, e);
            }
        }

        private void SystemEvents_SessionEnded(object sender, SessionEndedEventArgs e)
        {
            if (SessionEndedEvent != null)
            {
                SessionEndedEvent(sender, e);
            }
        }

        /// <summary>
        /// Each pass reads the status, compares it with the last reported one, raises on a
        /// difference and then sleeps. Because it is a do-while, one poll always runs, and
        /// IsRunning is checked only after each sleep. An abort from Stop lands in the catch and is
        /// logged.
        /// </summary>
        protected void powerWorker()
        {
            try
            {
                do
                {
                    var powerStatus = m_systemInformation.PowerStatus;
                    var currentStatus = new PowerEventArgs(powerStatus.PowerLineStatus,
                        powerStatus.BatteryChargeStatus, powerStatus.BatteryLifePercent);

                    if (m_lastPowerEventArgs == null
                        || m_lastPowerEventArgs.PowerLineStatus != currentStatus.PowerLineStatus
                        || m_lastPowerEventArgs.BatteryChargeStatus != currentStatus.BatteryChargeStatus
                        || batteryLifeChangeReportable(m_lastPowerEventArgs.BatteryLifePercent, currentStatus.BatteryLifePercent))
                    {
                        // This is replaced only when an event is raised, so small moves add up
                        // against the last reported value rather than against the previous poll.
                        m_lastPowerEventArgs = currentStatus;
                        raisePowerEvent(this, currentStatus);

                    }

                    Thread.Sleep(1000 * m_seconds);
                }
                while (IsRunning);
            }
            catch (ThreadAbortException tae)
            {
                Logger.GetInstance().LogException(tae, "SystemEventLogger.cs", "powerWorker", "InvokeError");
            }
        }

        /// <summary>
        /// Above the critical level of 20, a move of fewer than 5 points is reported only if
        /// current is a multiple of 5, 0 or 100. For example, 47 to 49 is suppressed, while 47 to
        /// 45 is reported. At or below 20, any change is reported, such as 18 to 17.
        /// </summary>
        private bool batteryLifeChangeReportable(int previous, int current)
        {
            if (current == previous)
            {
                return false;
            }

            if (current > BATTERY_CRITICAL_LEVEL)
            {
                if (Math.Abs(current - previous) < BATTERY_NORMAL_STEP)
                {
                    // Changes must be in 5% increments for non-critical levels.
                    if (!(current % BATTERY_NORMAL_STEP == 0) && current != 0 && current != 100)
                    {
                        return false;
                    }
                }
            }
            else
            {
                if (current == 0 || previous == 0)
                {
                    return true;
                }
            }
            return true;
        }

        private void raisePowerEvent(object sender, PowerEventArgs e)
        {
            if (PowerEvent != null)
            {
                PowerEvent(sender, e);
            }
        }

        public void Start()
        {
            if (IsRunning)
                return;
            // Set before the worker starts, so its loop condition already holds when the first
            // pass ends.
            IsRunning = true;

            SystemEvents.SessionSwitch += SystemEvents_SessionSwitch;
            SystemEvents.SessionEnding += SystemEvents_SessionEnding;
            SystemEvents.SessionEnded += SystemEvents_SessionEnded;
            // A new Thread is created on each Start because a Thread object cannot be started a
            // second time.
            m_powerThread = new Thread(powerWorker);
            m_powerThread.Start();
        }

        public void Stop()
        {
            if (IsRunning)
            {
                SystemEvents.SessionEnded -= SystemEvents_SessionEnded;
                SystemEvents.SessionEnding -= SystemEvents_SessionEnding;
                SystemEvents.SessionSwitch -= SystemEvents_SessionSwitch;
                IsRunning = false;
                m_powerThread.Abort();
            }
        }

        public void Dispose()
        {
            Stop();
        }
    }
}
