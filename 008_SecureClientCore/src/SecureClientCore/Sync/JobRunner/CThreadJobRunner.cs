/*
 * Binds one job to the data access and service factory it needs, so the pair can be passed around
 * and started later through Run.
 */
using SecureClientCore.Data;
using SecureClientCore.Sync.JobRunner.Jobs;
using SecureClientCore.Web;

namespace SecureClientCore.Sync.JobRunner {
    class CThreadJobRunner {
        private readonly IJob m_job;
        private readonly IServiceFactory m_serviceFactory;
        private readonly IData m_data;

        public IJob Job {
            get { return m_job; }
        }

        public CThreadJobRunner(IJob job, IServiceFactory serviceFactory, IData data) {
            m_job = job;
            m_data = data;
            m_serviceFactory = serviceFactory;
        }


        /// <summary>
        /// Runs the job synchronously on the caller's thread; nothing in this class starts a
        /// thread.
        /// </summary>
        public void Run() {
            m_job.Run(m_data, m_serviceFactory);
        }

    }
}
