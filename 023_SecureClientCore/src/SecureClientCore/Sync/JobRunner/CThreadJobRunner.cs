/*
 * Binds one job to the data access and service factory it will need, so a later call to Run hands
 * both to the job's own Run; all three are fixed in the constructor.
 */
using SecureClientCore.Sync.ConfigObjects;

namespace SecureClientCore.Sync.JobRunner
{
    class CThreadJobRunner
    {
        private readonly Jobs.IJob m_job;
        private readonly Web.IServiceFactory m_serviceFactory;
        private readonly Data.IData m_data;

        public Jobs.IJob Job => m_job;

        public CThreadJobRunner(Jobs.IJob job, Web.IServiceFactory serviceFactory, Data.IData data)
        {
            m_job = job;
            m_serviceFactory = serviceFactory;
            m_data = data;
        }
        public void Run()
        {
            m_job.Run(m_data, m_serviceFactory);
        }
    }
}
