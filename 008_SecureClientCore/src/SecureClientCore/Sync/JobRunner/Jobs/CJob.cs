/*
 * Base class for sync jobs. Each instance takes a sequential id from a static counter when
 * constructed, collects CSyncError entries that subclasses append to, and exposes a priority and a
 * runnable flag that subclasses set. CompareTo orders jobs by ascending priority value, then by
 * ascending id, so among equal priorities the job created earlier comes first.
 */
using SecureClientCore.Data;
using SecureClientCore.Sync.ConfigObjects;
using SecureClientCore.Sync.InfoObjects;
using SecureClientCore.Web;
using System;
using System.Collections.Generic;

namespace SecureClientCore.Sync.JobRunner.Jobs
{
    public abstract class CJob : IJob, IComparable<IJob>
    {
        private static int s_id = 0;
        protected EJobPriorities m_priority;
        protected readonly List<CSyncError> m_errors;
        protected bool m_runnable = false;
        private readonly int m_id;
        protected readonly string ENCRYPTION_PASSWORD_FOR_LOCAL_DATA = "<LOCAL_DATA_PASSWORD>";

        public IJobConfigObject JobConfigObject { get; set; }
        public string KeyCode { get; set; }
        public int Id => m_id;
        public bool Runnable => m_runnable;
        public List<CSyncError> Errors => m_errors;
        public EJobPriorities Priority => m_priority;

        /// <summary>
        /// Returns 0 only for the same reference. Two distinct jobs with equal priority are ordered
        /// by id, and a null other makes this job compare as greater.
        /// </summary>
        public int CompareTo(IJob other)
        {
            if (ReferenceEquals(other, this))
                return 0;

            if (other == null)
                return 1;

            if (this.Priority == other.Priority)
            {
                if (this.Id < other.Id)
                    return -1;
                else
                    return 1;
            }

            if (this.Priority < other.Priority)
            {
                return -1;
            }
            else
                return 1;

        }

        public bool ByodEnabled { get; set; }

        protected CJob()
        {
            m_runnable = false;
            m_errors = new List<CSyncError>();

            // Hands the current counter value to this job and then increments it, so the first job
            // gets 0 and the next gets 1.
            m_id = s_id++;
        }

        public abstract void Run(IData dataRef, IServiceFactory serviceFactoryRef);
    }
}
