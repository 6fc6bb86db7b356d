/*
 * Private helpers of the DataBaseQueries partial class that read and write exam item data, keyed
 * by keycode, content id and section, in a local SQLite database. Most query methods take the
 * shared _threadLocker lock, bind their parameters to a script from DataScripts, open the shared
 * _conn only when it is closed, and run the command on it. The connection is left open afterwards
 * for the next call. SQLite failures are logged as critical errors, with any inner exception
 * message appended, and rethrown as a CCoreException carrying DATABASE_SQLITE_ERROR. GetExamTable
 * differs: it takes no lock and hands its command to CallSqlCommandDataTable with its own error
 * code.
 */
using System;
using System.Data;
using System.Data.SQLite;
using System.Globalization;
using System.IO;
using System.Security;
using SecureClientCore.Common;
using SecureClientCore.Logging;
using SecureClientCore.Properties;
using SecureClientCore.Utility;
using Surpass.Common.Encryption;
using Surpass.Common.Errors;

namespace SecureClientCore.Data
{
	public partial class DataBaseQueries : DataBase, IData, IDisposable
	{
        /// <summary>
        /// Builds the keycode's folder path by formatting LOCAL_DATABASE_FOLDER with the keycode
        /// and prefixing the application base directory. It then creates that folder and a Temp
        /// folder when they are missing, so a second call does nothing.
        /// </summary>
        private void InitialiseDbFolders(String pKeycode) 
        {
            String localPath = AppDomain.CurrentDomain.BaseDirectory + String.Format(Constants.LOCAL_DATABASE_FOLDER, pKeycode);
            String dataLocationPath = AppDomain.CurrentDomain.BaseDirectory + @"\" + ConstantsFactory.GetConstants().LOCAL_DATABASE_PATH;

            //if dir doesnt exist, create it 
            if (Directory.Exists(localPath) == false)
            {
                // CreateDirectory also creates any missing parent folders on the path, so only the
                // base directory has to exist.
                Directory.CreateDirectory(localPath);
            }
            // "Temp" is appended with no separator. It is a subfolder of localPath only if the
            // formatted LOCAL_DATABASE_FOLDER ends in a path separator; otherwise it becomes a
            // sibling folder whose name ends in Temp.
            if (!Directory.Exists(localPath + @"Temp"))
            {
                Directory.CreateDirectory(localPath + @"Temp");
            }
        }

        #region Retrieval 
        /// <summary>
        /// Returns the raw bytes selected by retrieveItem for one keycode, content id and section,
        /// or null when no row matches.
        /// </summary>
        private byte[] RetrieveItemPrivate(String pKeycode, int pContentId, Object pSection)
        {

            // The lock serialises the closed-state check, the Open call and command execution on
            // the single shared _conn, so two threads cannot open it at once or run commands on it
            // together.
            lock (_threadLocker)
            { 
                using (var command = new SQLiteCommand())
                {
                    try
                    {
                        command.CommandText = DataScripts.retrieveItem;

                        SQLiteParameter keycodeParam = new SQLiteParameter("@keycode", DbType.String);
                        keycodeParam.Value = pKeycode;
                        SQLiteParameter contentIdParam = new SQLiteParameter("@contentId", DbType.Int32);
                        contentIdParam.Value = pContentId;
                        SQLiteParameter sectionParam = new SQLiteParameter("@section", DbType.String);

                        command.Parameters.Add(keycodeParam);
                        command.Parameters.Add(contentIdParam);
                        command.Parameters.Add(sectionParam);
                        
                        // pSection is bound exactly as the caller passes it. Unlike
                        // GetEncryptedItemEncryptionKeyPrivate, an empty string is not turned into
                        // DBNull here, so the caller chooses which section value is sent.
                        sectionParam.Value = pSection;

                        if (_conn.State == ConnectionState.Closed)
                        {
                            _conn.Open();
                        }

                        command.Connection = _conn;

                        // ExecuteScalar returns the first column of the first row, or null when
                        // there are no rows. Casting null to byte[] yields null, so a missing item
                        // comes back as null rather than an exception.
                        return (byte[]) command.ExecuteScalar();
                    }
                    catch (SQLiteException e)
                    {
                        // Only SQLiteException is caught. Any other exception, such as a failed
                        // cast of the result, reaches the caller without being logged.
                        String errMessage = e.Message;
                        if (e.InnerException != null)
                        {
                            errMessage += e.InnerException.Message;
                        }
                        Logger.GetInstance().LogCriticalError("Database error while accessing database: " + errMessage, nameof(DataBaseQueries), nameof(RetrieveItemPrivate));
                        // Only the message text is kept, in the log; the original exception is not
                        // attached to the CCoreException.
                        throw new CCoreException(EErrorCodes.DATABASE_SQLITE_ERROR);
                    }
                }
            }
        }

