/*
 * Runs sync jobs one at a time in a repeating cycle. Go either recalculates the queue on a
 * thread-pool thread, when it holds no upload or download job, or continues with the queued work.
 * AfterWorkOutJobs then runs the next job asynchronously or, with nothing runnable, arms a timer
 * that calls Go again. Each finished job's errors go into a per-KeyCode map, failed download jobs
 * get a cleanup job, and error code 14 raises RequestDisableSync. A new configuration is queued as
 * a CNewConfigTask and only applied by RunInternalTasks inside the cycle. In cleanup-on-exit mode
 * the cycle keeps going after Dispose, gathers only misc jobs and ends with
 * CleanupOnExitCompletedEvent.
 */
namespace SecureClientCore.Sync.JobRunner
{
    using System;
    using System.Collections.Generic;
    using SecureClient.Common;
    using SecureClientCore.Data;
    using SecureClientCore.Sync.ConfigObjects;
    using SecureClientCore.Sync.InfoObjects;
    using SecureClientCore.Sync.JobRunner.Jobs;

    public class CSyncJobRunner : ISyncJobRunner, IDisposable
    {
        /// <summary>
        /// Signature of CThreadJobRunner.Run, invoked through BeginInvoke so a job runs on a
        /// thread-pool thread and ThreadJobOnThreadDone is called when it returns.
        /// </summary>
        private delegate void CThreadJobRunnerDelegate();

        /// <summary>
        /// Signature of UpdateJobList, invoked through BeginInvoke from Go so the job calculation
        /// does not block the caller.
        /// </summary>
        private delegate void DoWorkOutJobs();

        public delegate void RequestDisableSyncEvent(object sender, RequestDisableSyncEventArgs e);

        /// <summary>
        /// Pending configuration changes; SetJobsConfig keeps at most one CNewConfigTask here, and
        /// RunInternalTasks applies it without removing it.
        /// </summary>
        private readonly List<CSyncJobRunnerTask> m_internalTasks;

        /// <summary>
        /// Config in effect; replaced only by RunInternalTasks, so a config set mid-cycle takes
        /// effect at the next Go or AfterWorkOutJobs.
        /// </summary>
        private ISyncJobsConfigObject m_currentJobsConfig;

        private readonly CJobQueue m_jobs;

        /// <summary>
        /// Guards m_running across Go and AfterRunOneJob; Monitor locks are reentrant, which lets
        /// AfterRunOneJob call Go while still holding this lock.
        /// </summary>
        private readonly object m_runningLock = new object();

        /// <summary>
        /// Set when Go starts a cycle and cleared when the cycle ends or after each job, so Go
        /// calls from the timer or SetJobsConfig return early meanwhile.
        /// </summary>
        private bool m_running;

        private readonly IJobsCalculator m_jobCalculator;

        private CThreadJobRunner m_threadJob;

        private CThreadJobRunnerDelegate m_threadJobD;

        private DoWorkOutJobs m_doWorkOutJobs;

        /// <summary>
        /// Created by StartTimer when a cycle ends with nothing runnable; disposed by StopTimer on
        /// the next Go that gets past its running check.
        /// </summary>
        private System.Threading.Timer m_autoSyncCheckTimer;

        private readonly ISyncJobRunnerConfigObject m_config;

        private readonly IData m_dataRef;

        /// <summary>
        /// Set by Dispose; checked before each scheduling step, which still proceeds when the
        /// current config is cleaning up on exit.
        /// </summary>
        private bool m_killed;

        /// <summary>
        /// Errors from finished jobs keyed by KeyCode; only the first error per key is stored and
        /// this class never removes entries, so they appear in every later snapshot.
        /// </summary>
        private readonly Dictionary<string, CSyncError> m_errorDic = new Dictionary<string, CSyncError>();

        /// <summary>
        /// Set once a validate-deletion job is queued and reset by each timer tick, so such jobs
        /// are requested at most once between ticks.
        /// </summary>
        private bool m_checkExamStateRequested;

