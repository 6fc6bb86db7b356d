using System;
using System.Data.SQLite;
using System.Linq;
using System.Data;

using SecureClientCore.Logging;
using Easy.MessageHub;
using SecureClientCore.Sync.InfoObjects;
using SecureClientCore.Sync.JobRunner;
using SecureClientCore.Sync;
using Surpass.Common.Errors;
using SecureClientCore.Properties;
using Surpass.Common.Hashing;

using ZALNOLIA.Surpass.SecureClient.ChromiumHandlers.Results;

namespace SecureClientCore.Data
{
    /// <summary>
    /// Data access for the sync, user and suffix tables; suffixes, user names and passwords are
    /// written encrypted and are matched or decrypted with mSyncPassword.
    /// </summary>
    public class CSyncData : DataBase, ISyncData
    {
        public SecureClientCore.Sync.ConfigObjects.ISyncDataConfiguration SyncConfigurations { get; set; }

        /// <summary>
        /// This is the key for every encrypted suffix, user name and password; reads and writes
        /// must use the same value or lookups and decryption will not match stored rows.
        /// </summary>
        private string mSyncPassword;

        public CSyncData(
            SecureClientCore.Sync.ConfigObjects.ISyncDataConfiguration syncConfigurations) : base(syncConfigurations.Logger)
        {
            SyncConfigurations = syncConfigurations;
            // SyncConfigurations must be assigned before Initialise runs, because InitialiseDb
            // reads DatabasePath from it.
            Initialise();
        }

