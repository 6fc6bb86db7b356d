/*
 * Watches power and session state and re-raises changes as this class's events. A worker thread
 * polls the power status every m_seconds. It raises PowerEvent on the first poll, when line or
 * charge status changes, or when the battery percentage moves by a step. Session ended, ending and
 * switch notifications from the static SystemEvents are forwarded to the matching events. Start
 * must run before anything is raised; Stop unsubscribes, clears IsRunning and aborts the worker;
 * Dispose just calls Stop.
 */
using Microsoft.Win32;
using SecureClientCore.Logging;
using System;
using System.Threading;

namespace SecureClientCore.SystemEventLogging
{
    public class SystemEventMonitor : ISystemEventMonitor, IDisposable
    {
        public event EventHandler<SessionSwitchEventArgs> SessionSwitchEvent;

        public event EventHandler<SessionEndingEventArgs> SessionEndingEvent;

        public event EventHandler<SessionEndedEventArgs> SessionEndedEvent;

        public event EventHandler<PowerEventArgs> PowerEvent;

        public bool IsRunning { get; private set; }

        /// <summary>
        /// Polling interval in seconds; the worker multiplies it by 1000 for Thread.Sleep.
        /// </summary>
        private readonly int m_seconds;
        private Thread m_powerThread;
        /// <summary>
        /// Last reported snapshot; null until the first report, so the first poll always raises
        /// PowerEvent.
        /// </summary>
        private PowerEventArgs m_lastPowerEventArgs;
        private const int BATTERY_CRITICAL_LEVEL = 20;
        private const int BATTERY_NORMAL_STEP = 5;
        private const int BATTERY_CRITICAL_STEP = 1;
        private readonly ISystemInformation m_systemInformation;

        public SystemEventMonitor(int seconds, ISystemInformation systemInformation)
        {
            m_seconds = seconds;
            m_systemInformation = systemInformation;
            // Start replaces this thread with a new one before starting it.
            m_powerThread = new Thread(powerWorker);
            IsRunning = false;
        }

        protected void powerWorker()
        {
            try
            {
                // The body runs at least once; after Stop clears IsRunning, the loop ends only
                // once the current sleep finishes.
                do
                {
                    IPowerStatus powerStatus = m_systemInformation.PowerStatus;
                    PowerEventArgs pwea = new PowerEventArgs(powerStatus.PowerLineStatus, powerStatus.BatteryChargeStatus, powerStatus.BatteryLifePercent);
                    if (m_lastPowerEventArgs == null ||
                        m_lastPowerEventArgs.PowerLineStatus != pwea.PowerLineStatus ||
                        m_lastPowerEventArgs.BatteryChargeStatus != pwea.BatteryChargeStatus ||
                        isSteppedLow(m_lastPowerEventArgs.BatteryLifePercent, pwea.BatteryLifePercent))
                    {
                        m_lastPowerEventArgs = pwea;
                        powerEvent(this, pwea);
                    }
                    System.Threading.Thread.Sleep(1000 * m_seconds);
                } while (IsRunning == true);
            }
            catch (System.Threading.ThreadAbortException tae)
            {
                Logger.GetInstance().LogException(tae, "Power Monitor Worker / powerWorker()", "System Event Log monitoring", 500);
            }
        }

        private bool isSteppedLow(int previous, int current)
        {
            // Above 20% a change must reach 5 points; at or below 20% any 1-point change counts.
            int step = current <= BATTERY_CRITICAL_LEVEL ? BATTERY_CRITICAL_STEP : BATTERY_NORMAL_STEP;
            if (previous == current)
                return false;
            // Example: 50 to 45 gives a difference of 5, which reaches the step, so it reports.
            if (Math.Abs(current - previous) >= step)
                return true;
            // A smaller move that lands on a multiple of the step also reports, e.g. 47 to 45 (45
            // % 5 == 0), while 47 to 46 does not.
            if (current % step == 0 && current != 0 && current != BATTERY_CRITICAL_LEVEL)
                return true;
            if (current == 0 && previous != 0)
                return true;
            if (current == BATTERY_CRITICAL_LEVEL && previous != BATTERY_CRITICAL_LEVEL)
                return true;
            return false;
        }
        /// <summary>
        /// The null check skips raising when nobody has subscribed.
        /// </summary>
        private void powerEvent(object sender, PowerEventArgs e)
        {
            if (this.PowerEvent != null)
            {
                this.PowerEvent(sender, e);
            }
        }

        private void sessionEvent(object sender, SessionSwitchEventArgs e)
        {
            if (this.SessionSwitchEvent != null)
            {
                this.SessionSwitchEvent(sender, e);
            }
        }
        /// <summary>
        /// The overloads differ only by argument type, so each SystemEvents handler in Start and
        /// Stop binds to its own forwarder.
        /// </summary>
        private void sessionEvent(object sender, SessionEndingEventArgs e)
        {
            if (this.SessionEndingEvent != null)
            {
                this.SessionEndingEvent(sender, e);
            }
        }
        private void sessionEvent(object sender, SessionEndedEventArgs e)
        {
            if (this.SessionEndedEvent != null)
            {
                this.SessionEndedEvent(sender, e);
            }
        }

        public void Start()
        {
            // A second Start is ignored, so handlers are not subscribed twice.
            if (IsRunning)
                return;
            IsRunning = true;
            m_powerThread = new Thread(powerWorker);
            m_powerThread.Start();
            SystemEvents.SessionEnded += new SessionEndedEventHandler(this.sessionEvent);
            SystemEvents.SessionEnding += new SessionEndingEventHandler(this.sessionEvent);
            SystemEvents.SessionSwitch += new SessionSwitchEventHandler(this.sessionEvent);
        }

        public void Stop()
        {
            if (IsRunning)
            {
                // A new delegate for the same target and method compares equal, so removal
                // detaches the handler added in Start.
                SystemEvents.SessionEnded -= new SessionEndedEventHandler(this.sessionEvent);
                SystemEvents.SessionEnding -= new SessionEndingEventHandler(this.sessionEvent);
                SystemEvents.SessionSwitch -= new SessionSwitchEventHandler(this.sessionEvent);
                IsRunning = false;
                // Abort raises ThreadAbortException in the worker, which is caught and logged
                // there.
                m_powerThread.Abort();
            }
        }

        public void Dispose()
        {
            Stop();
        }
    }
}
