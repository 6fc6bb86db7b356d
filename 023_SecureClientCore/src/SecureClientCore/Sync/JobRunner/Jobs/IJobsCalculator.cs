/*
 * Accepts a list of syncs and exposes errors and job lists by kind: miscellaneous (given a cleanup
 * flag), upload, failed upload, expired exam and exam-deletion validation.
 */
using System.Collections.Generic;
using SecureClientCore.Sync.ConfigObjects;
using SecureClientCore.Sync.InfoObjects;

namespace SecureClientCore.Sync.JobRunner.Jobs
{
    public interface IJobsCalculator
    {
        void UpdateSyncs(List<CSyncJobRunnerConfigSync> aList);
        IList<CSyncError> GetErrors();
        IList<IJob> GetMiscJobs(bool cleanupEnabled);
        IList<CUploadExamJob> GetUploadJobs();
        IList<CFailedUploadExamJob> GetFailedUploadJobs();
        IList<CExpiredExamJob> GetExpiredExamJobs();
        IList<CValidateExamDeletionJob> GetValidateExamDeletionJobs();
    }
}
