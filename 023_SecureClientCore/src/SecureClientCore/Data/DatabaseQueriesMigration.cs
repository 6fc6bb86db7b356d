/*
 * Sets up the queries database under a shared lock and records which suffixes were set up
 * successfully. Migrate holds the lock across Create, which runs the createTables script only when
 * the base class flagged creation, and throws CCoreException on failure.
 */
using System.Collections.Generic;
using System.Threading;
using SecureClientCore.Utility;

namespace SecureClientCore.Data
{
    public class DatabaseQueriesMigration : DatabaseMigrationCommon
    {
        public static IConstantsFactory ConstantsFactory = new CConstantsFactory();
        private readonly object _threadLocker;
        private readonly List<string> _migratedDatabases;

        public DatabaseQueriesMigration(object threadLocker, string databaseFolder, string sqliteDatabase) : base(databaseFolder, sqliteDatabase)
        {
            _migratedDatabases = new List<string>();

            _threadLocker = threadLocker;
        }

        public override void Migrate(string suffix)
        {
            try
            {
                // RunCommand takes this same lock again. Monitor lets the owning thread re-enter,
                // so this does not deadlock.
                Monitor.Enter(_threadLocker);

                var created = Create();

                // A suffix is stored once, and only after success. A null suffix is stored like
                // any other value.
                if (created
                   && _migratedDatabases.Contains(suffix) == false)
                {
                    _migratedDatabases.Add(suffix);
                }

                if (created == false)
                {
                    throw new CCoreException("Failed to create database.");
                }
            }
            finally
            {
                Monitor.Exit(_threadLocker);
            }
        }

        public override bool Create()
        {
            string fullPath = DatabaseFullPath;

            return CreationRequired ? RunCreateCommandWithRetry(_threadLocker, SqliteConnectionString, Properties.DataScripts.createTables, fullPath) : true;
        }
    }
}