        public bool Running
        {
            get
            {
                return m_running;
            }
        }

        public CSyncJobRunner(ISyncJobRunnerConfigObject config, IJobsCalculator jobCalculator, IData dataRef)
        {
            m_dataRef = dataRef;
            m_jobs = new CJobQueue();
            m_config = config;
            m_internalTasks = new List<CSyncJobRunnerTask>();
            m_jobCalculator = jobCalculator;
            m_currentJobsConfig = new CSyncJobsConfigObject();
        }

        /// <summary>
        /// Queues a differing config as the only pending CNewConfigTask and starts a cycle; an
        /// equal config just raises Changed. If a cycle is already running, Go returns early and
        /// the new config is picked up at that cycle's AfterWorkOutJobs.
        /// </summary>
        public void SetJobsConfig(ISyncJobsConfigObject newConfigObject)
        {
            lock (m_currentJobsConfig)
            {
                if (m_currentJobsConfig == null || !newConfigObject.IsSame(m_currentJobsConfig))
                {
                    lock (m_internalTasks)
                    {
                        // Drops the previously pending config so only the newest one gets applied.
                        RemoveConfigTask();
                        CNewConfigTask cNewConfigTask = new CNewConfigTask
                        {
                            m_configObject = newConfigObject
                        };
                        m_internalTasks.Add(cNewConfigTask);
                    }
                    // Passing IsCleaningUpOnExit lets a cleanup config start a cycle even after
                    // Dispose.
                    Go(newConfigObject.IsCleaningUpOnExit);
                    return;
                }
                DispatchInfo();
            }
        }

        /// <summary>
        /// Builds a display snapshot, taking each lock in turn, so config, queue and errors may
        /// reflect slightly different moments.
        /// </summary>
        public CJobRunnerInfoObject GetJobRunnerInfoObject()
        {
            CJobRunnerInfoObject cJobRunnerInfoObject = new CJobRunnerInfoObject();
            lock (m_currentJobsConfig)
            {
                cJobRunnerInfoObject.Enabled = m_currentJobsConfig.Enabled;
                cJobRunnerInfoObject.HasSyncEnabled = false;
                // HasSyncEnabled becomes true at the first enabled sync; for syncs with Enabled
                // false, true, false the loop stops at the second.
                foreach (CSyncJobRunnerConfigSync syncs in m_currentJobsConfig.Syncs)
                {
                    if (!syncs.Enabled) { continue; }
                    cJobRunnerInfoObject.HasSyncEnabled = true;
                    break;
                }
            }
            // Locks the same list Go locks while it scans the queue.
            lock (m_jobs.Jobs)
            {
                foreach (IJob job in m_jobs.Jobs)
                {
                    if (job is CUploadExamJob || job.GetType().IsSubclassOf(typeof(CUploadExamJob)))
                    {
                        cJobRunnerInfoObject.UploadJobs.Add(new UploadJob
                        {
                            KeyCode = job.KeyCode
                        });
                    }
                    if (job is CFailedUploadExamJob || job.GetType().IsSubclassOf(typeof(CFailedUploadExamJob)))
                    {
                        cJobRunnerInfoObject.FailedUploadJobs.Add(new FailedUploadJob
                        {
                            KeyCode = job.KeyCode
                        });
                    }
                    if (job is CDownloadExamJob || job.GetType().IsSubclassOf(typeof(CDownloadExamJob)))
                    {
                        cJobRunnerInfoObject.DownloadJobs.Add(new DownloadJob
                        {
                            KeyCode = job.KeyCode
                        });
                    }
                }
            }
            Dictionary<string, CSyncError> dictionary = m_errorDic;
            lock (dictionary)
            {
                foreach (KeyValuePair<string, CSyncError> item in m_errorDic)
                {
                    cJobRunnerInfoObject.Errors.Add(new Error
                    {
                        KeyCode = item.Value.KeyCode,
                        Message = item.Value.Message
                    });
                }
            }
            return cJobRunnerInfoObject;
        }

