/*
 * Terminates the owning process of each window the monitor flagged, one at a time, logging a core
 * exception for a kill that fails and moving on to the next.
 */
using System.Collections.Generic;
using SecureClientCore.Logging;
using SecureClientCore.Utility;

namespace SecureClientCore.Local.AntiCheat
{
    public class AntiCheatKiller : IAntiCheatKiller
    {
        private readonly IAntiCheatKillerConfigObject _antiCheatKillerConfigObject;
        private readonly IHelperMethods _helperMethods;

        public AntiCheatKiller(IAntiCheatKillerConfigObject configObject, IHelperMethods helperMethods)
        {
            _helperMethods = helperMethods;
            _antiCheatKillerConfigObject = configObject;
        }

        public void KillChildWindowsOfSoundSettings(List<COpenedWindowDetails> openedWindowsList)
        {
            // A failed kill does not stop the loop, but only CCoreException is caught, so other
            // exception types propagate to the caller.
            foreach (var window in openedWindowsList)
                try
                {
                    _helperMethods.KillProcessById(window.WindowProcessId);
                }
                catch (CCoreException scEx)
                {
                    Logger.GetInstance().LogException(scEx, "KillSoundSettingsChildWindows", "AntiCheatKiller", 370);
                }
        }
    }
}
