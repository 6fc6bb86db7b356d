/*
 * Declares event arguments naming a config-sync object, an empty task base type, and a task
 * subtype that carries a sync-jobs config object.
 */
using SecureClientCore.Sync.ConfigObjects;
using System;

namespace SecureClientCore.Sync.JobRunner
{
    public class RequestDisableSyncEventArgs : EventArgs
    {
        public CSyncJobRunnerConfigSync Who;
    }

    class CSyncJobRunnerTask
    {
    }

    class CNewConfigTask : CSyncJobRunnerTask
    {
        public ISyncJobsConfigObject m_configObject;
    }
}
