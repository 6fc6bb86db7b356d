/*
 * Contract for a disposable sync job runner. Callers read its info object, replace its jobs
 * configuration, and subscribe to change, disable-sync request and cleanup-on-exit completion
 * events.
 */
using System;
using SecureClientCore.Sync.ConfigObjects;
using SecureClientCore.Sync.InfoObjects;

namespace SecureClientCore.Sync.JobRunner
{
    public interface ISyncJobRunner:IDisposable
    {
        CJobRunnerInfoObject GetJobRunnerInfoObject();

        event EventHandler Changed;

        event CSyncJobRunner.RequestDisableSyncEvent RequestDisableSync;

        void SetJobsConfig(ISyncJobsConfigObject newConfigObject);

        event CleanupOnExitEventHandler CleanupOnExitCompletedEvent;
    }
}
