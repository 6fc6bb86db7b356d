/*
 * Sync job settings: an enabled flag, the list of syncs, two cleanup flags, and an IsSame
 * comparison.
 */
using System.Collections.Generic;

namespace SecureClientCore.Sync.ConfigObjects
{
    public interface ISyncJobsConfigObject
    {
        bool Enabled { get; set; }
        List<CSyncJobRunnerConfigSync> Syncs { get; set; }
        bool CleanupEnabled { get; }
        bool IsCleaningUpOnExit { get; }
        bool IsSame(ISyncJobsConfigObject another);
    }
}
