using System;
using SecureClientCore.Data;
using SecureClientCore.Local.Models;

namespace SecureClientCore
{
    /// <summary>
    /// Makes the persistor that stores the candidate interaction logs the page sends (SyncSecureLocalLogs...).
    /// </summary>
    public class NormalEventLoggingPersistorFactory
    {
        public INormalEventLoggingPersistor NormalEventLoggingPersistor()
        {
            return new NormalEventLoggingPersistor(DataBaseQueries.GetInstance());
        }
    }

    public interface INormalEventLoggingPersistor : IDisposable
    {
        void StoreLogsIntoDB(CandidateInteractionLogsStorage logsData);
    }

    /// <summary>
    /// Stores a batch of candidate interaction log entries in the local database (as dirty rows, for the log sync).
    /// </summary>
    public class NormalEventLoggingPersistor : INormalEventLoggingPersistor
    {
        private readonly IData m_data;

        public NormalEventLoggingPersistor(IData data)
        {
            m_data = data;
        }

        public void StoreLogsIntoDB(CandidateInteractionLogsStorage logsData)
        {
            if (logsData?.LogEntries == null || logsData.LogEntries.Count == 0)
            {
                return;
            }

            m_data.BulkInsertNewLogEntries(logsData.LogEntries);
        }

        /// <summary>
        /// The database connection is the shared DataBaseQueries instance's: nothing of its own to release.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
