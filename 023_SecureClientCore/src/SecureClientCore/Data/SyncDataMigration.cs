/*
 * Sets up the sync data store by running the SyncDataScripts createTables script when the base
 * class flagged creation, serialized on the caller's lock. Migrate ignores its suffix and throws
 * CCoreException when creation fails. Unlike the queries migration, it takes no lock around Create
 * and keeps no record of suffixes.
 */
using System.Data.SQLite;
using SecureClientCore.Utility;

namespace SecureClientCore.Data
{
    public class SyncDataMigration : DatabaseMigrationCommon
    {
        private readonly object _threadLocker;

        public SyncDataMigration(object threadLocker, string databaseFolder, string sqliteDatabase) :
            base(databaseFolder, sqliteDatabase)
        {
            _threadLocker = threadLocker;
        }

        public override bool Create()
        {           
            string fullPath = DatabaseFullPath;

            return CreationRequired ? RunCreateCommandWithRetry(_threadLocker, SqliteConnectionString,
                Properties.SyncDataScripts.createTables, fullPath) : true;
        }

        public override void Migrate(string suffix = null)
        {
            if (Create() == false)
            {
                throw new CCoreException("Failed to create datastore.");
            }
        }
    }
}
