/*
 * Holds two static lookup tables for attachment handling: a map from process name to another name
 * string, and a list of single-window class names.
 */
using Surpass.Common.DesktopManagement;
using Surpass.Common.Utility.Network;
using System.Collections.Generic;

namespace SecureClientCore.Attachments
{
    public static class AttachmentHelper
    {
        /// <summary>
        /// Lookups use the default case-sensitive comparer, so "CDEWIN" would not find the "cdewin"
        /// entry.
        /// </summary>
        internal static readonly Dictionary<string, string> WellKnownProcesses = new Dictionary<string, string>
        {
            {"cdewin","CDEWIN"},
            {"ShellExperienceHost", "Dashboard"}
        };

        private static readonly List<string> WellKnownSingleWindowClassNames = new List<string>
        {
            "Dashboard"
        };
    }
}
