/*
 * Holds two static tables: window-title fragments, dash and spaces included, paired with window
 * class names, and a list of lowercase window class names.
 */
using Surpass.Common.DesktopManagement;
using System.Collections.Generic;

namespace SecureClientCore.Attachments
{
    public static class AttachmentHelper
    {
        /// <summary>
        /// Internal, so only this assembly can read it; each key is part of a title and each value
        /// is a class name.
        /// </summary>
        internal static readonly Dictionary<string, string> WellKnownProcesses = new Dictionary<string, string>()
        {
            { "Wordpad - ", "RICHEDIT50W" },
            { " - Paint", "MSPaintApp" }
        };

        private static readonly List<string> WellKnownSingleWindowClassNames = new List<string>()
        {
            "powerpntframeclass"
        };
    }
}
