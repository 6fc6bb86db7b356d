/*
 * Kills the owning process of each window in the list that the monitor hands over, using the
 * helper's kill-by-id call.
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

        /// <summary>
        /// Several windows of one process can be in the list, so the same process id may be passed
        /// to the kill call more than once. An empty list does nothing.
        /// </summary>
        public void KillChildWindowsOfSoundSettings(List<COpenedWindowDetails> openedWindowsList)
        {
            foreach (COpenedWindowDetails openedWindow in openedWindowsList)
            {
                try
                {
                    _helperMethods.KillProcessById(openedWindow.WindowProcessId);
                }
                catch (CCoreException ex)
                {
                    // Only CCoreException is caught and logged, so one failed kill does not stop
                    // the rest. Any other exception type leaves the loop and reaches the caller.
                    Logger.GetInstance()
                        .LogException(ex, nameof(AntiCheatKiller), "Error Killing Child Windows Of Sound Dialog Box",
                            205);
                    //ignored
                }
            }
        }
    }
}
