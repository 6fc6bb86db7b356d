/*
 * Copies the anti-cheat enabled flag from the constants once, at construction.
 */
using SecureClientCore.Utility;

namespace SecureClientCore.Local.AntiCheat
{
    public class AntiCheatControllerConfigObject : IAntiCheatControllerConfigObject
    {
        public AntiCheatControllerConfigObject(IConstants consts)
        {
            Enabled = consts.ANTI_CHEAT_ENABLED;
        }

        public bool Enabled { get; private set; }
    }
}
