/*
 * Builds lists of sync jobs by visiting each local database in turn. For every suffix reported by
 * m_data, it repoints the shared data object at that database and turns the rows or key codes it
 * reads into job objects. Because ChangeToPointAtSuffix changes m_data's state, m_data is left
 * pointing at the last suffix after any Get* call. Most Get* methods also replace the error list
 * that GetErrors returns.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using SecureClientCore.Data.Exams;
using SecureClientCore.Model.Exam;
using SecureClientCore.Sync.ConfigObjects;
using SecureClientCore.Sync.InfoObjects;
using SecureClientCore.Utility;
using SecureClientCore.Web;
using Surpass.Common.Windows.UnmanagedDlls;

namespace SecureClientCore.Sync.JobRunner.Jobs
{
    public class CJobsCalculator : IJobsCalculator
    {
        private readonly string SALT = "Default-EncrytionKey-2014:Legacy-Model-No-Salt-Used";
        private List<CSyncJobRunnerConfigSync> m_listOfSyncs;
        private List<CSyncError> m_errors;
        private readonly bool m_byodEnabled;
        private readonly IHelperMethods m_helperMethods;

        protected IServiceFactory m_serviceFactory;
        protected SecureClientCore.Data.IData m_data;
        private readonly SecureClientCore.StyleProfile.IStyleProfileController m_styleProfile;

        /// <summary>
        /// This is static and shared by every instance. GetValidateExamDeletionJobs reads its batch
        /// size from here, so replacing this factory affects all calculators.
        /// </summary>
        public static IConstantsFactory ConstantsFactory = new CConstantsFactory();

        /// <summary>
        /// The public constructor chains here through this(), so m_helperMethods is set on every
        /// construction path.
        /// </summary>
        protected CJobsCalculator()
        {
            IUnmanagedDllFactory unmanagedDllFactory = new UnmanagedDllFactory();
            m_helperMethods = new CHelperMethods(unmanagedDllFactory);
        }

        public CJobsCalculator(IServiceFactory serviceFactory, SecureClientCore.Data.IData dataReference, SecureClientCore.StyleProfile.IStyleProfileController styleProfile, bool byodEnabled = false)
            : this()
        {
            m_serviceFactory = serviceFactory;
            m_data = dataReference;
            m_styleProfile = styleProfile;
            m_byodEnabled = byodEnabled;
        }

        /// <summary>
        /// Swapping in a new sync list also discards any errors collected earlier.
        /// </summary>
        public void UpdateSyncs(List<CSyncJobRunnerConfigSync> aList)
        {
            m_listOfSyncs = aList;
            m_errors = new List<CSyncError>();
        }

        public IList<CSyncError> GetErrors()
        {
            return m_errors;
        }

        /// <summary>
        /// When cleanupEnabled is false, this returns an empty list without touching any database,
        /// but the error list is still reset.
        /// </summary>
        public IList<IJob> GetMiscJobs(bool cleanupEnabled = true)
        {
            List<IJob> retList = new List<IJob>();
            m_errors = new List<CSyncError>();

            if (!cleanupEnabled)
            {
                return retList;
            }

            List<string> ourDbs = m_data.GetListOfDatabasesSuffixes();

            foreach (string suffix in ourDbs)
            {
                m_data.ChangeToPointAtSuffix(suffix);

                // Two queries run per database. An exam returned by both produces two CCleanUpJob
                // objects with the same key code; CJobQueue.Add keeps only the first.
                retList.AddRange(CreateCleanupJobs(m_data.GetExamsForDeletion(), true));
                retList.AddRange(CreateCleanupJobs(m_data.GetAllExamsThatAreNotDownloaded(), true));
            }

            return retList;
        }

        private static IEnumerable<CCleanUpJob> CreateCleanupJobs(DataTable dt, bool cleanupEnabled)
        {
            // Produces one job per row, keyed by the row's key-code column as a string. The
            // sequence is lazy and is enumerated when AddRange consumes it.
            return from DataRow dr in dt.Rows
                   select new CCleanUpJob(cleanupEnabled)
                   {
                       KeyCode = dr[KeyCodeConstants.MDL_U_KEY_CODE].ToString(),
                   };
        }

        public IList<CUploadExamJob> GetUploadJobs()
        {
            m_errors = new List<CSyncError>();
            List<CUploadExamJob> retList = new List<CUploadExamJob>();
            List<string> ourDbs = m_data.GetListOfDatabasesSuffixes();

            foreach (string suffix in ourDbs)
            {
                m_data.ChangeToPointAtSuffix(suffix);
                DataTable examDataTable = m_data.GetExamsOfState(CExamState.BURNED);

                for (int i = 0; i < examDataTable.Rows.Count; i++)
                {
                    DataRow dr = examDataTable.Rows[i];
                    // Only burned exams whose reburn column is empty or equals
                    // CBTLMessages.MESSAGE_1 get upload jobs; any other value skips the row. A
                    // DBNull cell converts to an empty string, so it counts as empty.
                    if (dr[ExamReadOnlyTableConstants.MDL_RO_REBURN_ON_RESTART_NUM].ToString() != CBTLMessages.MESSAGE_1 &&
                        dr[ExamReadOnlyTableConstants.MDL_RO_REBURN_ON_RESTART_NUM].ToString() != string.Empty)
                    {
                        continue;
                    }

                    // The BYOD flag comes from the constructor, so every upload job from one
                    // calculator carries the same value.
                    CUploadExamJob job = new CUploadExamJob
                    {
                        KeyCode = dr[KeyCodeConstants.MDL_U_KEY_CODE].ToString(),
                        ByodEnabled = m_byodEnabled
                    };

                    retList.Add(job);
                }
            }

            return retList;
        }

        public IList<CFailedUploadExamJob> GetFailedUploadJobs()
        {
            m_errors = new List<CSyncError>();
            List<CFailedUploadExamJob> retList = new List<CFailedUploadExamJob>();
            List<string> ourDbs = m_data.GetListOfDatabasesSuffixes();

            foreach (string suffix in ourDbs)
            {
                m_data.ChangeToPointAtSuffix(suffix);
                DataTable examDataTable = m_data.GetExamsOfState(CExamState.FAILED_UPLOAD);

                for (int i = 0; i < examDataTable.Rows.Count; i++)
                {
                    DataRow dr = examDataTable.Rows[i];
                    // Unlike the upload query, every failed-upload row becomes a job, with no
                    // filter.
                    CFailedUploadExamJob job = new CFailedUploadExamJob
                    {
                        KeyCode = dr[KeyCodeConstants.MDL_U_KEY_CODE].ToString()
                    };

                    retList.Add(job);
                }
            }

            return retList;
        }

        public IList<CExpiredExamJob> GetExpiredExamJobs()
        {
            // This leaves m_errors untouched, so GetErrors still returns whatever an earlier call
            // left there.
            List<CExpiredExamJob> retList = new List<CExpiredExamJob>();
            List<string> ourDbs = m_data.GetListOfDatabasesSuffixes();

            foreach (string suffix in ourDbs)
            {
                m_data.ChangeToPointAtSuffix(suffix);

                foreach (var expiredExam in m_data.GetExpiredExams())
                {
                    CExpiredExamJob job = new CExpiredExamJob
                    {
                        KeyCode = expiredExam
                    };

                    retList.Add(job);
                }
            }

            return retList;
        }

        public IList<CValidateExamDeletionJob> GetValidateExamDeletionJobs()
        {
            List<CValidateExamDeletionJob> retList = new List<CValidateExamDeletionJob>();
            List<string> ourDbs = m_data.GetListOfDatabasesSuffixes();
            int examBatchSize = ConstantsFactory.GetConstants().EXAMS_READ_BATCH_SIZE;

            foreach (string suffix in ourDbs)
            {
                m_data.ChangeToPointAtSuffix(suffix);
                bool allCollected = false;
                int batchIndex = 0;

                while (allCollected == false)
                {
                    // Reads sessions in pages of examBatchSize, starting at offset batchIndex *
                    // examBatchSize. With a batch size of 100 and 250 sessions, the pages start at
                    // offsets 0, 100 and 200 and return 100, 100 and 50 sessions, giving three
                    // jobs. With exactly 200 sessions, the third page at offset 200 is empty and
                    // the loop breaks without adding an empty job.
                    List<string> examSessions = m_data.GetExamSessionsToCheckCentralState(batchIndex * examBatchSize, examBatchSize);
                    if (examSessions.Count == 0) break;

                    // A short page means the last one has been read. A full page moves to the next
                    // offset.
                    if (examSessions.Count < examBatchSize)
                    {
                        allCollected = true;
                    }
                    else
                    {
                        batchIndex += 1;
                    }

                    // Each job holds the database suffix together with one page of sessions, so
                    // one database can yield several jobs.
                    retList.Add(new CValidateExamDeletionJob(suffix, examSessions));
                }
            }

            return retList;
        }
    }
}
