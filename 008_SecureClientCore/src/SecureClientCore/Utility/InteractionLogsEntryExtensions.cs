using SecureClientCore.Local.Models;
using System;

namespace SecureClientCore.Utility
{
    /// <summary>
    /// Extensions for candidate interaction log entries.
    /// </summary>
    public static class InteractionLogsEntryExtensions
    {
        /// <summary>
        /// Gets the time stamp of the entry in UTC, or the current UTC time when the entry has none.
        /// </summary>
        /// <param name="entry">The log entry</param>
        /// <returns>The time stamp in UTC</returns>
        public static DateTime GetDateTime(this CandidateInteractionLogsEntry entry)
        {
            // Only null means "no time stamp". An empty string reaches Parse and throws
            // FormatException.
            if (entry.TimeStamp == null)
            {
                return DateTime.UtcNow;
            }

            // Parsing uses the current culture. A string without an offset is read as local time
            // before being converted to UTC.
            DateTime timeStamp = DateTime.Parse(entry.TimeStamp);
            return timeStamp.ToUniversalTime();
        }
    }
}
