using System;
using System.Collections.Generic;
using SecureClientCore.Logging;
using SecureClientCore.Properties;
using SecureClientCore.Utility;

namespace SecureClientCore.Data
{
    public class DatabaseQueriesMigration : DatabaseMigrationCommon
    {
        public static IConstantsFactory ConstantsFactory = new CConstantsFactory();

        private readonly object _threadLocker;
        private readonly List<string> _migratedDatabases;

        public DatabaseQueriesMigration(object threadLocker, string databaseFolder, string sqliteDatabase)
            : base(databaseFolder, sqliteDatabase)
        {
            _migratedDatabases = new List<string>();
            _threadLocker = threadLocker;
        }

        public override void Migrate(string suffix)
        {
            lock (_threadLocker)
            {
                if (Create() == false)
                {
                    throw new CCoreException("Unable to create the local database.");
                }

                if (_migratedDatabases.Contains(suffix))
                {
                    return;
                }

                _migratedDatabases.Add(suffix);
            }
        }

        public override bool Create()
        {
            if (CreationRequired)
            {
                string sqliteDatabase = DatabaseFullPath;
                return RunCreateCommandWithRetry(_threadLocker, SqliteConnectionString, DataScripts.createTables, sqliteDatabase, null);
            }

            return true;
        }
    }
}
