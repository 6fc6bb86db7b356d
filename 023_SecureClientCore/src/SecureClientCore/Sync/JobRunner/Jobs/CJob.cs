/*
 * Base for sync jobs. Each instance takes a sequential Id from a static counter, collects
 * CSyncError entries that subclasses add, and exposes its priority and runnable flag. CompareTo
 * orders jobs by priority and then by creation order, so sorting puts lower priority values first
 * and, among equal priorities, earlier-created jobs first.
 */
using System;
using System.Collections.Generic;
using SecureClientCore.Sync.ConfigObjects;
using SecureClientCore;
using SecureClientCore.Sync.InfoObjects;
using SecureClientCore.Data;
using SecureClientCore.Web;

namespace SecureClientCore.Sync.JobRunner.Jobs
{
    public abstract class CJob : IJob, IComparable<IJob>
    {
        protected readonly String ENCRYPTION_PASSWORD_FOR_LOCAL_DATA = CoreConstants.EncryptionPasswordToUseWhenHashingJobIds;
        private static int s_id = 0;
        public abstract void Run(IData dataRef, IServiceFactory serviceFactoryRef);
        public IJobConfigObject JobConfigObject { get; set; }
        public string KeyCode { get; set; }
        public int Id { get { return m_id; } }
        public bool Runnable { get { return m_runnable; } }
        public List<CSyncError> Errors { get { return m_errors; } }
        public EJobPriorities Priority { get { return m_priority; } }
        /// <summary>
        /// Returns 0 only for the same instance. With equal priorities, Id 3 against Id 5 gives -1,
        /// so the job created first sorts ahead; ties never return 0 because Ids differ.
        /// </summary>
        public int CompareTo(IJob other)
        {
            IJob otherJob = other;
            CJob thisJob = this;
            if (otherJob == thisJob)
                return 0;
            if (other == null)
                return 1;
            if (Priority == other.Priority)
            {
                if (Id < other.Id)
                    return -1;
                return 1;
            }
            if (Priority < other.Priority)
                return -1;
            return 1;
        }

        public bool ByodEnabled { get; set; }

        // Where the jobs' log lines say they come from.
        protected string SOURCE => GetType().Name;
        protected const string FUNCTION = nameof(Run);
        protected const int LOG_LEVEL = 0;

        protected EJobPriorities m_priority;
        protected bool m_runnable = true;
        private readonly int m_id;
        protected readonly List<CSyncError> m_errors;
        protected CJob()
        {
            m_errors = new List<CSyncError>();
            // The counter is shared by all job types, so Ids are unique across every job created
            // in the process.
            int tempId = s_id;
            s_id++;
            m_id = tempId;
        }
    }
}
