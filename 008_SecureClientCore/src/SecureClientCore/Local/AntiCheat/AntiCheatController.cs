/*
 * Runs the window monitor in a loop on the calling thread, one pass and then a 100 ms sleep, until
 * Stop clears the Started flag. A disabled config makes Start return at once.
 */
using System.Threading;

namespace SecureClientCore.Local.AntiCheat
{
    public class AntiCheatController : IAntiCheatController
    {
        private readonly IAntiCheatMonitor _antiCheatMonitor;
        private readonly IAntiCheatControllerConfigObject _configObject;

        public AntiCheatController()
        {
        }

        public AntiCheatController(IAntiCheatControllerConfigObject configObject, IAntiCheatMonitor antiCheatMonitor)
        {
            _configObject = configObject;
            _antiCheatMonitor = antiCheatMonitor;
        }

        public bool Started { get; private set; }

        /// <summary>
        /// Start blocks its caller for as long as the loop runs, so Stop has to come from another
        /// thread.
        /// </summary>
        public void Start()
        {
            if (Started || !_configObject.Enabled)
                return;

            Started = true;
            // Started is rechecked only after each pass and sleep, so Stop takes effect once the
            // current pass and sleep finish.
            while (Started)
            {
                _antiCheatMonitor.MonitorAllOpenedWindows();
                Thread.Sleep(100);
            }
        }

        public void Stop()
        {
            if (Started)
            {
                Started = false;
            }
        }
    }
}
