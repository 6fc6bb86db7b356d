/*
 * Keeps a queue of sync jobs and runs them one at a time on background threads, looping until
 * nothing runnable is left. SetJobsConfig queues a new configuration and calls StartWork.
 * StartWork applies pending configuration under m_runningLock and sets m_running; when no upload
 * or download job is queued, it first asks the jobs calculator for new jobs asynchronously.
 * DoNextJob then runs the next queued job, or stops and either raises the cleanup-complete event
 * or arms a restart timer. Each finished job's errors are recorded and logged, the job is
 * dequeued, and StartWork is called again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SecureClient.Common;
using SecureClientCore.Sync.ConfigObjects;
using SecureClientCore.Sync.InfoObjects;
using SecureClientCore.Sync.JobRunner.Jobs;
using System.Threading;
using SecureClientCore.Data;

namespace SecureClientCore.Sync.JobRunner
{
    public class CSyncJobRunner : ISyncJobRunner, IDisposable
    {
        /// <summary>
        /// Holds pending configuration tasks; SetJobsConfig adds them and ProcessConfigTasks
        /// applies them, both under a lock on this list.
        /// </summary>
        private readonly List<CSyncJobRunnerTask> m_internalTasks;
        /// <summary>
        /// Serialises StartWork and RemoveJobFromQueue so only one caller can flip m_running and
        /// start the loop.
        /// </summary>
        private readonly object m_runningLock = new object();
        private delegate void DoWorkOutJobs();
        private delegate void CThreadJobRunnerDelegate();
        /// <summary>
        /// Starts as a default object, so the reads and locks on it have a non-null target before
        /// any configuration arrives.
        /// </summary>
        private ISyncJobsConfigObject m_currentJobsConfig;
        private readonly CJobQueue m_jobs;
        /// <summary>
        /// True from the moment StartWork launches a pass until DoNextJob finds nothing to run or
        /// RemoveJobFromQueue finishes a job; while it is true, StartWork returns at once.
        /// </summary>
        private Boolean m_running;

        private readonly IJobsCalculator m_jobCalculator;
        private CThreadJobRunner m_threadJob;
        /// <summary>
        /// Errors from finished jobs keyed by KeyCode; only the first error seen for a KeyCode is
        /// stored.
        /// </summary>
        private readonly Dictionary<String, CSyncError> m_errorDic = new Dictionary<String, CSyncError>();
        private CThreadJobRunnerDelegate m_threadJobD;
        private DoWorkOutJobs m_doWorkOutJobs;
        private Timer m_autoSyncCheckTimer;
        private readonly ISyncJobRunnerConfigObject m_config;
        private readonly IData m_dataRef;
        /// <summary>
        /// Set by Dispose; it stops new work unless the current configuration is cleaning up on
        /// exit.
        /// </summary>
        private Boolean m_killed;
        /// <summary>
        /// Set once validate-deletion jobs are queued, and cleared only by the idle restart timer,
        /// so those jobs are requested at most once per idle cycle.
        /// </summary>
        private Boolean m_checkExamStateRequested;
        public delegate void RequestDisableSyncEvent(object sender, RequestDisableSyncEventArgs e);
        public event RequestDisableSyncEvent RequestDisableSync;

        public Boolean Running
        {
            get { return m_running; }
        }

        public CSyncJobRunner(ISyncJobRunnerConfigObject config, IJobsCalculator jobCalculator, IData dataRef) 
        {
            m_currentJobsConfig = new CSyncJobsConfigObject();

            m_dataRef = dataRef;
            m_config = config;
            m_jobs = new CJobQueue();
            m_jobCalculator = jobCalculator;
            m_internalTasks = new List<CSyncJobRunnerTask>();
        }

        public void SetJobsConfig(ISyncJobsConfigObject newConfigObject) 
        {
            // A configuration equal to the current one is not queued and only raises Changed; a
            // different one replaces any pending one and starts work.
            lock (m_currentJobsConfig) 
            {
                if (m_currentJobsConfig == null || !newConfigObject.IsSame(m_currentJobsConfig)) 
                {
                    lock (m_internalTasks)
                    {
                        // Drops the first pending config task before the new one is added, so the
                        // list holds at most one pending configuration.
                        GetNextConfigTask();
                        CNewConfigTask newConfigTask = new CNewConfigTask { m_configObject = newConfigObject };
                        m_internalTasks.Add(newConfigTask);
                    }
                    // Passes the new configuration's cleanup flag so that work can still start
                    // after Dispose when cleaning up on exit.
                    StartWork(newConfigObject.IsCleaningUpOnExit);
                }
                else if (m_currentJobsConfig != null) 
                { 
                    OnJobChanged();
                    return;
                }
            }
        }

        public CJobRunnerInfoObject GetJobRunnerInfoObject() 
        {
            CJobRunnerInfoObject returnVal = new CJobRunnerInfoObject();

            lock (m_currentJobsConfig) 
            {
                // Enabled is reported as an integer, 1 or 0.
                returnVal.Enabled = m_currentJobsConfig.Enabled ? 1 : 0;
                returnVal.HasSyncEnabled = false;
                // HasSyncEnabled ends up true when at least one sync entry is enabled.
                foreach (var syncConfig in m_currentJobsConfig.Syncs)
                {
                    if (!syncConfig.Enabled)
                        continue;
                    returnVal.HasSyncEnabled = true;
                }
            }

            // Locks the job list so the listing does not interleave with StartWork's scan of the
            // same list.
            lock (m_jobs.Jobs)
            {
                foreach (var job in m_jobs.Jobs) 
                {
                    if (job is CUploadExamJob || job.GetType().IsSubclassOf(typeof(CUploadExamJob)))
                        returnVal.UploadJobs.Add(new UploadJob { KeyCode = job.KeyCode });

                    if (job is CFailedUploadExamJob || job.GetType().IsSubclassOf(typeof(CFailedUploadExamJob)))
                        returnVal.FailedUploadJobs.Add(new FailedUploadJob { KeyCode = job.KeyCode });

                    if (job is CDownloadExamJob || job.GetType().IsSubclassOf(typeof(CDownloadExamJob)))
                        returnVal.DownloadJobs.Add(new DownloadJob { KeyCode = job.KeyCode });
                }
            }
            
            lock (m_errorDic) 
            {
                foreach (var kvp in m_errorDic) 
                {
                    returnVal.Errors.Add(new Error { KeyCode = kvp.Value.KeyCode, Message = kvp.Value.Message });
                }
            }

            return returnVal;
        }
        
        public void Dispose() 
        {
            // Only sets the flag; a job that is already running is left to finish, and the loop
            // stops at the next check.
            m_killed = true;
        }

        private CNewConfigTask GetNextConfigTask() 
        {
            // Removing during the foreach is followed by an immediate return, so the enumeration
            // is not resumed after the list changes.
            foreach (var task in m_internalTasks) 
            {
                CNewConfigTask returnConfigTask = task as CNewConfigTask;

                if (returnConfigTask != null)
                {
                    m_internalTasks.Remove(task);
                    return returnConfigTask;
                }
                else continue;
            }

            return null;
        }

        private void ProcessConfigTasks() 
        {
            lock (m_internalTasks) 
            {
                // Applies every pending config task in list order, so the last one becomes
                // current; the tasks stay in the list and are applied again on later calls.
                foreach (var task in m_internalTasks) 
                {
                    CNewConfigTask newTask = task as CNewConfigTask;

                    if (newTask == null)
                        continue;

                    m_currentJobsConfig = newTask.m_configObject;

                    // When a configuration is disabled and nothing is runnable, the queue is wiped
                    // so disabled work does not resume later.
                    if (m_currentJobsConfig.Enabled == false && m_jobs.RunnableJobs == 0) 
                        m_jobs.Wipe();
                }

                OnJobChanged();
                return;
            }
        }

        private void OnChanged() 
        {
            EventHandler changed = Changed;

            if (changed != null)
                changed(this, null);
        }

        protected void OnRequestDisableSync(RequestDisableSyncEventArgs e) 
        {
            RequestDisableSyncEvent disable = RequestDisableSync;

            if (disable != null)
                disable(this, e);
        }

        private void OnJobChanged() 
        {
            OnChanged();
        }

        private void DoWorkSync()
        {
            // After Dispose, a pass only goes ahead when the configuration is cleaning up on exit.
            if (m_killed && !m_currentJobsConfig.IsCleaningUpOnExit)
                return;

            // While cleaning up on exit, no transfer, error or validation jobs are calculated;
            // only the misc jobs below are added.
            if (!m_currentJobsConfig.IsCleaningUpOnExit)
            {
                // The calculator gets the current syncs first, so the job lists asked for next
                // reflect this configuration.
                m_jobCalculator.UpdateSyncs(m_currentJobsConfig.Syncs);

                DoWorkUploads();
                DoWorkDownloads();
                // Calculator errors are checked after uploads and downloads are queued, so error
                // code 482 can raise RequestDisableSync during the same pass.
                TakeActionFilter(m_jobCalculator.GetErrors());
                DoWorkFailedUploads();
                DoWorkExpiredExams();
                DoValidateExamDeletion();
            }

            AddMiscJobs(m_currentJobsConfig.CleanupEnabled);
        }

        public event EventHandler Changed;

        private void AddMiscJobs(Boolean cleanupEnabled)
        {
            // Same rule as DoWorkSync: after Dispose, only cleanup on exit may still add jobs.
            if (!m_currentJobsConfig.IsCleaningUpOnExit && m_killed)
                return;

            // A null list from the calculator means nothing to add and no Changed event.
            IList<IJob> miscJobs = m_jobCalculator.GetMiscJobs(cleanupEnabled);

            if (miscJobs == null)
                return;

            foreach (var job in miscJobs)
            {
                m_jobs.Add(job);
            }

            OnJobChanged();
        }

        private void DoWorkUploads() 
        {
            if (m_killed)
                return;

            IList<CUploadExamJob> uploadJobs = m_jobCalculator.GetUploadJobs();

            if (uploadJobs == null)
                return;

            foreach (var job in uploadJobs) 
            {
                m_jobs.Add(job);
            }

            OnJobChanged();
        }

        private void DoWorkDownloads() 
        {
            if (m_killed)
                return;

            // Download jobs come from a new local list here, not from the calculator.
            List<CDownloadExamJob> downloadJobs = new List<CDownloadExamJob>();

            if (downloadJobs == null)
                return;

            foreach (var job in downloadJobs) 
            {
                m_jobs.Add(job);
            }

            OnJobChanged();
        }

        private void DoWorkFailedUploads() 
        {
            if (m_killed)
                return;

            IList<CFailedUploadExamJob> failedUploadJobs = m_jobCalculator.GetFailedUploadJobs();

            if (failedUploadJobs == null)
                return;

            foreach (var job in failedUploadJobs) 
            {
                m_jobs.Add(job);
            }

            OnJobChanged();
        }

        private void DoWorkExpiredExams() 
        {
            if (m_killed)
                return;

            IList<CExpiredExamJob> jobs = m_jobCalculator.GetExpiredExamJobs();

            if (jobs == null)
                return;

            foreach (var job in jobs) 
            {
                m_jobs.Add(job);
            }

            OnJobChanged();
        }

        private void DoValidateExamDeletion() 
        {
            if (m_killed)
                return;

            // Skips the calculator call while an earlier validation request is still outstanding.
            if (m_checkExamStateRequested)
                return;

            IList<CValidateExamDeletionJob> jobs = m_jobCalculator.GetValidateExamDeletionJobs();

            if (jobs == null)
                return;

            foreach (var job in jobs) 
            {
                // The flag is set only when at least one job is returned, so an empty list leaves
                // the next pass free to ask again.
                m_checkExamStateRequested = true;

                m_jobs.Add(job);
            }

            OnJobChanged();
        }
        
        /// <summary>
        /// Called with a result after DoWorkSync finishes asynchronously, or with null straight
        /// from StartWork when no job calculation was needed; either way it moves on to running
        /// jobs.
        /// </summary>
        private void DoWorkOutJobsCallback(IAsyncResult result) 
        {
            if (result != null)
            {
                m_doWorkOutJobs.EndInvoke(result);
            }
            m_doWorkOutJobs = null;

            DoNextJob();
        }

        public event CleanupOnExitEventHandler CleanupOnExitCompletedEvent;

        protected virtual void OnCleanupOnExitCompletedEvent()
        {
            CleanupOnExitEventHandler completed = CleanupOnExitCompletedEvent;

            if (completed != null)
                completed(this, EventArgs.Empty);
        }

        private void DoNextJob()
        {
            // Picks up any configuration that arrived while the previous job ran.
            ProcessConfigTasks();

            // if syncing or jobs are disabled and there are no runnable jobs, there's no reason to do anything at this point
            if (m_currentJobsConfig.Enabled == false && m_jobs.RunnableJobs == 0)
            {
                m_running = false;
                return;
            }

            if (m_jobs.RunnableJobs == 0)
            {
                // Clearing m_running lets the next StartWork, from the timer or a new
                // configuration, begin a fresh pass.
                m_running = false;

                // During cleanup on exit an empty queue means cleanup is done, so the completion
                // event is raised instead of arming the restart timer.
                if (m_currentJobsConfig.IsCleaningUpOnExit)
                {
                    OnCleanupOnExitCompletedEvent();
                    return;
                }

                StartIdleRestart();
                return;
            }
            DoNextJobOurFace();
        }

        private void DoNextJobOurFace() 
        {
            if (!m_currentJobsConfig.IsCleaningUpOnExit && m_killed)
                return;

            // DoNextJob only calls here when at least one job is runnable.
            IJob job = m_jobs.GetNextJob();

            job.JobConfigObject = m_config.JobConfigObject;

            // The runner is kept in a field so the completion callback can read the job's errors.
            m_threadJob = new CThreadJobRunner(job, m_config.ServiceFactory, m_dataRef);
            m_threadJobD = new CThreadJobRunnerDelegate(m_threadJob.Run);
            // Runs the job asynchronously; DoNextJobOurFaceCallback continues the loop when it
            // ends.
            m_threadJobD.BeginInvoke(DoNextJobOurFaceCallback, null);
        }

        private void DoNextJobOurFaceCallback(IAsyncResult result) 
        {
            lock (m_errorDic) 
            {
                // Every error is logged, including errors whose KeyCode is already in m_errorDic
                // and is therefore not stored again.
                foreach (var error in m_threadJob.Job.Errors) 
                {
                    if (!m_errorDic.ContainsKey(error.KeyCode))
                        m_errorDic.Add(error.KeyCode, error);

                    ILogger workerLogger = m_config.Logger;

                    workerLogger.LogCriticalError(error.ErrorCode.ToString() + " - " + error.KeyCode + " - " + error.Message, "SecureClient.log", ErrorLocationHelper.ErrorLocationAsString(25), 944);
                }
            }
            // Handled before the runner field is cleared, because it needs the finished job.
            HasRequestExamStop(m_threadJob.Job);

            m_threadJob = null;
            // EndInvoke completes the asynchronous call started in DoNextJobOurFace.
            m_threadJobD.EndInvoke(result);
            m_threadJobD = null;

            RemoveJobFromQueue();
        }
        
        private void RemoveJobFromQueue() 
        {
            // Dequeueing, clearing m_running and restarting happen under one lock, so a concurrent
            // StartWork cannot slip in between.
            lock (m_runningLock) 
            {
                // remove next job from job queue
                m_jobs.RemoveNextJob();

                m_running = false;

                // send change event to panel
                OnJobChanged();

                // Clearing m_running first is what allows this StartWork call to continue the loop
                // with the next job.
                StartWork(m_currentJobsConfig.IsCleaningUpOnExit);
            }
        }

        private void TakeActionFilter(IList<CSyncError> errors) 
        {
            if (errors.Count == 0)
                return;

            foreach (var error in errors) 
            {
                // For error code 482 the RequestDisableSync event names the sync whose Id matches
                // error.SyncId, or null when no sync matches.
                if (error.ErrorCode == 482) 
                {
                    OnRequestDisableSync(new RequestDisableSyncEventArgs { Who = GetSyncConfigById(error.SyncId) });
                }
            }
        }

        /// <summary>
        /// Only download jobs that finished with errors are handled: a cleanup job for the same
        /// KeyCode runs at once on this thread, then RequestDisableSync is raised once if any of
        /// the errors has code 482.
        /// </summary>
        private void HasRequestExamStop(IJob job) 
        {
            if (job.Errors.Count == 0)
                return;

            CDownloadExamJob downloadJob = job as CDownloadExamJob;

            if (downloadJob == null)
                return;

            new CCleanUpJob(true) { KeyCode = downloadJob.KeyCode }.Run(m_dataRef, m_config.ServiceFactory);

            Boolean requestDisable = false;

            foreach (var error in job.Errors) 
            {
                if (error.ErrorCode == 482) 
                {
                    requestDisable = true;
                }
            }

            if (requestDisable)
                OnRequestDisableSync(new RequestDisableSyncEventArgs { Who = downloadJob.ConfigObject });
        }

        private void StartIdleRestart() 
        {
            // The timer first fires after RestartInterval and then repeats at that interval until
            // KillIdleRestart disposes it.
            m_autoSyncCheckTimer = new Timer(new TimerCallback(IdleRestartCallback), null, m_config.RestartInterval, m_config.RestartInterval);
        }

        private void IdleRestartCallback(Object info) 
        {
            // Clearing the flag lets DoValidateExamDeletion queue validation jobs again in the
            // pass this timer starts.
            m_checkExamStateRequested = false;
            StartWork(false);
        }

        private void KillIdleRestart() 
        {
            if (m_autoSyncCheckTimer != null)
                m_autoSyncCheckTimer.Dispose();
        }

        private void StartWork(Boolean cleaningUpOnExit = false)
        {
            if (m_killed && !cleaningUpOnExit)
                return;

            lock (m_runningLock)
            {
                if (m_running)
                    return;

                ProcessConfigTasks();

                // The idle timer is stopped whenever a pass is attempted here, so it does not fire
                // again while jobs run.
                KillIdleRestart();

                // if syncing or jobs are disabled and there are no runnable jobs, there's no reason to do anything at this point
                if (m_currentJobsConfig.Enabled == false && m_jobs.RunnableJobs == 0) 
                {
                    return;
                }

                // flip our flag
                m_running = true;

                // A queued upload or download job means work is already pending, so new jobs are
                // not calculated until those have run.
                Boolean noPendingTransfers = true;

                lock (m_jobs.Jobs)
                {
                    foreach (var job in m_jobs.Jobs)
                    {
                        if (job is CUploadExamJob || job.GetType().IsSubclassOf(typeof(CUploadExamJob)))
                        {
                            noPendingTransfers = false;
                            break;
                        }

                        if (job is CDownloadExamJob || job.GetType().IsSubclassOf(typeof(CDownloadExamJob)))
                        {
                            noPendingTransfers = false;
                            break;
                        }
                    }
                }

                if (noPendingTransfers)
                {
                    m_doWorkOutJobs = new DoWorkOutJobs(DoWorkSync);
                    // Job calculation runs asynchronously; DoWorkOutJobsCallback then calls
                    // DoNextJob.
                    m_doWorkOutJobs.BeginInvoke(DoWorkOutJobsCallback, null);
                    return;
                }

                // Skips calculation and goes straight to running the queued jobs on this thread,
                // still inside the lock.
                DoWorkOutJobsCallback(null);
            }
        }

        /// <summary>
        /// Returns the first sync with a matching Id, or null when there is none;
        /// RequestDisableSync then carries null.
        /// </summary>
        private CSyncJobRunnerConfigSync GetSyncConfigById(int id) 
        {
            foreach (var sync in m_currentJobsConfig.Syncs) 
            {
                if (sync.Id == id)
                    return sync;
            }
            return null;
        }
    }
}