        /// <summary>
        /// Reads the first column of the first row from getItemSpaceBuffer and turns that string
        /// into a SecureString through DpApiEncryption.ToSecureString. It returns null when there
        /// is no row or the column is NULL.
        /// </summary>
        private SecureString GetEncryptedItemEncryptionKeyPrivate(String pKeycode, int pContentId, String pSection)
        {

            lock (_threadLocker)
            { 
                using (var command = new SQLiteCommand())
                {
                    try
                    {
                        command.CommandText = DataScripts.getItemSpaceBuffer;

                        SQLiteParameter keycodeParam = new SQLiteParameter("@keycode", DbType.String);
                        keycodeParam.Value = pKeycode;
                        SQLiteParameter contentIdParam = new SQLiteParameter("@contentId", DbType.Int32);
                        contentIdParam.Value = pContentId;
                        SQLiteParameter sectionParam = new SQLiteParameter("@section", DbType.String);

                        command.Parameters.Add(keycodeParam);
                        command.Parameters.Add(contentIdParam);
                        command.Parameters.Add(sectionParam);
                        
                        // A null or empty section is sent as SQL NULL, so callers can pass "" for
                        // an item with no section.
                        if (String.IsNullOrEmpty(pSection))
                        {
                            sectionParam.Value = DBNull.Value;
                        }
                        else
                        {
                            sectionParam.Value = pSection;
                        }

                        if (_conn.State == ConnectionState.Closed)
                        {
                            _conn.Open();
                        }

                        command.Connection = _conn;

                        SecureString retVal = null;
                        using (var reader = command.ExecuteReader())
                        {
                            // When Read returns false the value falls back to DBNull, so "no row"
                            // and "NULL column" both end with retVal still null.
                            var value = reader.Read() ? reader[0] : DBNull.Value;
                            if (value != DBNull.Value)
                            {
                                // The column value must be text, because the direct cast to string
                                // throws for any other type.
                                retVal = new DpApiEncryption().ToSecureString((string)value);
                            }
                        }

                        return retVal;
                    }
                    catch (SQLiteException e)
                    {
                        String errMessage = e.Message;
                        if (e.InnerException != null)
                        {
                            errMessage += e.InnerException.Message;
                        }
                        Logger.GetInstance().LogCriticalError("Database error while accessing database: " + errMessage, nameof(DataBaseQueries), nameof(GetEncryptedItemEncryptionKeyPrivate));
                        throw new CCoreException(EErrorCodes.DATABASE_SQLITE_ERROR);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the content id that getItemContentId selects, or -1 when the query yields no
        /// rows. For example, an unknown keycode leaves retVal at its initial -1.
        /// </summary>
        private int GetItemContendIdPrivate(String pKeycode, int pContentId, Object pSection)
        {
            int retVal = -1;

            lock (_threadLocker)
            { 
                SQLiteCommand command = new SQLiteCommand();
                SQLiteDataReader reader = null;
                try
                {
                    command.CommandText = DataScripts.getItemContentId;

                    SQLiteParameter keycodeParam = new SQLiteParameter("@keycode", DbType.String);
                    SQLiteParameter contentIdParam = new SQLiteParameter("@contentId", DbType.Int32);
                    SQLiteParameter sectionParam = new SQLiteParameter("@section", DbType.String) {Value = pSection};

                    keycodeParam.Value = pKeycode;
                    contentIdParam.Value = pContentId;

                    command.Parameters.Add(keycodeParam);
                    command.Parameters.Add(contentIdParam);
                    command.Parameters.Add(sectionParam);


                    if (_conn.State == ConnectionState.Closed)
                    {
                        _conn.Open();
                    }

                    command.Connection = _conn;

                    // SequentialAccess lets the reader stream columns in order. That is enough
                    // here because only column 0 of each row is read.
                    reader = command.ExecuteReader(CommandBehavior.SequentialAccess);
                    // Every row overwrites retVal, so if the script returns several rows the last
                    // one's value is returned.
                    while (reader.Read())
                    {
                        retVal = Convert.ToInt32(reader[0], CultureInfo.CurrentCulture);
                    }
                    reader.Close();
                }
                catch (SQLiteException e)
                {
                    String errMessage = e.Message;
                    if (e.InnerException != null)
                    {
                        errMessage += e.InnerException.Message;
                    }
                    Logger.GetInstance().LogCriticalError(errMessage, nameof(DataBaseQueries), nameof(GetItemContendIdPrivate));
                    throw new CCoreException(EErrorCodes.DATABASE_SQLITE_ERROR);
                }
                finally
                {
                    // The finally block runs on success and when the CCoreException is thrown, so
                    // the command and reader are disposed in both cases. The reader is closed
                    // again here, which also covers an exception thrown before the Close in the
                    // try block.
                    command.Dispose();
                    if (reader != null)
                    {
                        reader.Close();
                        reader.Dispose();
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// Gives a three-state answer: null when no row matches, otherwise the advanced-encryption
        /// flag of the last row read. Callers can tell "item not found" apart from false.
        /// </summary>
        private bool? GetItemContentAdvancedEncryptionPrivate(String pKeycode, int pContentId, object pSection)
        {
            bool? retVal = null;
            
            lock (_threadLocker)
            { 
                SQLiteCommand command = new SQLiteCommand();
                SQLiteDataReader reader = null;
                try
                {
                    command.CommandText = DataScripts.getItemContentAdvancedEncryption;

                    SQLiteParameter keycodeParam = new SQLiteParameter("@keycode", DbType.String);
                    SQLiteParameter contentIdParam = new SQLiteParameter("@contentId", DbType.Int32);
                    SQLiteParameter sectionParam = new SQLiteParameter("@section", DbType.String) {Value = pSection};

                    keycodeParam.Value = pKeycode;
                    contentIdParam.Value = pContentId;

                    command.Parameters.Add(keycodeParam);
                    command.Parameters.Add(contentIdParam);
                    command.Parameters.Add(sectionParam);


                    if (_conn.State == ConnectionState.Closed)
                    {
                        _conn.Open();
                    }

                    command.Connection = _conn;

                    reader = command.ExecuteReader(CommandBehavior.SequentialAccess);
                    while (reader.Read())
                    {
                        // The unboxing cast needs the column to come back as a boxed bool. Any
                        // other type throws InvalidCastException, which the catch below does not
                        // handle.
                        retVal = (bool) reader[0];
                    }
                    reader.Close();
                }
                catch (SQLiteException e)
                {
                    String errMessage = e.Message;
                    if (e.InnerException != null)
                    {
                        errMessage += e.InnerException.Message;
                    }
                    Logger.GetInstance().LogCriticalError(errMessage, nameof(DataBaseQueries), nameof(GetItemContentAdvancedEncryptionPrivate));
                    throw new CCoreException(EErrorCodes.DATABASE_SQLITE_ERROR);
                }
                finally
                {
                    command.Dispose();
                    if (reader != null)
                    {
                        reader.Close();
                        reader.Dispose();
                    }
                }
            }

            return retVal;
        }
        
        /// <summary>
        /// Builds the getExamStructure command with only its text and keycode parameter. It takes
        /// no lock and sets no connection; the command and DATABASE_FETCH_STRUCTURE are passed to
        /// CallSqlCommandDataTable, which returns the table.
        /// </summary>
        private DataTable GetExamTable(String pKeycode)
        {
            var command = new SQLiteCommand();
            command.CommandText = DataScripts.getExamStructure;

            SQLiteParameter keycode = new SQLiteParameter("@keycode", DbType.String);
            keycode.Value = pKeycode;

            command.Parameters.Add(keycode);

            return CallSqlCommandDataTable(command, EErrorCodes.DATABASE_FETCH_STRUCTURE); 
        }

        /// <summary>
        /// Runs updateBatteryTestSessionCurrentKeycode with the keycode and returns the number of
        /// rows it changed, so 0 means no row was updated.
        /// </summary>
        private int UpdateBatteryTestSessionCurrentKeycode(String pKeycode)
        {
            lock(_threadLocker)
            {

                // The connection is attached in the constructor, so opening it afterwards inside
                // the try block still leaves the command bound to the open _conn.
                using (SQLiteCommand command = new SQLiteCommand(DataScripts.updateBatteryTestSessionCurrentKeycode, _conn))
                {
                    //define column value pairs
                    command.Parameters.AddWithValue("@keycode", pKeycode);
                    try
                    {
                        if (_conn.State == ConnectionState.Closed)
                        {
                            _conn.Open();
                        }
                        int recsAffected = command.ExecuteNonQuery();
                        return recsAffected;
                    }
                    catch (SQLiteException e)
                    {
                        String errMessage = e.Message;
                        if (e.InnerException != null)
                        {
                            errMessage += e.InnerException.Message;
                        }
                        Logger.GetInstance().LogCriticalError(errMessage, nameof(DataBaseQueries), nameof(UpdateBatteryTestSessionCurrentKeycode));
                        throw new CCoreException(EErrorCodes.DATABASE_SQLITE_ERROR);
                    }
                }
            }
        }
        
        /// <summary>
        /// Runs insertBatteryTestSessionCurrentKeycode with the keycode and returns the number of
        /// rows affected, using the same lock, open-if-closed and error-wrapping steps as the
        /// update above.
        /// </summary>
        private int InsertBatteryTestSessionCurrentKeycode(String pKeycode)
        {
            lock(_threadLocker)
            {

                using (SQLiteCommand command = new SQLiteCommand(DataScripts.insertBatteryTestSessionCurrentKeycode, _conn))
                {
                    // define column value pairs
                    command.Parameters.AddWithValue("keycode", pKeycode);
                    try
                    {
                        if (_conn.State == ConnectionState.Closed)
                        {
                            _conn.Open();
                        }
                        int recsAffected = command.ExecuteNonQuery();
                        return recsAffected;
                    }
                    catch (SQLiteException e)
                    {
                        String errMessage = e.Message;
                        if (e.InnerException != null)
                        {
                            errMessage += e.InnerException.Message;
                        }
                        Logger.GetInstance().LogCriticalError(errMessage, nameof(DataBaseQueries), nameof(InsertBatteryTestSessionCurrentKeycode));
                        throw new CCoreException(EErrorCodes.DATABASE_SQLITE_ERROR);
                    }
                }
            }
        }
        #endregion
	}
}
