/*
 * Turns a typed keycode string such as keycode*is*ls into a sanitized keycode and a set of
 * suppression flags. The text before the first asterisk is cleaned by KeycodeSanitizeHelper and
 * becomes Keycode. Every asterisk-separated segment is compared against short codes, and each code
 * found switches on its Suppress property.
 */
using System.Collections.Generic;
using System.Linq;
using SecureClientCore.Utility;

namespace SecureClientCore.CommandLineArgs
{
    public class BatteryKeycode
    {
        /*
         * Looking to support keycodes in the style of 
         * 
         * C1299LKSaMiL9UAbVPLaS677x * is, ls
         * C1299LKSaMiL9UAbVPLaS678x * 
         * C1299LKSaMiL9UAbVPLaS679x * is
         * C1299LKSaMiL9UAbVPLaS670x * ls
         * 
         * keycode * config
         */

        private const string IntroSection = "is";
        private const string LastSection = "ls";
        private const string CandidateDetails = "cd";
        private const string NDA = "nda";
        private const string OutroSection = "fs";
        private const string MicrophoneCheck = "mc";
        private const string TestSubmissionDialog = "tsd";

        public BatteryKeycode(string keycode)
        {
            // Split always yields at least one element, so keyCodes[0] exists even when there is
            // no asterisk; for example "ABC*IS*mc" gives ["ABC","IS","mc"].
            List<string> keyCodes = keycode
                .Split('*')
                .ToList();

            // Only the first segment is treated as the keycode; every later segment is read only
            // as a flag.
            Keycode = KeycodeSanitizeHelper.SanitizeKeycode(keyCodes[0]);

            // A flag is true if any segment, the first included, equals its code after
            // lower-casing, so "IS" and "is" both match. A repeated code has the same effect as a
            // single one.
            SuppressIntroSection = keyCodes.Any(a => a.ToLower() == IntroSection);
            SuppressLastSection = keyCodes.Any(a => a.ToLower() == LastSection);
            SuppressCandidateDetails = keyCodes.Any(a => a.ToLower() == CandidateDetails);
            SuppressNDA = keyCodes.Any(a => a.ToLower() == NDA);
            SuppressOutroSection = keyCodes.Any(a => a.ToLower() == OutroSection);
            SuppressMicrophoneCheck = keyCodes.Any(a => a.ToLower() == MicrophoneCheck);
            SuppressTestSubmissionDialog = keyCodes.Any(a => a.ToLower() == TestSubmissionDialog);
        }

        public string Keycode { get; private set; }
        public bool SuppressIntroSection { get; private set; }
        public bool SuppressLastSection { get; private set; }
        /// <summary>
        /// Unlike the other flags these two have public setters, and MultipleKeycodes.Restore
        /// clears SuppressCandidateDetails on the keycode that becomes first.
        /// </summary>
        public bool SuppressCandidateDetails { get; set; }
        public bool SuppressNDA { get; set; }
        public bool SuppressOutroSection { get; private set; }
        public bool SuppressMicrophoneCheck { get; private set; }
        public bool SuppressTestSubmissionDialog { get; private set;} 
    }
}
