using SecureClientCore.Utility;
using SecureClientCore.Properties;
using SecureClientCore.Logging;

namespace SecureClientCore.Data
{
    public class SyncDataMigration : DatabaseMigrationCommon
    {
        private readonly object _threadLocker;

        public SyncDataMigration(object threadLocker, string databaseFolder, string sqliteDatabase) : base(databaseFolder, sqliteDatabase)
        {
            _threadLocker = threadLocker;
        }

        public override bool Create()
        {
            if (CreationRequired)
            {
                var sqliteDatabase = DatabaseFullPath;
                return RunCreateCommandWithRetry(_threadLocker, SqliteConnectionString, SyncDataScripts.createTables, sqliteDatabase, null);
            }

            return true;
        }

        public override void Migrate(string suffix = null)
        {
            if (Create() == false)
            {
                throw new CCoreException("Unable to migrate data to database.");
            }
        }
    }
}
