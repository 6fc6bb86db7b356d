namespace SecureClientCore.Sync.JobRunner.Jobs
{
    /// <summary>
    /// Priority of the job. Like Unix job queue, priority is a negative rank.
    /// </summary>
    public enum EJobPriorities
    {
        HighestPriority = 0,
        /// <summary>
        /// Steps of two leave odd values free for a new priority between two existing ones.
        /// </summary>
        MEDIUM = 2,
        DOWNLOAD_EXAM = 4,
        FAILED_UPLOAD = 6,
        EXPIRED_KEYCODE = 8,
        LowestPriority = 10
    }
}
