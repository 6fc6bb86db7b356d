/*
 * Builds lists of jobs from the local exam databases. For each database suffix, it repoints the
 * shared data object with ChangeToPointAtSuffix and turns the query results into cleanup, upload,
 * failed-upload, expired-exam and deletion-validation jobs. The data object is left pointing at
 * the last suffix visited. The misc, upload and failed-upload getters, like UpdateSyncs, start a
 * fresh error list, which GetErrors returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SecureClientCore.Data;
using SecureClientCore.Local;
using SecureClientCore.StyleProfile;
using SecureClientCore.Sync.ConfigObjects;
using SecureClientCore.Sync.InfoObjects;
using SecureClientCore.Utility;
using SecureClientCore.Web;
using Surpass.Common.Windows.UnmanagedDlls;

namespace SecureClientCore.Sync.JobRunner.Jobs
{
    public class CJobsCalculator : IJobsCalculator
    {
        /// <summary>
        /// Only builds the helper methods over a new unmanaged-DLL factory; the public constructor
        /// chains to this before storing its dependencies.
        /// </summary>
        protected CJobsCalculator()
        {
            IUnmanagedDllFactory wUnmanagedWrapperFactory = new UnmanagedDllFactory();
            m_helperMethods = new CHelperMethods(wUnmanagedWrapperFactory);
        }

        public CJobsCalculator(IServiceFactory serviceFactory, IData dataReference, IStyleProfileController styleProfile, bool byodEnabled = false)
            : this()
        {
            m_serviceFactory = serviceFactory;
            m_data = dataReference;
            m_styleProfile = styleProfile;
            m_byodEnabled = byodEnabled;
        }

        public void UpdateSyncs(List<CSyncJobRunnerConfigSync> aList)
        {
            m_listOfSyncs = aList;
            m_errors = new List<CSyncError>();
        }

        public IList<CSyncError> GetErrors()
        {
            return m_errors;
        }

        public IList<IJob> GetMiscJobs(bool cleanupEnabled = true)
        {
            List<IJob> wRetval = new List<IJob>();
            m_errors = new List<CSyncError>();
            // With cleanup disabled, an empty list is returned, but only after the error list has
            // already been reset.
            if (!cleanupEnabled)
            {
                return wRetval;
            }
            foreach (var wItem in m_data.GetListOfDatabasesSuffixes())
            {
                m_data.ChangeToPointAtSuffix(wItem);
                // Delete Exams
                wRetval.AddRange(Convert(m_data.GetExamsForDeletion(), true));
                // Exams pending deletion and exams not downloaded both become cleanup jobs, so a
                // keycode returned by both queries yields two jobs here.
                wRetval.AddRange(Convert(m_data.GetAllExamsThatAreNotDownloaded(), true));
            }

            return wRetval;
        }

        /// <summary>
        /// Each row's ExamPakKeycode becomes a cleanup job's KeyCode; the sequence is lazy and is
        /// read when AddRange enumerates it.
        /// </summary>
        static IEnumerable<CCleanUpJob> Convert(System.Data.DataTable table, bool cleanupEnabled)
        {
            return table.Rows.Cast<System.Data.DataRow>().Select(a => new CCleanUpJob(cleanupEnabled)
            {
                KeyCode = a["ExamPakKeycode"].ToString()
            });
        }

        public IList<CUploadExamJob> GetUploadJobs()
        {
            m_errors = new List<CSyncError>();
            List<CUploadExamJob> retval = new List<CUploadExamJob>();
            foreach (var wItem in m_data.GetListOfDatabasesSuffixes())
            {
                m_data.ChangeToPointAtSuffix(wItem);
                var wExamTable = m_data.GetExamsOfState(ExamState.INVIGILATION_ARCHIVED);
                for (int i = 0; i < wExamTable.Rows.Count; i++)
                {
                    var wRow = wExamTable.Rows[i];
                    // Only archived exams whose ExpiredUpload reads "True" or empty are queued,
                    // and a DBNull value reads as empty; for example, "False" is skipped.
                    if (wRow["ExpiredUpload"].ToString() != "True" && wRow["ExpiredUpload"].ToString() != string.Empty)
                    {
                        continue;
                    }
                    var wUpLoad = new CUploadExamJob
                    {
                        KeyCode = wRow["ExamSessionKeycode"].ToString(),
                        ByodEnabled = m_byodEnabled
                    };
                    retval.Add(wUpLoad);
                }
            }
            return retval;
        }

        public IList<CFailedUploadExamJob> GetFailedUploadJobs()
        {
            m_errors = new List<CSyncError>();
            List<CFailedUploadExamJob> retval = new List<CFailedUploadExamJob>();
            foreach (var wItem in m_data.GetListOfDatabasesSuffixes())
            {
                m_data.ChangeToPointAtSuffix(wItem);
                // Every failed-upload row becomes a job, with no further filter.
                var wExamTable = m_data.GetExamsOfState(ExamState.FAILED_UPLOAD);
                for (int i = 0; i < wExamTable.Rows.Count; i++)
                {
                    var wRow = wExamTable.Rows[i];
                    var wFailedUpload = new CFailedUploadExamJob
                    {
                        KeyCode = wRow["ExamSessionKeycode"].ToString()
                    };
                    retval.Add(wFailedUpload);
                }
            }
            return retval;
        }

        public IList<CExpiredExamJob> GetExpiredExamJobs()
        {
            List<CExpiredExamJob> retval = retval = new List<CExpiredExamJob>();
            foreach (var wItem in m_data.GetListOfDatabasesSuffixes())
            {
                m_data.ChangeToPointAtSuffix(wItem);
                foreach (var wKeycode in m_data.GetExpiredExams())
                {
                    var wExpirationUpLoad = new CExpiredExamJob
                    {
                        KeyCode = wKeycode
                    };
                    retval.Add(wExpirationUpLoad);
                }
            }

            return retval;
        }

        /// <summary>
        /// Public and static, so it is shared by all instances and can be replaced before
        /// GetValidateExamDeletionJobs reads the batch size.
        /// </summary>
        public static IConstantsFactory ConstantsFactory = new CConstantsFactory();

        public IList<CValidateExamDeletionJob> GetValidateExamDeletionJobs()
        {
            bool wDone = false;
            int wBatch = 0;
            List<CValidateExamDeletionJob> wRetVal = new List<CValidateExamDeletionJob>();
            List<string> wDataPools = m_data.GetListOfDatabasesSuffixes();
            int wBatchSize = ConstantsFactory.GetConstants().EXAMS_READ_BATCH_SIZE;
            foreach (string wItem in wDataPools)
            {
                m_data.ChangeToPointAtSuffix(wItem);
                // Paging restarts at offset zero for each database.
                wDone = false;
                wBatch = 0;
                while (!wDone)
                {
                    // Pages by offset wBatch * wBatchSize. With a batch size of 100 and 250
                    // sessions, offsets 0 and 100 return full pages and advance, and offset 200
                    // returns 50 and stops, giving three jobs. With exactly 200 sessions, the
                    // third query returns nothing and breaks without adding a job.
                    List<string> wKeyCodes = m_data.GetExamSessionsToCheckCentralState(wBatch * wBatchSize, wBatchSize);
                    if (wKeyCodes.Count == 0)
                    {
                        break;
                    }
                    if (wKeyCodes.Count >= wBatchSize)
                    {
                        wBatch = wBatch + 1;
                    }
                    else
                    {
                        wDone = true;
                    }
                    // Each job records the database suffix along with its page of keycodes.
                    wRetVal.Add(new CValidateExamDeletionJob(wItem, wKeyCodes));
                }
            }
            return wRetVal;
        }


        List<CSyncJobRunnerConfigSync> m_listOfSyncs;
        /// <summary>
        /// Null until UpdateSyncs or a resetting getter runs, so GetErrors returns null before
        /// then.
        /// </summary>
        List<CSyncError> m_errors = null;
        readonly bool m_byodEnabled;
        readonly string SALT = "SALT_PLACEHOLDER";
        readonly IHelperMethods m_helperMethods;
        protected IServiceFactory m_serviceFactory;
        protected IData m_data;
        readonly IStyleProfileController m_styleProfile;
    }
}
