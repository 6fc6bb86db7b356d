/*
 * Holds the overall sync switches and the list of sync entries, and compares two such settings so
 * callers can tell whether anything changed.
 */
using System.Collections.Generic;

namespace SecureClientCore.Sync.ConfigObjects
{
    public class CSyncJobsConfigObject : ISyncJobsConfigObject
    {
        public bool Enabled { get; set; }
        public List<CSyncJobRunnerConfigSync> Syncs { get; set; }
        public bool CleanupEnabled { get; set; }
        public bool IsCleaningUpOnExit { get; set; }

        public CSyncJobsConfigObject()
        {
            // Starts with an empty list so Syncs.Count and the loops in IsSame can run without a
            // null check.
            Syncs = new List<CSyncJobRunnerConfigSync>();
        }

        public bool IsSame(ISyncJobsConfigObject another)
        {
            if (Enabled != another.Enabled)
            {
                return false;
            }

            if (CleanupEnabled != another.CleanupEnabled)
            {
                return false;
            }

            if (IsCleaningUpOnExit != another.IsCleaningUpOnExit)
            {
                return false;
            }

            if (Syncs.Count != another.Syncs.Count)
            {
                return false;
            }

            // Order is ignored: each local entry only needs some entry in the other list for which
            // IsSame is true, and one other entry may match several local ones, as with [A, A]
            // against [A, B].
            foreach (var item in Syncs)
            {
                bool found = false;
                foreach (var other in another.Syncs)
                {
                    if (item.IsSame(other))
                    {
                        found = true;
                    }
                }

                if (!found)
                {
                    return false;
                }
            }

            return true;
        }
    }
}
