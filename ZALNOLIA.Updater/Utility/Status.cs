namespace ZALNOLIA.Updater.Utility
{
    /// <summary>
    /// The outcome of an update run: failed with a reason, or succeeded with the version reached
    /// (null when no update was applied) and whether more updates are waiting.
    /// </summary>
    public class Status
    {
        public Status()
        {
            Succeeded = true;
            UpdatesRemaining = false;
        }

        public Status(string failureReason)
        {
            Succeeded = false;
            FailureReason = failureReason;
        }

        public Status(decimal version, bool updatesRemaining)
        {
            Succeeded = true;
            Version = version;
            UpdatesRemaining = updatesRemaining;
        }

        public Status(string failureReason, decimal version, bool updatesRemaining)
        {
            Succeeded = false;
            FailureReason = failureReason;
            Version = version;
            UpdatesRemaining = updatesRemaining;
        }

        public bool Succeeded { get; private set; }

        public bool Failed
        {
            get { return !Succeeded; }
        }

        public string FailureReason { get; private set; }

        public decimal? Version { get; private set; }

        public bool? UpdatesRemaining { get; private set; }
    }
}
