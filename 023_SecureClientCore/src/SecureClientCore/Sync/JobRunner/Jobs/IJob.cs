using SecureClientCore.Data;
using SecureClientCore.Sync.ConfigObjects;
using SecureClientCore.Sync.InfoObjects;
using SecureClientCore.Web;
using System;
using System.Collections.Generic;

namespace SecureClientCore.Sync.JobRunner.Jobs
{
    /// <summary>
    /// IComparable&lt;IJob&gt; lets sorted collections order jobs; with EJobPriorities, lower
    /// values rank first.
    /// </summary>
    public interface IJob : IComparable<IJob>
    {
        IJobConfigObject JobConfigObject { get; set; }

        string KeyCode
        {
            get;
            set;
        }

        /// <summary>
        /// Priority of the job
        /// </summary>
        EJobPriorities Priority
        {
            get;
        }

        /// <summary>
        /// Job Run #. Unique to the job type.
        /// </summary>
        int Id
        {
            get;
        }

        /// <summary>
        /// Reflects if the job should be run or not
        /// </summary>
        bool Runnable
        {
            get;
        }

        List<CSyncError> Errors { get; }

        /// <summary>
        /// Data access and service factory are supplied on each call to Run.
        /// </summary>
        void Run(IData dataRef, IServiceFactory serviceFactoryRef);
    }
}