        /// <summary>
        /// Only sets the flag; later scheduling steps check it and stop starting new work unless
        /// the config is cleaning up on exit.
        /// </summary>
        public void Dispose()
        {
            m_killed = true;
        }

        /// <summary>
        /// Returns the first CNewConfigTask after removing it, or null; returning right after
        /// Remove keeps the foreach from continuing over the changed list. The caller holds the
        /// m_internalTasks lock.
        /// </summary>
        private CNewConfigTask RemoveConfigTask()
        {
            foreach (CSyncJobRunnerTask iT in m_internalTasks)
            {
                CNewConfigTask cNewConfigTask = iT as CNewConfigTask;
                if (cNewConfigTask == null) { continue; }
                m_internalTasks.Remove(iT);
                return cNewConfigTask;
            }
            return null;
        }

        /// <summary>
        /// Applies every CNewConfigTask in list order, so the last one wins, and the tasks stay in
        /// the list. When the applied config is disabled and nothing is runnable, the queue is
        /// wiped so leftover jobs do not run.
        /// </summary>
        private void RunInternalTasks()
        {
            lock (m_internalTasks)
            {
                foreach (CSyncJobRunnerTask m_internalTask in m_internalTasks)
                {
                    CNewConfigTask cNewConfigTask = m_internalTask as CNewConfigTask;
                    if (cNewConfigTask == null) { continue; }
                    m_currentJobsConfig = cNewConfigTask.m_configObject;
                    if (!m_currentJobsConfig.Enabled && m_jobs.RunnableJobs == 0)
                    {
                        m_jobs.Wipe();
                    }
                }
                // Raised while the m_internalTasks lock is held, so Changed handlers run under it.
                DispatchInfo();
            }
        }

        public event EventHandler Changed;

        private void OnChanged()
        {
            // Copying the delegate first means a handler unsubscribing between the check and the
            // call cannot cause a null invocation; handlers receive null instead of
            // EventArgs.Empty.
            EventHandler changed = Changed;
            if (changed != null)
            {
                changed(this, null);
            }
        }

        public event RequestDisableSyncEvent RequestDisableSync;

        protected void OnRequestDisableSync(RequestDisableSyncEventArgs e)
        {
            RequestDisableSyncEvent requestDisableSync = this.RequestDisableSync;
            if (requestDisableSync != null)
            {
                requestDisableSync(this, e);
            }
        }

        private void DispatchInfo()
        {
            OnChanged();
        }

        private void StartTimer()
        {
            // Due time and period are both RestartInterval, but Go disposes the timer once past
            // its running check, so normally only the first tick restarts the cycle.
            m_autoSyncCheckTimer = new System.Threading.Timer(CallGoOnTimer, null, m_config.RestartInterval, m_config.RestartInterval);
        }

        private void CallGoOnTimer(object state)
        {
            // Clearing this lets the next calculation queue validate-deletion jobs again.
            m_checkExamStateRequested = false;
            Go(false);
        }

        private void StopTimer()
        {
            if (m_autoSyncCheckTimer != null)
            {
                m_autoSyncCheckTimer.Dispose();
            }
        }

        /// <summary>
        /// Starts one cycle unless killed outside cleanup mode or already running. The timer is
        /// stopped only after the running check, and a disabled config with no runnable jobs ends
        /// here without setting m_running.
        /// </summary>
        private void Go(bool cleaningUpOnExit = false)
        {
            if (m_killed && !cleaningUpOnExit)
            {
                return;
            }
            lock (m_runningLock)
            {
                if (m_running)
                {
                    return;
                }
                RunInternalTasks();
                StopTimer();
                if (!m_currentJobsConfig.Enabled && m_jobs.RunnableJobs == 0)
                {
                    return;
                }
                m_running = true;
                // Only upload or download jobs, including subclasses, count as queued work; a
                // queue holding only, say, one expired-exam job is still recalculated.
                bool hasJobs = false;
                List<IJob> obj = m_jobs.Jobs;
                lock (obj)
                {
                    foreach (IJob job in m_jobs.Jobs)
                    {
                        if (job is CUploadExamJob || job.GetType().IsSubclassOf(typeof(CUploadExamJob)))
                        {
                            hasJobs = true;
                            break;
                        }
                        if (!(job is CDownloadExamJob) && !job.GetType().IsSubclassOf(typeof(CDownloadExamJob))) { continue; }
                        hasJobs = true;
                        break;
                    }
                }
                if (!hasJobs)
                {
                    // Calculation runs on a thread-pool thread and WorkOutJobsDone follows there,
                    // outside m_runningLock.
                    m_doWorkOutJobs = UpdateJobList;
                    m_doWorkOutJobs.BeginInvoke(WorkOutJobsDone, null);
                }
                else
                {
                    // With work already queued the calculation is skipped and the cycle continues
                    // synchronously, still inside m_runningLock.
                    WorkOutJobsDone(null);
                }
            }
        }

