/*
 * Builds the encrypted connection string for these databases: version 3, compression, 4096-byte
 * pages, and a password taken from the shared constants. Each call also sets process environment
 * variables and an AppDomain data slot keyed by the process id, as side effects.
 */
using System;
using System.Data.SQLite;
using System.Diagnostics;
using System.Globalization;
using SecureClientCore.Utility;

namespace SecureClientCore.Data
{
    public static class SqliteManager
    {
        public static IConstantsFactory ConstantsFactory = new CConstantsFactory();

        public static string BuildConnectionString(string dbPath)
        {
            Environment.SetEnvironmentVariable("UseUTF16Encoding", "yes");

            Environment.SetEnvironmentVariable("BaseDirectory", AppDomain.CurrentDomain.BaseDirectory);

            AppDomain.CurrentDomain.SetData(string.Format(CultureInfo.CurrentCulture, "DataDirectory-{0}", Process.GetCurrentProcess().Id), "abc123");

            return new SQLiteConnectionStringBuilder(string.Format(CultureInfo.CurrentCulture, "Data Source={0};Version=3;Compress=True;Page Size=4096", dbPath))
            {
                Password = ConstantsFactory.GetConstants().SDP
            }.ToString();
        }
    }
}
