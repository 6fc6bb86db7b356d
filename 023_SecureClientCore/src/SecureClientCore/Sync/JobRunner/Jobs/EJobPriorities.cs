namespace SecureClientCore.Sync.JobRunner.Jobs
{
    /// <summary>
    /// Priority of the job. Like Unix job queue, priority is a negative rank.
    /// </summary>
    public enum EJobPriorities
    {
        CLEAN_UP_JOB = 0,
        /// <summary>
        /// Steps of two leave odd values free for a new priority between two existing ones.
        /// </summary>
        UPLOAD_EXAM_JOB = 2,
        DOWNLOAD_EXAM_JOB = 4,
        FAILED_UPLOAD_EXAM_JOB = 6,
        EXPIRED_EXAM_JOB = 8,
        VALIDATE_EXAM_DELETION = 10
    }
}
