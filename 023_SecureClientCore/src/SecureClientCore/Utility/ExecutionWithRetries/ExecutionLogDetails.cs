namespace SecureClientCore.Utility.ExecutionWithRetries
{
    /// <summary>
    /// What a retried call is logged under.
    /// </summary>
    public class ExecutionLogDetails
    {
        public string LoggingMethodName { get; set; }
    }
}
