using System;
using System.Data;
using System.Data.SQLite;

using SecureClientCore.Logging;
using SecureClientCore.Model.Html;
using SecureClientCore.Properties;
using SecureClientCore.Sync.ConfigObjects;
using SecureClientCore.Utility;
using SecureClientCore.Data.FileStorage;
using SecureClientCore.Utility.SqLite;


namespace SecureClientCore.Data
{


    public class CSyncData : DataBase, ISyncData
    {
        public ISyncDataConfiguration SyncConfigurations { get; set; }

		/// <summary>
		/// Every Encrypt and Decrypt call in this class uses this value. Lookups match on encrypted
		/// text, so changing it leaves rows already stored unmatched by GetSuffixId and GetUserId.
		/// </summary>
		private string getEncryptionPasswordForLocalData() => "LOCAL_DATA_ENCRYPTION_PASSWORD_PLACEHOLDER";

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="syncConfigurations"></param>
        public CSyncData(ISyncDataConfiguration syncConfigurations) : base(syncConfigurations.Logger)
        {
	        SyncConfigurations = syncConfigurations;
	        Initialise();
        }

        protected override void InitialiseDb(string suffix = null)
        {
            try
            {
                // Returns early if a connection already exists, so repeated initialisation reuses
                // it.
                if(_conn != null) return;

                string appPath = AppDomain.CurrentDomain.BaseDirectory;

                // DatabasePath is appended directly to this folder, so the folder must end in a
                // backslash.
                while (!appPath.EndsWith(@"\"))
                {
                    appPath += @"\";
                }

                _connectionString = SqliteManager.BuildConnectionString($@"{appPath}{SyncConfigurations.DatabasePath}");
	            
	            // A failed migration is only logged and not rethrown, so the connection below
	            // still opens against the file as it stands.
	            try
	            {
					//migrate datbase if needed.
					var migration = new SyncDataMigration(_threadLocker, appPath, SyncConfigurations.DatabasePath);
					// Migration runs before the connection opens, so it works on the database file
					// before this class holds a connection to it.
					migration.Migrate();
				}
	            catch (Exception e)
	            {
					Logger.GetInstance().LogCriticalError($"Failed to migrate sync database failed with the following: {e.Message}");
				}

				_conn = new SQLiteConnection(_connectionString);

				_conn.Open();

				SyncConfigurations.Logger.LogDebugEvent("*** SyncData Create the Sync Data Connection ***  CSyncData::InitialiseDb");

                SyncConfigurations.Logger.LogDebugEvent("*** SyncData Connection OK ***  CSyncData::InitialiseDb");
            }
            catch (SQLiteException e)
            {
                Logger.GetInstance().LogException(e);

				if (e.InnerException != null && e.InnerException.Message.Contains("no such table: tbl_enable"))
				{
					Console.WriteLine(e.InnerException.Message);
					Console.ReadLine();
				}
            }
        }

        /// <summary>
        /// gets User using the suffix and userName
        ///
        /// Will only return the info for a user who is in the row of the suffix
        /// </summary>
        /// <param name="userName"></param>
        /// <returns>Returns the userId as an int</returns>
        public int GetUser(string suffix, string userName)
        {
	        lock (_threadLocker)
	        {
		        var suffixId = GetSuffixId(suffix);

		        var userId = GetUserId(userName, suffixId);

		        return userId;
	        }
        }

        /// <summary>
        /// Will check if there is a user in the that suffix of that user name
        /// </summary>
        /// <param name="suffix"></param>
        /// <param name="userName"></param>
        /// <returns></returns>
        public bool UserExists(string suffix, string userName)
        {
	        lock (_threadLocker)
	        {
		        var suffixId = GetSuffixId(suffix);

		        // Any id above -1 counts as found, so GetUserId gives a value of -1 or lower for
		        // an absent user.
		        var exists = GetUserId(userName, suffixId) > -1;

		        return exists;
	        }
        }

        /// <summary>
        /// Updates a users password
        ///
        /// This user must be linked to the suffix in the suffix 
        /// </summary>
        /// <param name="suffix"></param>
        /// <param name="userName"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        public bool UpdateUser(string suffix, string userName, string password)
        {
	        lock (_threadLocker)
	        {
		        // An unknown suffix or user name still reaches the update with whatever id the
		        // lookups return.
		        var userId = GetUserId(userName, GetSuffixId(suffix));

		        UpdateUser(userId, password);

		        // Returns true whenever no exception is thrown. An update that matched no user is
		        // not reported.
		        return true;
	        }
        }


        /// <summary>
        /// Inserts a user under the suffix, adding the suffix if it is not stored yet
        /// </summary>
        /// <param name="suffix"></param>
        /// <param name="userName"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        public int InsertUser(string suffix, string userName, string password)
        {
	        // The lock spans the suffix insert, the id lookup and the user insert, so the suffix
	        // id used is the one just stored.
	        lock (_threadLocker)
	        {
		        // InsertSuffix returns the existing id for a known suffix, but for a new one it
		        // returns the command result. The id is therefore read again before the user is
		        // inserted.
		        InsertSuffix(suffix);

		        int id = GetSuffixId(suffix);

		        return InsertUserWithSuffix(userName, password, id);
	        }
        }

		/// <summary>
		/// Wipes all sync tables
		/// </summary>
		public void WipeAllSyncTables()
		{
			// Sync rows are removed first, then users, then suffixes. Rows that carry suffix or
			// user ids go before the rows they refer to.
			WipeSyncTable();
			WipeUserTable();
			WipeSuffixTable();
		}

		/// <summary>
		/// Wipes the tbl_sync table
		/// </summary>
		public void WipeSyncTable()
		{
			var wipeSql = new SQLiteCommand();
			wipeSql.CommandText = SyncDataScripts.wipeSyncTableSyncs;

			CallSqlCommand(wipeSql);
		}

		/// <summary>
		/// Wipes the tbl_user table
		/// </summary>
		public void WipeUserTable()
		{
			var wipeSql = new SQLiteCommand();
			wipeSql.CommandText = SyncDataScripts.wipeSyncTableUsers;

			CallSqlCommand(wipeSql);
		}

		/// <summary>
		/// Wipes the tbl_suffix table
		/// </summary>
		public void WipeSuffixTable()
		{
			var wipeSql = new SQLiteCommand();
			wipeSql.CommandText = SyncDataScripts.wipeSyncTableSuffixes;

			CallSqlCommand(wipeSql);
		}

        /// <summary>
        /// Gets the sync data from just the centre id
        /// this id will always be unique
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public DataTable GetCentreSyncInfoFromId(int id)
        {
            var sql = new SQLiteCommand();
            sql.CommandText = SyncDataScripts.getSyncFromId;

            var p0 = new SQLiteParameter(@"@centre", DbType.Int32) { Value = id };
            sql.Parameters.Add(p0);

            return CallSqlCommandDataTable(sql);
        }

        /// <summary>
        /// Gets the sync Ids from the sufifix
        /// </summary>
        /// <param name="suffixId"></param>
        /// <returns></returns>
        public DataTable GetSyncIdsFromSuffixId(int suffixId)
        {
	        var sql = new SQLiteCommand();
	        sql.CommandText = SyncDataScripts.getSyncIdsFromSuffixId;

	        var p0 = new SQLiteParameter(@"@suffix", DbType.Int32) { Value = suffixId };
	        sql.Parameters.Add(p0);

	        return CallSqlCommandDataTable(sql);
        }

        /// <summary>
		/// Inserts a new sync row
		/// </summary>
		/// <param name="centreId"></param>
		/// <param name="enabled"></param>
		/// <param name="suffixId"></param>
		/// <param name="userId"></param>
		/// <returns></returns>
        public int InsertSync(int centreId, int enabled, int suffixId, int userId)
        {
            var sql = new SQLiteCommand();
            sql.CommandText = SyncDataScripts.insertSync;
            
            var p0 = new SQLiteParameter(@"@centre",DbType.Int32);
            p0.Value = centreId;
            sql.Parameters.Add(p0);

            // The enabled flag is sent as a byte, so only values 0 to 255 fit.
            var pEnabled = new SQLiteParameter(@"@enabled", DbType.Byte);
            pEnabled.Value = enabled;
            sql.Parameters.Add(pEnabled);

            var p1 = new SQLiteParameter(@"@suffix", DbType.Int32);
            p1.Value = suffixId;
            sql.Parameters.Add(p1);

            var p2 = new SQLiteParameter(@"@user", DbType.Int32);
            p2.Value = userId;
            sql.Parameters.Add(p2);

			return CallSqlCommand(sql);
		}

		/// <summary>
		/// Updates a sync row from the sync id
		/// </summary>
		/// <param name="centreId"></param>
		/// <param name="enabled"></param>
		/// <param name="suffixId"></param>
		/// <param name="userId"></param>
		public int UpdateSync(int syncId, int centreId, int enabled, int suffixId, int userId)
		{
			SQLiteCommand sql = null;
			try
			{
				sql = new SQLiteCommand();
				sql.CommandText = SyncDataScripts.updateSyncFromId;


				var p0 = new SQLiteParameter(@"@sync_id", DbType.Int32);
				p0.Value = syncId;
				sql.Parameters.Add(p0);

				var p1 = new SQLiteParameter(@"@centre", DbType.Int32);
				p1.Value = centreId;
				sql.Parameters.Add(p1);

				var p2 = new SQLiteParameter(@"@sync", DbType.Byte);
				p2.Value = enabled;
				sql.Parameters.Add(p2);

				var p3 = new SQLiteParameter(@"@suffix", DbType.Int32);
				p3.Value = suffixId;
				sql.Parameters.Add(p3);

				var p4 = new SQLiteParameter(@"@user", DbType.Int32);
				p4.Value = userId;
				sql.Parameters.Add(p4);

				CallSqlCommand(sql);

				// On success this returns the given sync id, not the command result. A SQLite
				// error gives -1, and any other exception propagates.
				return syncId;
			}
			catch (SQLiteException e)
			{
				Logger.GetInstance().LogException(e, "CSyncData", "UpdateSync");

				Console.WriteLine(e.Message);
				return -1;
			}
		}

		/// <summary>
		/// The suffix is compared in encrypted form. A lookup only finds a row if Encrypt returns
		/// the same output for the same input and password as it did when the row was inserted.
		/// </summary>
		public int GetSuffixId(string suffix)
		{
			var sql = new SQLiteCommand();
            sql.CommandText = SyncDataScripts.getSuffixIds;

            var p0 = new SQLiteParameter(@"@suffix", DbType.String);
            p0.Value = _encryption.Encrypt(suffix, getEncryptionPasswordForLocalData());
            sql.Parameters.Add(p0);

            return CallSqlCommandInt(sql);
		}

		/// <summary>
		/// Gets all Suffixes, decrypting each suffix
		/// </summary>
		/// <returns></returns>
		public DataTable GetAllSuffixes()
		{
			var sql = new SQLiteCommand();
			sql.CommandText = SyncDataScripts.getAllSuffixes;

			DataTable dt = null;
			try
			{
				// If the query throws, null is returned. If decryption fails part way, the rows
				// decrypted so far keep plain text and the rest stay encrypted.
				dt = CallSqlCommandDataTable(sql);

				//decrypt encrypted bytes here
				foreach (DataRow row in dt.Rows)
				{
					row["suffix"] = _encryption.Decrypt(row["suffix"].ToString(), getEncryptionPasswordForLocalData());
				}
			}
			catch (Exception e)
			{
				Logger.GetInstance().LogError(e.Message, "CSyncData::DataBase", "getEncryptionPasswordForLocalData");
			}

			return dt;
		}

		public int InsertSuffix(string suffix)
		{
			var id = GetSuffixId(suffix);

			// A non-negative id means the suffix is already stored, so no duplicate row is added.
			if (id >= 0)
			{
				return id;
			}

            var sql = new SQLiteCommand();
            sql.CommandText = SyncDataScripts.insertSuffix;

            var p0 = new SQLiteParameter(@"@suffix", DbType.String);
            p0.Value = _encryption.Encrypt(suffix, getEncryptionPasswordForLocalData());
            sql.Parameters.Add(p0);

            return CallSqlCommand(sql);
		}

		public DataTable GetUserFromUserId(int userId)
		{
			var sql = new SQLiteCommand();
            sql.CommandText = SyncDataScripts.getUserFromId;

			var p0 = new SQLiteParameter(@"@id", DbType.Int32);
			p0.Value = userId;
			sql.Parameters.Add(p0);

			var dt = CallSqlCommandDataTable(sql);

			//decrypt encrypted bytes here

			for (int i = 0; i < dt.Rows.Count; i += 1)
			{
				dt.Rows[i]["user"] = _encryption.Decrypt(dt.Rows[i]["user"].ToString(), getEncryptionPasswordForLocalData());
				dt.Rows[i]["pass"] = _encryption.Decrypt(dt.Rows[i]["pass"].ToString(), getEncryptionPasswordForLocalData());
			}

			return dt;
		}

        /// <summary>
        /// Gets the UserId
        /// arg1 is the username
        /// arg2 is the suffixId
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="suffixId"></param>
        /// <returns></returns>
        private int GetUserId(string userName, int suffixId)
        {
	        var sql = new SQLiteCommand();
	        sql.CommandText = SyncDataScripts.getUserId;

	        var p0 = new SQLiteParameter(@"@username", DbType.String);
	        //encrypt username here before checking
	        p0.Value = _encryption.Encrypt(userName, getEncryptionPasswordForLocalData());
	        sql.Parameters.Add(p0);
	        
	        var p1 = new SQLiteParameter(@"@suffix", DbType.Int32);
	        p1.Value = suffixId;
	        sql.Parameters.Add(p1);

	        return CallSqlCommandInt(sql);
        }

        /// <summary>
        /// Update a user
        /// arg1 is the userid
        /// arg2 is the password
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        private void UpdateUser(int userId, string password)
        {
	        SQLiteCommand sql = new SQLiteCommand();
	        sql.CommandText = SyncDataScripts.updateUser;

	        SQLiteParameter p0 = new SQLiteParameter(@"@pass", DbType.String);
	        p0.Value = _encryption.Encrypt(password, getEncryptionPasswordForLocalData());
	        sql.Parameters.Add(p0);

	        SQLiteParameter p1 = new SQLiteParameter(@"@user", DbType.String);
	        p1.Value = userId;
	        sql.Parameters.Add(p1);

	        CallSqlCommand(sql);
        }


        /// <summary>
        /// Arg1 is the username
        /// Arg2 is the password
        /// Arg3 is the suffix id
        /// </summary>
        /// <param name="username"></param>
        /// <param name="password"></param>
        /// <param name="suffixId"></param>
        /// <returns></returns>
        private int InsertUserWithSuffix(string username, string password, int suffixId)
        {
	        var sql = new SQLiteCommand();
	        sql.CommandText = SyncDataScripts.insertUser;

	        var p0 = new SQLiteParameter(@"@username", DbType.String);
	        // The name and password are stored encrypted. GetUserId and GetUserFromUserId rely on
	        // the same password to match and decrypt them.
	        p0.Value = _encryption.Encrypt(username, getEncryptionPasswordForLocalData());
	        sql.Parameters.Add(p0);

	        var p1 = new SQLiteParameter(@"@pass", DbType.String);
	        p1.Value = _encryption.Encrypt(password, getEncryptionPasswordForLocalData());
	        sql.Parameters.Add(p1);

	        var p2 = new SQLiteParameter(@"@suffix", DbType.Int32);
	        p2.Value = suffixId;
	        sql.Parameters.Add(p2);

	        return CallSqlCommand(sql);
        }
    }
}
