/*
 * Process-wide static state that filters repeated candidate interaction logs. It remembers the
 * last log typed below FINISHED_SAVING_RESPONSE and a list of picture-event data already seen. It
 * also raises a sync flag when an exam submission starts. Callers pass each log to
 * IsLastSubmittedXMLSameAsPrevious to learn whether it repeats earlier data, and can reset the
 * picture list with ClearDuplicatePuvLogs.
 */
using System;
using System.Collections.Generic;
using SecureClientCore.Model;

namespace SecureClientCore.Local.Models
{
    public static class CandidateInteractionLogsHandler
    {
        /// <summary>
        /// Set true by any START_EXAM_SUBMISSION log after the first log, and never set back to
        /// false in this class.
        /// </summary>
        public static bool SyncLocalLogsToCentral;

        private static CandidateInteractionLogs _previousLog;

        private static List<String> _duplicateLogs;

        private static int eventType;

        static CandidateInteractionLogsHandler()
        {
            SyncLocalLogsToCentral = false;
            _previousLog = null;
            _duplicateLogs = new List<string>();
        }

        public static void ClearDuplicatePuvLogs()
        {
            _duplicateLogs = new List<string>();
        }

        public static bool IsLastSubmittedXMLSameAsPrevious(CandidateInteractionLogs log)
        {
            var retVal = false;
            // The very first log is only stored. It is never reported as a repeat, skips the
            // submission check, and does not add its data to the picture list.
            if (_previousLog != null)
            {
                checkcountToSyncLocalToCenral(log);
                // A log repeats the previous one when data and item id match and the previous type
                // is below FINISHED_SAVING_RESPONSE. Because || short-circuits, a log that matches
                // this first test is not added to the picture list.
                if ((_previousLog.ActualInteractionData == log.ActualInteractionData && _previousLog.ItemId == log.ItemId &&
                     _previousLog.EventType < EventTypes.FINISHED_SAVING_RESPONSE) ||
                    IsPuvEventAllredyLogged(log))
                {
                    retVal = true;
                }
                eventType = log.EventType;
                // Logs at or above FINISHED_SAVING_RESPONSE never replace the stored log, so later
                // logs are still compared with the last lower-typed one.
                if (log.EventType < EventTypes.FINISHED_SAVING_RESPONSE)
                {
                    _previousLog = log;
                }
            }
            else
            {
                _previousLog = log;
            }
            return retVal;
        }

        private static bool IsPuvEventAllredyLogged(CandidateInteractionLogs log)
        {
            switch (log.EventType)
            {
                case EventTypes.DROP_PICTURE:
                case EventTypes.DELETE_PICTURE:
                    // Big and small pad deletions cancel each other. When the list holds an entry
                    // exactly equal to the opposite phrase, the first entry containing that phrase
                    // is removed, so the opposite deletion counts as new again.
                    if (log.Data.Contains("Delete drawing pad big"))
                    {
                        if (_duplicateLogs.Contains("Delete drawing pad small"))
                            _duplicateLogs.Remove(
                                _duplicateLogs.Find(delegate(string entry) { return entry.Contains("Delete drawing pad small"); }));
                    }
                    if (log.Data.Contains("Delete drawing pad small") &&
                             _duplicateLogs.Contains("Delete drawing pad big"))
                        _duplicateLogs.Remove(
                            _duplicateLogs.Find(delegate(string entry) { return entry.Contains("Delete drawing pad big"); }));
                    break;
                // Only DROP_PICTURE and DELETE_PICTURE are tracked; every other type returns false
                // here.
                default:
                    return false;
            }
            // Matching is exact on the data string. The first occurrence is recorded and returns
            // false, and each later identical one returns true until the list is cleared.
            if (_duplicateLogs.Contains(log.Data))
            {
                return true;
            }
            _duplicateLogs.Add(log.Data);
            return false;
        }

        private static void checkcountToSyncLocalToCenral(CandidateInteractionLogs log)
        {
            if (log.EventType == EventTypes.START_EXAM_SUBMISSION)
                SyncLocalLogsToCentral = true;
        }
    }
}
