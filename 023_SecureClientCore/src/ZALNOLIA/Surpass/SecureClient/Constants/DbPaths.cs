namespace ZALNOLIA.Surpass.SecureClient.Constants
{
    /// <summary>
    /// Where the per-course databases live (unified client mode): one folder per suffix under the
    /// same base folder DataBaseQueries.GetListOfDatabasesSuffixes lists.
    /// </summary>
    public static class DbPaths
    {
        /// <summary>Relative folder of one course's database; {0} is the course suffix.</summary>
        public static readonly string DatabaseSuffix = SecureClientCore.Data.ProtectedStrings.Get(158342) + @"\{0}";
    }
}
