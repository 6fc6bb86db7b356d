namespace SecureClientCore
{
    /// <summary>
    /// The texts the compatibility check logs under, and the values of a test's TestPassed node
    /// (006's SystemCompatibilityClass writes "1" for a passed test and "0" for a failed one).
    /// </summary>
    public static class CSecureClientConsts
    {
        public const string SYSTEM_LOG_CATEGORY = "System";
        public const string EVENT_ID = "CCompatibilityInformation";
        public const string DBGPRINT_COMPATIBILITY = "DebugPrintCompatibilityTestResult";
        public const string SYSTEM_MESSSAGE_WITH_NO_EVENT_ID = "SystemMessage";
        public const string TEST_PASSED = "1";
        public const string TEST_FAILED = "0";
    }
}