        /// <summary>
        /// Initialise the SQLite connection.
        /// </summary>  
        protected override void InitialiseDb(string suffix)
        {
            //Only initialise the connection once.
            if (_conn != null)
            {
                return;
            }

            //The folder path
            string path = AppDomain.CurrentDomain.BaseDirectory;

            // DatabasePath is appended directly, so the base directory needs a trailing separator.
            if (!path.EndsWith(@"\"))
            {
                path = path + @"\";
            }
            //Create the connections string that will allow us to open the database.
            this._connectionString = SqliteManager.BuildConnectionString(path + this.SyncConfigurations.DatabasePath);

            try
            {
                // Migration runs before the connection is opened and shares _threadLocker with the
                // data methods.
                new SyncDataMigration(_threadLocker, path, SyncConfigurations.DatabasePath).Migrate();
            }
            catch (Exception e)
            {
                // A failed migration is only logged; the connection is still opened on whatever
                // schema is present.
                Logger.GetInstance().LogCriticalError("Migration error: " + e.Message, "CSyncData.cs", "InitialiseDb");
            }

            try
            {
                //Create the connection
                _conn = new SQLiteConnection(this._connectionString);

                //open the connection
                _conn.Open();

                SyncConfigurations.Logger.LogDebugEvent("Connection opened.", "CSyncData.cs", "InitialiseDb");

                SyncConfigurations.Logger.LogDebugEvent("Connection closed.", "CSyncData.cs", "InitialiseDb");
            }
            catch (SQLiteException e)
            {
                Logger.GetInstance().LogException(e, "CSyncData.cs", "InitialiseDb");

                if (e.InnerException != null && e.InnerException.Message.Contains("Authorization denied"))
                {
                    System.Console.WriteLine(e.InnerException.Message);
                    // This blocks until a line is read from standard input.
                    System.Console.ReadLine();
                }
            }
        }

        /// <summary>
        /// Gets the Id of users with this userName. User names are unique within a suffix.
        /// </summary>
        /// <param name="suffix"></param>
        /// <param name="userName"></param>        
        /// <returns></returns>
        public int GetUser(string suffix, string userName)
        {
            // get a lock to prevent multiple threads using the db at the same time
            lock (_threadLocker)
            {
                int suffixId = GetSuffixId(suffix);

                // The user is looked up within the suffix's id, so the same user name under
                // another suffix gives a different id or -1.
                return GetUserId(userName, suffixId);
            }
        }

        /// <summary>
        /// Checks if the user exists.
        /// </summary>
        /// <param name="suffix"></param>
        /// <param name="userName"></param>
        /// <returns></returns>
        public bool UserExists(string suffix, string userName)
        {
            // get a lock to prevent multiple threads using the db at the same time
            lock (_threadLocker)
            {
                int suffixId = GetSuffixId(suffix);

                // GetUserId yields -1 when no user matches, so any id from 0 up counts as
                // existing.
                return GetUserId(userName, suffixId) > -1;
            }
        }

        /// <summary>
        /// Updates the password for the user.
        /// </summary>
        /// <param name="suffix"></param>
        /// <param name="userName"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        public bool UpdateUser(string suffix, string userName, string password)
        {
            // get a lock to prevent multiple threads using the db at the same time
            lock (_threadLocker)
            {
                int suffixId = GetSuffixId(suffix);

                // does the user exist 
                int userId = GetUserId(userName, suffixId);

                // update the user
                UpdateUser(userId, password);
                
                // The result is true whenever no exception escapes, whether or not a row was
                // changed.
                return true;
            }
        }

        /// <summary>
        /// Inserts the suffix if needed, then inserts the user
        /// into the user table.
        /// </summary>
        /// <param name="suffix"></param>
        /// <param name="userName"></param>
        /// <param name="password"></param>
        /// <returns>Returns the id of the inserted row.</returns>
        public int InsertUser(string suffix, string userName, string password)
        {
            // get a lock to prevent multiple threads using the db at the same time
            lock (_threadLocker)
            {
                // Holding _threadLocker across the lookup and insert keeps another thread from
                // adding the same suffix between InsertSuffix's check and its insert.
                InsertSuffix(suffix);

                // The id is read back by lookup, not taken from InsertSuffix, so the
                // existing-suffix and new-suffix paths both yield the stored id.
                int suffixId = GetSuffixId(suffix);

                return InsertUser(userName, password, suffixId);
            }
        }

        /// <summary>
        /// Deletes all rows from the Sync table, user Table and Suffix Table.
        /// </summary>
        public void WipeAllSyncTables()
        {
            // Sync rows hold user and suffix ids, and user rows hold a suffix id, so referencing
            // rows are deleted before the rows they point to.
            WipeSyncTable();
            WipeUserTable();
            WipeSuffixTable();
        }

        /// <summary>
        /// Deletes all rows from the Sync table.
        /// </summary>
        public void WipeSyncTable()
        {
            SQLiteCommand cmd = new SQLiteCommand
            {                
                CommandText = SyncDataScripts.wipeSyncTableSyncs
            };

            // The delete runs without taking _threadLocker, unlike the user methods.
            CallSqlCommand(cmd, EErrorCodes.NULL_VALUE);            
        }

        /// <summary>
        /// Deletes all rows from the User table.
        /// </summary>
        public void WipeUserTable()
        {
            SQLiteCommand cmd = new SQLiteCommand
            {                
                CommandText = SyncDataScripts.wipeSyncTableUsers
            };

            CallSqlCommand(cmd, EErrorCodes.NULL_VALUE);
        }

        /// <summary>
        /// Deletes all rows from the Suffix table.
        /// </summary>
        public void WipeSuffixTable()
        {
            SQLiteCommand cmd = new SQLiteCommand
            {                
                CommandText = SyncDataScripts.wipeSyncTableSuffixes
            };

            CallSqlCommand(cmd, EErrorCodes.NULL_VALUE);
        }

        /// <summary>
        /// Gets a single row from the Sync table using an id.
        /// </summary>
        /// <param name="id"></param> 
        /// <returns>Returns a DataTable</returns>
        public DataTable GetCentreSyncInfoFromId(int id)
        {
            // add parameters to the command object
            SQLiteParameter idParameter;

            SQLiteCommand cmd = new SQLiteCommand
            {               
                CommandText = SyncDataScripts.getSyncFromId
            };

            // set the command
            idParameter = new SQLiteParameter("@id", System.Data.DbType.Int32) { Value = id };

            // add the parameters
            cmd.Parameters.Add(idParameter);

            //execut query
            return CallSqlCommandDataTable(cmd, EErrorCodes.NULL_VALUE);
        }

        public DataTable GetSyncIdsFromSuffixId(int suffixId)
        {
            // add parameters to the command object
            SQLiteParameter suffixIdParameter;


            SQLiteCommand cmd = new SQLiteCommand
            {                
                CommandText = SyncDataScripts.getSyncIdsFromSuffixId
            };

            // set the command
            suffixIdParameter = new SQLiteParameter("@suffixId", System.Data.DbType.Int32) { Value = suffixId };

            // add the parameters
            cmd.Parameters.Add(suffixIdParameter);

            //execut query
            return CallSqlCommandDataTable(cmd, EErrorCodes.NULL_VALUE);
        }

        public int InsertSync(int centreId, int enabled, int suffixId, int userId)
        {
            SQLiteParameter centreIdParameter, enabledParam,
                            suffixIdParameter, userIdParameter;

            SQLiteCommand cmd = new SQLiteCommand
            {                
                CommandText = SyncDataScripts.insertSync
            };

            userIdParameter = new SQLiteParameter("@userId", System.Data.DbType.Int32);

            centreIdParameter = new SQLiteParameter("@centreId", System.Data.DbType.Int32);

            // enabled is passed as an int but bound as Boolean, so the provider converts it;
            // callers pass 0 or 1.
            enabledParam = new SQLiteParameter("@enabled", System.Data.DbType.Boolean);

            suffixIdParameter = new SQLiteParameter("@suffixId", System.Data.DbType.Int32);

            // set the commands
            userIdParameter.Value = userId;

            centreIdParameter.Value = centreId;

            enabledParam.Value = enabled;

            suffixIdParameter.Value = suffixId;


            // add the parameters
            cmd.Parameters.Add(userIdParameter);

            cmd.Parameters.Add(centreIdParameter);

            cmd.Parameters.Add(enabledParam);

            cmd.Parameters.Add(suffixIdParameter);

            //execut query
            return CallSqlCommand(cmd, EErrorCodes.NULL_VALUE);
        }

        public int UpdateSync(int syncId, int centreId, int enabled, int suffixId, int userId)
        {
            SQLiteParameter syncIdParameter, centreIdParameter, enabledParam,
                    suffixIdParameter, userIdParameter;

            SQLiteCommand cmd = new SQLiteCommand
            {                
                CommandText = SyncDataScripts.updateSyncFromId
            };

            userIdParameter = new SQLiteParameter("@userId", System.Data.DbType.Int32);

            centreIdParameter = new SQLiteParameter("@centreId", System.Data.DbType.Int32);

            enabledParam = new SQLiteParameter("@enabled", System.Data.DbType.Boolean);

            suffixIdParameter = new SQLiteParameter("@suffixId", System.Data.DbType.Int32);

            syncIdParameter = new SQLiteParameter("@syncId", System.Data.DbType.Int32);


            // set the commands
            userIdParameter.Value = userId;

            centreIdParameter.Value = centreId;

            enabledParam.Value = enabled;

            suffixIdParameter.Value = suffixId;

            syncIdParameter.Value = syncId;


            // add the parameters
            cmd.Parameters.Add(userIdParameter);

            cmd.Parameters.Add(centreIdParameter);

            cmd.Parameters.Add(enabledParam);

            cmd.Parameters.Add(suffixIdParameter);

            cmd.Parameters.Add(syncIdParameter);

            // On success the given syncId is returned, not a value read from the database.
            int updatedId = syncId;

            //execut query
            try
            {
                CallSqlCommand(cmd, EErrorCodes.NULL_VALUE);
            }
            catch (SQLiteException e)
            {
                Logging.Logger.GetInstance().LogException(e, "CSyncData.cs", "UpdateSync");

                Console.WriteLine(e.Message);
                // Only SQLiteException maps to -1; any other exception propagates to the caller.
                updatedId = -1;
            }

            return updatedId;
        }

        /// <summary>
        /// Gets the id of a suffix.
        /// </summary>
        /// <param name="suffix"></param>
        /// <returns></returns>
        public int GetSuffixId(string suffix)
        {
            // add parameters to the command object
            SQLiteParameter suffixparam;

            SQLiteCommand cmd = new SQLiteCommand
            {                
                CommandText = SyncDataScripts.getSuffixIds
            };

            // set the commands
            suffixparam = new SQLiteParameter("@suffix", System.Data.DbType.String);

            // The suffix is matched in its encrypted form under mSyncPassword, so a lookup only
            // finds rows written with the same key and the same ciphertext, as in InsertSuffix.
            suffixparam.Value = _encryption.Encrypt(suffix, mSyncPassword);

            // add the parameters
            cmd.Parameters.Add(suffixparam);

            //execut query
            return CallSqlCommandInt(cmd, EErrorCodes.NULL_VALUE);
        }

        /// <summary>
        /// Gets all saved suffixes
        /// </summary>
        public DataTable GetAllSuffixes()
        {
            SQLiteCommand cmd = new SQLiteCommand
            {
                CommandText = SyncDataScripts.getAllSuffixes
            };

            // The result stays null if the query throws, so callers must handle a null table.
            DataTable table = null;

            try
            {
                table = CallSqlCommandDataTable(cmd, EErrorCodes.NULL_VALUE);

                foreach (DataRow row in table.Rows)
                {
                    // Values are decrypted in place; if one fails, earlier rows are already
                    // plaintext, later rows stay encrypted, and the partly decrypted table is
                    // still returned.
                    row["Suffix"] = _encryption.Decrypt(row["Suffix"].ToString(), mSyncPassword);
                }
            }
            catch (Exception e)
            {
                Logger.GetInstance().LogError(e.Message, "CSyncData.cs", "GetAllSuffixes");
            }

            return table;
        }

        /// <summary>
        /// Generic method for inserting a suffix.
        /// </summary>
        /// <param name="suffix"></param>
        /// <returns></returns>
        public int InsertSuffix(string suffix)
        {
            // add parameters to the command object
            SQLiteParameter suffixparam;

            // check if exists and use that to return id
            int suffixId = GetSuffixId(suffix);

            // A result of -1 means no matching suffix; any other value is reused, so a suffix is
            // stored once per encrypted value.
            if (suffixId > -1)
            {
                return suffixId;
            }
            else
            {
                SQLiteCommand cmd = new SQLiteCommand
                {                    
                    CommandText = SyncDataScripts.insertSuffix
                };

                // set the commands
                suffixparam = new SQLiteParameter("@suffix", System.Data.DbType.String);

                suffixparam.Value = _encryption.Encrypt(suffix, mSyncPassword);

                // add the parameters
                cmd.Parameters.Add(suffixparam);

                //execut query
                return CallSqlCommand(cmd, EErrorCodes.NULL_VALUE);
            }
        }

        /// <summary>
        /// Generic method for getting a user's details from their id.
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        public DataTable GetUserFromUserId(int userId)
        {
            // add parameters to the command object
            SQLiteParameter userIdparam;

            SQLiteCommand cmd = new SQLiteCommand
            {                
                CommandText = SyncDataScripts.getUserFromId
            };

            // set the commands
            userIdparam = new SQLiteParameter("@userId", System.Data.DbType.Int32) { Value = userId };

            // add the parameters
            cmd.Parameters.Add(userIdparam);

            //execut query
            var users = CallSqlCommandDataTable(cmd, EErrorCodes.NULL_VALUE);

            // Both columns are decrypted in the returned table, so its rows hold plaintext user
            // names and passwords.
            for (int i = 0; i < users.Rows.Count; i++)
            {
                users.Rows[i]["UserName"] = _encryption.Decrypt(users.Rows[i]["UserName"].ToString(), mSyncPassword);
                users.Rows[i]["Password"] = _encryption.Decrypt(users.Rows[i]["Password"].ToString(), mSyncPassword);
            }

            return users;
        }

        /// <summary>
        /// Gets a users Id from their user Name.
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="suffixId"></param>
        /// <returns></returns>
        private int GetUserId(string userName, int suffixId)
        {
            SQLiteParameter userParameter;

            SQLiteCommand cmd = new SQLiteCommand
            {                
                CommandText = SyncDataScripts.getUserId
            };

            // set the command
            userParameter = new SQLiteParameter("@userName", System.Data.DbType.String);

            // The user name is matched in its encrypted form, so the key must be the one used in
            // InsertUser for the row to be found.
            userParameter.Value = _encryption.Encrypt(userName, mSyncPassword);

            var suffixIdParameter = new SQLiteParameter("@suffixId", System.Data.DbType.Int32);

            suffixIdParameter.Value = suffixId;

            // add the parameters
            cmd.Parameters.Add(userParameter);

            cmd.Parameters.Add(suffixIdParameter);

            //execut query
            return CallSqlCommandInt(cmd, EErrorCodes.NULL_VALUE);
        }

        /// <summary>
        /// Update user password
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="password"></param>
        private void UpdateUser(int userId, string password)
        {
            SQLiteParameter userIdParameter, passwordParameter;

            SQLiteCommand cmd = new SQLiteCommand
            {                
                CommandText = SyncDataScripts.updateUser
            };

            // set the commands
            userIdParameter = new SQLiteParameter("@userId", System.Data.DbType.String);

            userIdParameter.Value = userId;

            passwordParameter = new SQLiteParameter("@password", System.Data.DbType.String);

            // The new password is encrypted with the same key GetUserFromUserId uses to decrypt
            // it.
            passwordParameter.Value = _encryption.Encrypt(password, mSyncPassword);

            // add the parameters
            cmd.Parameters.Add(userIdParameter);

            cmd.Parameters.Add(passwordParameter);

            //execut query
            CallSqlCommand(cmd, EErrorCodes.NULL_VALUE);

            return;
        }

        /// <summary>
        /// Inserts a new username into the user table
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="password"></param>
        /// <param name="suffixId"></param>
        /// <returns></returns>
        private int InsertUser(string userName, string password, int suffixId)
        {
            SQLiteParameter userNameParameter, passwordParameter, suffixIdParameter;

            SQLiteCommand cmd = new SQLiteCommand
            {                
                CommandText = SyncDataScripts.insertUser
            };

            // set the commands
            userNameParameter = new SQLiteParameter("@userName", System.Data.DbType.String);

            // The user name and password are stored encrypted with mSyncPassword, the same key
            // GetUserId uses to match them.
            userNameParameter.Value = _encryption.Encrypt(userName, mSyncPassword);

            passwordParameter = new SQLiteParameter("@password", System.Data.DbType.String);

            passwordParameter.Value = _encryption.Encrypt(password, mSyncPassword); ;

            suffixIdParameter = new SQLiteParameter("@suffixId", System.Data.DbType.Int32);

            suffixIdParameter.Value = suffixId;

            // add the parameters
            cmd.Parameters.Add(userNameParameter);

            cmd.Parameters.Add(passwordParameter);

            cmd.Parameters.Add(suffixIdParameter);

            //execut query
            return CallSqlCommand(cmd, EErrorCodes.NULL_VALUE);
        }

        private string GetSyncPassword()
        {
            return mSyncPassword;
        }
    }
}
