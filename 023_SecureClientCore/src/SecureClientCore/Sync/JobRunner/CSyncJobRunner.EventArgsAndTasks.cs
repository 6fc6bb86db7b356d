/*
 * Defines event data naming the config-sync runner that asks for sync to be disabled, plus an
 * empty task base and a task that carries a config object.
 */
using System;
using SecureClientCore.Sync.ConfigObjects;

namespace SecureClientCore.Sync.JobRunner
{

    public class RequestDisableSyncEventArgs : EventArgs
    {
        public CSyncJobRunnerConfigSync Who;
        public RequestDisableSyncEventArgs()
        {

        }
    }

    class CSyncJobRunnerTask
    {
    }

    class CNewConfigTask : CSyncJobRunnerTask
    {
        public ISyncJobsConfigObject m_configObject;
    }
}
