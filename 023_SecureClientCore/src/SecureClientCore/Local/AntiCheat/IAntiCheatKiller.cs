/*
 * Takes a list of opened-window details and acts on child windows of sound settings.
 */
using System.Collections.Generic;
using SecureClientCore.Local.AntiCheat;

namespace SecureClientCore.Local.AntiCheat
{
    public interface IAntiCheatKiller
    {
        void KillChildWindowsOfSoundSettings(List<COpenedWindowDetails> openedWindowsList);
    }
}