        /// <summary>
        /// Fills the queue in a fixed order: the calculator first gets the current syncs, then
        /// failed uploads, expired exams, downloads, calculator errors, uploads and
        /// validate-deletion jobs follow. In cleanup-on-exit mode all of these are skipped and only
        /// misc jobs, chosen with CleanupEnabled, are gathered.
        /// </summary>
        private void UpdateJobList()
        {
            if (m_killed && !m_currentJobsConfig.IsCleaningUpOnExit)
            {
                return;
            }
            if (!m_currentJobsConfig.IsCleaningUpOnExit)
            {
                m_jobCalculator.UpdateSyncs(m_currentJobsConfig.Syncs);
                GetFailedUploadJobs();
                GetExpiredExamsJobs();
                GetDownloadJobs();
                // Any calculator error with code 14 raises RequestDisableSync for the sync with
                // the matching SyncId.
                ProcessCalculatDownloadJobsErrors(m_jobCalculator.GetErrors());
                GetUploadJobs();
                GetValidateDeletionJobs();
            }
            GetMiscJobs(m_currentJobsConfig.CleanupEnabled);
        }

        private void GetMiscJobs(bool cleanupEnabled)
        {
            if (m_killed && !m_currentJobsConfig.IsCleaningUpOnExit)
            {
                return;
            }
            // A null list ends without raising Changed; an empty list still raises it. The other
            // job-fetching methods behave the same way.
            IList<IJob> miscJobs = m_jobCalculator.GetMiscJobs(cleanupEnabled);
            if (miscJobs == null)
            {
                return;
            }
            var enumerator = miscJobs.GetEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    IJob current = enumerator.Current;
                    m_jobs.Add(current);
                }
            }
            finally
            {
                if (enumerator != null)
                {
                    enumerator.Dispose();
                }
            }
            DispatchInfo();
        }

        private void GetUploadJobs()
        {
            if (m_killed) { return; }
            var uploadJobs = m_jobCalculator.GetUploadJobs();
            if (uploadJobs == null) { return; }
            using (IEnumerator<CUploadExamJob> enumerator = uploadJobs.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    CUploadExamJob cUploadExamJob = enumerator.Current;
                    m_jobs.Add(cUploadExamJob);
                }
            }
            DispatchInfo();
        }

        private void GetDownloadJobs()
        {
            if (m_killed)
            {
                return;
            }
            var downloadJobs = new List<CDownloadExamJob>();
            foreach (CDownloadExamJob obj in downloadJobs)
            {
                m_jobs.Add(obj);
            }
            DispatchInfo();
        }

        private void GetFailedUploadJobs()
        {
            if (m_killed)
            {
                return;
            }
            IList<CFailedUploadExamJob> failedUploadJobs = m_jobCalculator.GetFailedUploadJobs();
            if (failedUploadJobs == null)
            {
                return;
            }
            var enumerator = failedUploadJobs.GetEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    var current = enumerator.Current;
                    m_jobs.Add(current);
                }
            }
            finally
            {
                if (enumerator != null)
                {
                    enumerator.Dispose();
                }
            }
            DispatchInfo();
        }

        private void GetExpiredExamsJobs()
        {
            if (m_killed)
            {
                return;
            }
            IList<CExpiredExamJob> expiredExamJobs = m_jobCalculator.GetExpiredExamJobs();
            if (expiredExamJobs == null)
            {
                return;
            }
            var enumerator = expiredExamJobs.GetEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    var current = enumerator.Current;
                    m_jobs.Add(current);
                }
            }
            finally
            {
                if (enumerator != null)
                {
                    enumerator.Dispose();
                }
            }
            DispatchInfo();
        }

        private void GetValidateDeletionJobs()
        {
            if (m_killed)
            {
                return;
            }
            // Skipped while an earlier request is pending, until CallGoOnTimer clears the flag.
            if (m_checkExamStateRequested)
            {
                return;
            }
            IList<CValidateExamDeletionJob> validateExamDeletionJobs = m_jobCalculator.GetValidateExamDeletionJobs();
            if (validateExamDeletionJobs == null)
            {
                return;
            }
            var enumerator = validateExamDeletionJobs.GetEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    var current = enumerator.Current;
                    // Set only when at least one job is queued; an empty list leaves the flag
                    // clear, so the next calculation asks again.
                    m_checkExamStateRequested = true;
                    m_jobs.Add(current);
                }
            }
            finally
            {
                if (enumerator != null)
                {
                    enumerator.Dispose();
                }
            }
            DispatchInfo();
        }

        /// <summary>
        /// Completion callback of UpdateJobList, or called directly with null from Go. EndInvoke
        /// applies only to the async case and rethrows any exception UpdateJobList threw.
        /// </summary>
        private void WorkOutJobsDone(IAsyncResult result)
        {
            if (result != null)
            {
                m_doWorkOutJobs.EndInvoke(result);
            }
            m_doWorkOutJobs = null;
            AfterWorkOutJobs();
        }

        public event CleanupOnExitEventHandler CleanupOnExitCompletedEvent;

        /// <summary>
        /// Reapplies pending config, since SetJobsConfig may have queued one during the
        /// calculation. A disabled config with nothing runnable just ends the cycle; an enabled one
        /// with nothing runnable ends it and either reports cleanup completion or arms the retry
        /// timer; otherwise one job runs.
        /// </summary>
        private void AfterWorkOutJobs()
        {
            RunInternalTasks();
            if (!m_currentJobsConfig.Enabled && m_jobs.RunnableJobs == 0)
            {
                // Clearing m_running, possibly outside m_runningLock, lets the next Go start a
                // fresh cycle.
                m_running = false;
                return;
            }
            if (m_jobs.RunnableJobs == 0)
            {
                m_running = false;
                if (m_currentJobsConfig.IsCleaningUpOnExit)
                {
                    OnCleanupOnExitCompletedEvent();
                    return;
                }
                StartTimer();
                return;
            }
            RunNextJob();
        }

        /// <summary>
        /// Gives the job the shared JobConfigObject and runs it on a thread-pool thread through
        /// CThreadJobRunner; AfterRunOneJob later removes its queue entry.
        /// </summary>
        private void RunNextJob()
        {
            if (m_killed && !m_currentJobsConfig.IsCleaningUpOnExit)
            {
                return;
            }
            IJob nextJob = m_jobs.GetNextJob();
            nextJob.JobConfigObject = m_config.JobConfigObject;
            m_threadJob = new CThreadJobRunner(nextJob, m_config.ServiceFactory, m_dataRef);
            m_threadJobD = m_threadJob.Run;
            m_threadJobD.BeginInvoke(ThreadJobOnThreadDone, null);
        }

        /// <summary>
        /// Collects the finished job's errors before EndInvoke; every error is logged, but
        /// m_errorDic keeps only the first per KeyCode, so two errors for key A log twice and store
        /// the first.
        /// </summary>
        private void ThreadJobOnThreadDone(IAsyncResult result)
        {
            lock (m_errorDic)
            {
                foreach (CSyncError current in m_threadJob.Job.Errors)
                {
                    if (!m_errorDic.ContainsKey(current.KeyCode))
                    {
                        m_errorDic.Add(current.KeyCode, current);
                    }
                    m_config.Logger.LogCriticalError("ErrorCode {" + current.ErrorCode + "} KeyCode {" + current.KeyCode + "} Message {" + current.Message + "}", "{F03D3305-F549-4656-BE64-E30CC063A6ED}", "TThreadJobOnThreadDone", 673);
                }
            }
            // Must run before m_threadJob is cleared, since that field is the only reference to
            // the finished job here.
            ProcessJobRunErrors(m_threadJob.Job);
            m_threadJob = null;
            // EndInvoke rethrows an exception thrown by Run, and then AfterRunOneJob is not
            // reached.
            m_threadJobD.EndInvoke(result);
            m_threadJobD = null;
            AfterRunOneJob();
        }

        /// <summary>
        /// Removes the finished job, clears m_running and calls Go at once, which recalculates if
        /// no upload or download job remains; the reentrant lock lets Go take m_runningLock again.
        /// </summary>
        private void AfterRunOneJob()
        {
            object runningLock = m_runningLock;
            lock (runningLock)
            {
                m_jobs.RemoveNextJob();
                m_running = false;
                DispatchInfo();
                Go(m_currentJobsConfig.IsCleaningUpOnExit);
            }
        }

        /// <summary>
        /// Linear search of the current config's syncs; with no match it returns null, and
        /// RequestDisableSync handlers then receive a null Who.
        /// </summary>
        private CSyncJobRunnerConfigSync GetSyncOfId(int syncId)
        {
            foreach (CSyncJobRunnerConfigSync current in m_currentJobsConfig.Syncs)
            {
                if (current.Id != syncId)
                {
                    continue;
                }
                return current;
            }
            return null;
        }

        /// <summary>
        /// Raises RequestDisableSync once per error with code 14, so two such errors for the same
        /// sync raise it twice.
        /// </summary>
        private void ProcessCalculatDownloadJobsErrors(IList<CSyncError> errors)
        {
            if (errors.Count == 0)
            {
                return;
            }
            using (IEnumerator<CSyncError> enumerator = errors.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    CSyncError current = enumerator.Current;
                    if (current.ErrorCode != 14)
                    {
                        continue;
                    }
                    OnRequestDisableSync(new RequestDisableSyncEventArgs
                    {
                        Who = GetSyncOfId(current.SyncId)
                    });
                }
            }
        }

        /// <summary>
        /// Only a download job with errors is handled: a cleanup job with saveExam true runs
        /// synchronously for its KeyCode before any event is raised.
        /// </summary>
        private void ProcessJobRunErrors(IJob job)
        {
            if (job.Errors.Count == 0)
            {
                return;
            }
            CDownloadExamJob cDownloadExamJob = job as CDownloadExamJob;
            if (cDownloadExamJob == null)
            {
                return;
            }
            new CCleanUpJob(saveExam: true)
            {
                KeyCode = cDownloadExamJob.KeyCode
            }.Run(m_dataRef, m_config.ServiceFactory);
            // Scans all errors; one code 14 among several is enough, and the event is raised once
            // however many errors match.
            bool flag = false;
            foreach (CSyncError error in job.Errors)
            {
                if (error.ErrorCode == 14)
                {
                    flag = true;
                }
            }
            if (flag)
            {
                OnRequestDisableSync(new RequestDisableSyncEventArgs
                {
                    Who = cDownloadExamJob.ConfigObject
                });
            }
        }

        /// <summary>
        /// Called from AfterWorkOutJobs when a cleanup-on-exit cycle has nothing left to run;
        /// virtual, so subclasses can change how completion is reported.
        /// </summary>
        protected virtual void OnCleanupOnExitCompletedEvent()
        {
            if (this.CleanupOnExitCompletedEvent != null)
            {
                this.CleanupOnExitCompletedEvent(this, EventArgs.Empty);
            }
        }
    }
}
