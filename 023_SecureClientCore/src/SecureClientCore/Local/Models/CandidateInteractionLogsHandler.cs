/*
 * Decides whether an incoming candidate interaction log repeats earlier ones, using process-wide
 * static state: the last log with event type below 15, a list of seen data strings for types 110
 * and 340, and a flag set when type 143 arrives. Calls must come in log order, because each call
 * updates this state.
 */
using System.Collections.Generic;

namespace SecureClientCore.Local.Models
{
    public static class CandidateInteractionLogsHandler
    {
        public static 
            bool SyncLocalLogsToCentral = false;
        
        private static CandidateInteractionLogs _previousLog = null;
        private static List<string> _duplicateLogs = new List<string>();
        private static int eventType;

        public static void ClearDuplicatePuvLogs()
        {
            _duplicateLogs = new List<string>();
        }
        
        public static bool IsLastSubmittedXMLSameAsPrevious(CandidateInteractionLogs log)
        {
            var isSame = false;
            // The first log only seeds the comparison and is never a duplicate; it returns before
            // the check for type 143.
            if (_previousLog == null)
            {
                _previousLog = log;
                return false;
            }

            CheckForLogExamStart(log);
            // && binds tighter than ||, and short-circuiting skips IsAPuvRequest, so the data list
            // is not updated when data, item and type already match.
            if (_previousLog.ActualInteractionData == log.ActualInteractionData
                && _previousLog.ItemId == log.ItemId && _previousLog.EventType < 15
                || IsAPuvRequest(log))
            {
                isSame = true;
            }

            eventType = log.EventType;

            if (log.EventType < 15)
            {
                _previousLog = log;
            }

            return isSame;
        }

        private static bool IsAPuvRequest(CandidateInteractionLogs log)
        {
            if (log.EventType != 110 && log.EventType != 340)
            {
                return false;
            }

            // An End= entry removes its matching Request= entry and the reverse, so after
            // "Request=5" then "End=5", a second "Request=5" is not a duplicate.
            if (log.Data.Contains("End="))
            {
                if (_duplicateLogs.Contains(log.Data.Replace("End=", "Request=")))
                {
                    _duplicateLogs.Remove(log.Data.Replace("End=", "Request="));
                }
            }

            if (log.Data.Contains("Request=") && _duplicateLogs.Contains(log.Data.Replace("Request=", "End=")))
            {
                _duplicateLogs.Remove(log.Data.Replace("Request=", "End="));
            }

            if (!_duplicateLogs.Contains(log.Data))
            {
                _duplicateLogs.Add(log.Data);
                return false;
            }
            
            return true;
        }

        private static void CheckForLogExamStart(CandidateInteractionLogs log)
        {
            if (log.EventType == 143)
            {
                SyncLocalLogsToCentral = true;
            }
        }
    }
}
