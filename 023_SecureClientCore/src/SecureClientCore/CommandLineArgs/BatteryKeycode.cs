/*
 * Splits a keycode argument on underscores into the keycode itself and a set of suppression flags.
 * The first segment, after KeycodeSanitizeHelper, becomes Keycode. Every segment, the first
 * included, is compared case-insensitively against the short tokens below, and any match sets the
 * matching flag. For example "ABC_is_NDA" sanitizes "ABC" and sets SuppressIntroSection and
 * SuppressNDA.
 */
namespace SecureClientCore.CommandLineArgs
{
    using System.Linq;
    using SecureClientCore.Utility;

    public class BatteryKeycode
    {
        private const string IntroSection = "is";

        private const string LastSection = "ls";

        private const string CandidateDetails = "cd";

        private const string NDA = "nda";

        private const string OutroSection = "fs";

        private const string MicrophoneCheck = "mc";

        private const string TestSubmissionDialog = "tsd";

        public BatteryKeycode(string keycode)
        {
            // An empty keycode still splits into one segment, so sections[0] exists; a null
            // keycode throws here.
            var sections = keycode.Split('_').ToList();
            Keycode = KeycodeSanitizeHelper.SanitizeKeycode(sections[0]);
            SuppressIntroSection = sections.Any(a => a.ToLower() == IntroSection);
            SuppressLastSection = sections.Any(a => a.ToLower() == LastSection);
            SuppressCandidateDetails = sections.Any(a => a.ToLower() == CandidateDetails);
            SuppressNDA = sections.Any(a => a.ToLower() == NDA);
            SuppressOutroSection = sections.Any(a => a.ToLower() == OutroSection);
            SuppressMicrophoneCheck = sections.Any(a => a.ToLower() == MicrophoneCheck);
            SuppressTestSubmissionDialog = sections.Any(a => a.ToLower() == TestSubmissionDialog);
        }

        public string Keycode { get; private set; }

        public bool SuppressIntroSection { get; private set; }

        public bool SuppressLastSection { get; private set; }

        /// <summary>
        /// Unlike most flags this one has a public setter, because MultipleKeycodes.Restore clears
        /// it on the resumed keycode.
        /// </summary>
        public bool SuppressCandidateDetails { get; set; }

        public bool SuppressNDA { get; set; }

        public bool SuppressOutroSection { get; private set; }

        public bool SuppressMicrophoneCheck { get; private set; }

        public bool SuppressTestSubmissionDialog { get; private set; }
    }
}
