/*
 * Keeps the ordered keycodes of a multi-keycode launch and can resume the list at a stored
 * keycode.
 */
namespace SecureClientCore.CommandLineArgs
{
    using System.Collections.Generic;

    public class MultipleKeycodes
    {
        public MultipleKeycodes(List<BatteryKeycode> keyCodes)
        {
            KeyCodes = keyCodes;
        }

        public MultipleKeycodes()
            : this(new List<BatteryKeycode>())
        {
        }

        public List<BatteryKeycode> KeyCodes { get; set; }

        public void Restore(string storedKeyCode)
        {
            if (KeyCodes != null)
            {
                // Drops every keycode before the first exact, case-sensitive match, e.g. A,B,C
                // restored at B leaves B,C with B's SuppressCandidateDetails cleared; no match
                // leaves the list untouched.
                var restoreIndex = KeyCodes.FindIndex(x => x.Keycode == storedKeyCode);

                if (restoreIndex >= 0)
                {
                    KeyCodes.RemoveRange(0, restoreIndex);
                    KeyCodes[0].SuppressCandidateDetails = false;
                }
            }
        }
    }
}
