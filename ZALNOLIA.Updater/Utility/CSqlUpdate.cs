using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Text;
using ZALNOLIA.Utilities.Logging;

namespace ZALNOLIA.Updater.Utility
{
    /// <summary>
    /// Runs an update's SQL script against the host system's database, batch by batch (batches are
    /// separated by GO lines), in one transaction. No script means no database change.
    /// </summary>
    public class CSqlUpdate
    {
        private readonly string _connectionString;
        private readonly string _scriptPath;

        public CSqlUpdate(string connectionString, string scriptPath)
        {
            _connectionString = connectionString;
            _scriptPath = scriptPath;
        }

        public Status DoDatabaseUpdate()
        {
            if (!File.Exists(_scriptPath))
            {
                CLog.WriteDebug("No database update script: " + _scriptPath);
                return new Status();
            }

            try
            {
                using (var connection = new SqlConnection(_connectionString))
                {
                    connection.Open();
                    using (SqlTransaction transaction = connection.BeginTransaction())
                    {
                        foreach (string batch in SplitBatches(File.ReadAllText(_scriptPath)))
                        {
                            using (var command = new SqlCommand(batch, connection, transaction))
                            {
                                command.ExecuteNonQuery();
                            }
                        }

                        transaction.Commit();
                    }
                }
            }
            catch (Exception e)
            {
                CLog.WriteError("Database update failed", e);
                return new Status("Database update failed: " + e.Message);
            }

            return new Status();
        }

        private static IEnumerable<string> SplitBatches(string script)
        {
            var batch = new StringBuilder();
            foreach (string line in script.Split(new[] { "\r\n", "\n" }, StringSplitOptions.None))
            {
                if (line.Trim().Equals("GO", StringComparison.OrdinalIgnoreCase))
                {
                    if (batch.ToString().Trim().Length > 0)
                        yield return batch.ToString();
                    batch.Clear();
                }
                else
                {
                    batch.AppendLine(line);
                }
            }

            if (batch.ToString().Trim().Length > 0)
                yield return batch.ToString();
        }
    }
}
