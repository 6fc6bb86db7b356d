/*
 * Holds a sorted list of jobs and refuses a job whose runtime type and KeyCode match one already
 * queued. Each successful Add re-sorts the list with the jobs' default comparer. GetNextJob
 * returns the first runnable job in that order and remembers it, and RemoveNextJob then removes
 * that remembered job, so the two are called as a pair. Access to the list is guarded by locking
 * on the list itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SecureClientCore.Sync.JobRunner.Jobs
{
    public class CJobQueue
    {
        readonly List<IJob> m_jobs;

        bool m_dirty;

        IJob m_lastRequestedJob;

        public List<IJob> Jobs
        {
            get { return m_jobs; }
        }

        public int RunnableJobs
        {
            get
            {
                lock (m_jobs)
                {
                    return m_jobs.Count(a => a.Runnable);
                }
            }
        }

        public CJobQueue()
        {
            m_jobs = new List<IJob>();
        }

        public void Add(IJob aJob)
        {
            m_dirty = true;
            lock (m_jobs)
            {
                foreach (var wJob in m_jobs)
                {
                    // A job only counts as a duplicate when both its KeyCode and its concrete type
                    // match, so a job of another type with the same KeyCode is still added.
                    if (wJob.KeyCode == aJob.KeyCode && wJob.GetType() == aJob.GetType())
                    {
                        return;
                    }
                }

                m_jobs.Add(aJob);
                SortJobs();
            }
        }

        public IJob GetNextJob()
        {
            IJob wJob = null;
            lock (m_jobs)
            {
                // RunnableJobs takes the same lock again, which does not block because Monitor
                // locks are re-entrant.
                if (RunnableJobs <= 0)
                {
                    return null;
                }

                wJob = m_jobs.FirstOrDefault(a => a.Runnable);
            }
            m_lastRequestedJob = wJob;
            return wJob;
        }

        public void RemoveNextJob()
        {
            if (RunnableJobs <= 0)
            {
                return;
            }
            lock (m_jobs)
            {
                // Removes by reference the job last handed out by GetNextJob, not whichever
                // runnable job is first now.
                m_jobs.Remove(m_lastRequestedJob);
            }
        }

        public void Wipe()
        {
            lock (m_jobs)
            {
                m_lastRequestedJob = null;
                while (m_jobs.Count > 0)
                {
                    m_jobs.RemoveAt(0);
                }
            }
        }

        void SortJobs()
        {
            if (m_dirty)
            {
                lock (m_jobs)
                {
                    m_jobs.Sort();
                }
            }
            m_dirty = false;
        }

    }
}
