namespace SecureClientCore.Utility.ExecutionWithRetries
{
    /// <summary>
    /// What a retried call is logged under.
    /// </summary>
    public class ExecutionLogDetails
    {
        public string LoggingMethodName { get; set; }

        /// <summary>A debug line written before each attempt: the attempt number is {0}, LoggingArgs follow.</summary>
        public string LoggingTemplate { get; set; }

        public object[] LoggingArgs { get; set; }
    }
}
