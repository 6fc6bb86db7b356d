/*
 * Converts a log entry's text timestamp to UTC, falling back to the current UTC time when the
 * timestamp is null.
 */
using System;
using SecureClientCore.Local.Models;

namespace SecureClientCore.Utility
{
    public static class InteractionLogsEntryExtensions
    {
        public static DateTime GetDateTime(this CandidateInteractionLogsEntry entry)
        {
            return entry.TimeStamp == null ? DateTime.UtcNow : DateTime.Parse(entry.TimeStamp).ToUniversalTime();
        }
    }
}
