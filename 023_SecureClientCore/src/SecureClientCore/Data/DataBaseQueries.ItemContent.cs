/*
 * Reads and writes exam PINs, item content ids, keycode-to-item links and uploaded documents in a
 * SQLite database over the shared connection _conn. Methods that build their own command take
 * _threadLocker, open _conn if it is closed, bind named parameters and execute. SQLite failures
 * are logged and rethrown as CCoreException carrying an error code, except that
 * InsertItemIdKeycodeLink swallows constraint violations. The other methods hand a prepared
 * command to the inherited CallSqlCommand or CallSqlCommandDataTable helpers. Item content lookups
 * try the given suffix first and then retry with a NULL suffix.
 */
using System;
using System.Data;
using System.Data.SQLite;
using System.Globalization;
using SecureClientCore.Properties;
using SecureClientCore.Logging;

namespace SecureClientCore.Data
{
	public partial class DataBaseQueries : DataBase, IData
	{
		public void SetPinForExam(string keycode, string pin)
		{
			// The lock keeps other locking methods in this class off the shared _conn while this
			// command is bound and run.
			lock (_threadLocker)
			{
				using (SQLiteCommand command = new SQLiteCommand())
				{
					try
					{
						command.CommandText = DataScripts.setPIN;
						SQLiteParameter keycodeParam = new SQLiteParameter("@keycode", DbType.String);
						SQLiteParameter pinParam = new SQLiteParameter("@pin", DbType.String);
						command.Parameters.Add(keycodeParam);
						command.Parameters.Add(pinParam);
						// The connection is opened on first use and left open, because nothing in
						// this method closes it.
						if (_conn.State == ConnectionState.Closed)
							_conn.Open();
						command.Connection = _conn;
						keycodeParam.Value = keycode;
						pinParam.Value = pin;
						// The scalar result is discarded; only success or a thrown SQLiteException
						// matters.
						command.ExecuteScalar();
					}
					catch (SQLiteException se)
					{
						string message = se.Message;
						if (se.InnerException != null)
							message += se.InnerException.Message;
						Logger.GetInstance().LogCriticalError(message, "Method SetPinForExam", "DataBaseQueries.cs");
						// Only the error code reaches callers; the SQLite message is kept just in
						// the log.
						throw new CCoreException(EErrorCodes.DB_FAILED_ON_INSERT);
					}
				}
			}
		}

		public int GetItemContentId(string itemId, int itemVersion, string itemSuffix)
		{
			// A negative id is treated as no match for this suffix. For example, if suffix "b"
			// yields -1, the lookup is repeated with DBNull.Value to find the entry stored without
			// a suffix.
			int itemContentId = GetItemContentIdForItem(itemId, itemVersion, itemSuffix);

			if (itemContentId < 0) {
				itemContentId = GetItemContentIdForItem(itemId, itemVersion, DBNull.Value);
			}
			return itemContentId;
		}

		public bool GetItemContentAdvancedEncryption(string itemId, int itemVersion, string itemSuffix)
		{
			bool? isAdvancedEncryptionEnabled = GetItemContentAdvancedEncryptionForItem(itemId, itemVersion, itemSuffix);

			if (isAdvancedEncryptionEnabled == null) {
				isAdvancedEncryptionEnabled = GetItemContentAdvancedEncryptionForItem(itemId, itemVersion, DBNull.Value);
			}
			// The cast throws InvalidOperationException if neither the suffixed nor the
			// NULL-suffix lookup returns a value.
			return (bool)isAdvancedEncryptionEnabled;
		}

		public void InsertItemIdKeycodeLink(string keycode, int itemContentId)
		{
			lock (_threadLocker)
			{
				using (SQLiteCommand command = new SQLiteCommand())
				{
					try
					{
						command.CommandText = DataScripts.insertItemIdKeycodeLink;
						SQLiteParameter keycodeParam = new SQLiteParameter("@keycode", DbType.String);
						SQLiteParameter itemContentIdParam = new SQLiteParameter("@itemContentId", DbType.Int16);

						command.Parameters.Add(keycodeParam);
						command.Parameters.Add(itemContentIdParam);

						if (_conn.State == ConnectionState.Closed)
							_conn.Open();
						command.Connection = _conn;

						keycodeParam.Value = keycode;
						itemContentIdParam.Value = itemContentId;

						command.ExecuteScalar();
					}
					catch (SQLiteException se)
					{
						// Constraint violations are swallowed without logging, so a rejected
						// insert returns normally. Any other SQLite error is logged and rethrown.
						if (se.ErrorCode != (int)SQLiteErrorCode.Constraint) {
							string message = se.Message;
							if (se.InnerException != null)
								message += se.InnerException.Message;
							Logger.GetInstance().LogCriticalError(message, "Method InsertItemIdKeycodeLink", "DataBaseQueries.cs");
							throw new CCoreException(EErrorCodes.DB_FAILED_ON_INSERT);
						}
					}
				}
			}
		}

		public DataTable GetItemContentIdsForKeycode(string keycode)
		{
			SQLiteCommand command = new SQLiteCommand();

			command.CommandText = DataScripts.getItemContentIdsForKeycode;
			SQLiteParameter keycodeParam = new SQLiteParameter("@keycode", DbType.String);

			command.Parameters.Add(keycodeParam);
			keycodeParam.Value = keycode;

			// The base helper runs the command and reports failures with DB_FAILED_ON_SELECT.
			return CallSqlCommandDataTable(command, EErrorCodes.DB_FAILED_ON_SELECT);
		}

		public DataTable GetKeycodesForItems()
		{
			SQLiteCommand command = new SQLiteCommand();

			command.CommandText = DataScripts.getKeycodesForItems;

			// Failures from this query are reported with NULL_VALUE rather than a select error
			// code.
			return CallSqlCommandDataTable(command, EErrorCodes.NULL_VALUE);
		}

		/// <summary>
		/// Each wipe runs through its own CallSqlCommand call, in this order. If one fails, this
		/// method does not undo the wipes that already ran.
		/// </summary>
		public void CleanContent()
		{
			SQLiteCommand command = new SQLiteCommand();

			command.CommandText = DataScripts.wipeKeyCodeItemsTable;
			CallSqlCommand(command, EErrorCodes.NULL_VALUE);

			command = new SQLiteCommand();
			command.CommandText = DataScripts.wipeItemContentTable;
			CallSqlCommand(command, EErrorCodes.NULL_VALUE);

			command = new SQLiteCommand();
			command.CommandText = DataScripts.wipeExamSessionDocumentTable;
			CallSqlCommand(command, EErrorCodes.NULL_VALUE);

			command = new SQLiteCommand();
			command.CommandText = DataScripts.wipeExamTable;
			CallSqlCommand(command, EErrorCodes.NULL_VALUE);
		}
		
		public void GetKeycodesForItemContentId(string keycode, int itemContentId, out DataSet keycodes)
		{
			lock (_threadLocker)
			{
				using (SQLiteCommand command = new SQLiteCommand())
				{
					// Assigned before the try so the out parameter is set on every path. It stays
					// null if the query throws.
					keycodes = null;
					try
					{
						command.CommandText = DataScripts.getKeycodesForItemContentId;
						SQLiteParameter keycodeParam = new SQLiteParameter("@keycode", DbType.String);
						SQLiteParameter itemContentIdParam = new SQLiteParameter("@itemContentId", DbType.Int16);

						command.Parameters.Add(itemContentIdParam);
						command.Parameters.Add(keycodeParam);
						itemContentIdParam.Value = itemContentId;
						keycodeParam.Value = keycode;

						if (_conn.State == ConnectionState.Closed)
							_conn.Open();
						command.Connection = _conn;

						var adapter = new SQLiteDataAdapter(command);
						keycodes = new DataSet();
						// Fill adds a table to the DataSet for each result set the query returns.
						adapter.Fill(keycodes);
					}
					catch (SQLiteException se)
					{
						string message = se.Message;
						if (se.InnerException != null)
							message += se.InnerException.Message;
						Logger.GetInstance().LogCriticalError(message, "Method GetKeycodesForItemContentId", "DataBaseQueries.cs");
						throw new CCoreException(EErrorCodes.DB_FAILED_ON_SELECT);
					}
				}
			}
		}

		public void DeleteKeycodeItemLink(int itemContentId, string keycode)
		{
			lock (_threadLocker)
			{
				using (SQLiteCommand command = new SQLiteCommand())
				{
					try
					{
						command.CommandText = DataScripts.deleteKeycodeItemLink;
						SQLiteParameter keycodeParam = new SQLiteParameter("@keycode", DbType.String);
						SQLiteParameter itemContentIdParam = new SQLiteParameter("@itemContentId", DbType.Int16);

						command.Parameters.Add(itemContentIdParam);
						command.Parameters.Add(keycodeParam);

						if (_conn.State == ConnectionState.Closed)
							_conn.Open();
						command.Connection = _conn;

						keycodeParam.Value = keycode;
						itemContentIdParam.Value = itemContentId;

						command.ExecuteScalar();
					}
					catch (SQLiteException se)
					{
						string message = se.Message;
						if (se.InnerException != null)
							message += se.InnerException.Message;
						Logger.GetInstance().LogCriticalError("DB Error. " + message, "Method DeleteKeycodeBookLink", "DataBaseQueries.cs");
						throw new CCoreException(EErrorCodes.DB_FAILED_ON_INSERT);
					}
				}
			}
		}

		public string InsertDocument(string itemId, int examSessionId, string userFileName, byte[] document, int documentTypeId = 0)
		{
			lock (_threadLocker)
			{
				using (SQLiteCommand command = new SQLiteCommand())
				{
				    string insertId;
				    try
					{
						command.CommandText = DataScripts.uploadNewDocument;
						// The saved date is stored as text in the full date and long time pattern
						// of the current culture, so its wording depends on the machine's locale.
						command.Parameters.AddWithValue('@' + "savedDate", DateTime.Now.ToString("F", CultureInfo.CurrentCulture));
						command.Parameters.AddWithValue('@' + "userFileName", userFileName);
						command.Parameters.AddWithValue('@' + "uploadedStatus", 0);
						command.Parameters.AddWithValue('@' + "itemId", itemId);
						command.Parameters.AddWithValue('@' + "examSessionId", examSessionId);
						// A null document is stored as SQL NULL instead of an empty blob.
						command.Parameters.AddWithValue('@' + "document", document ?? (object)DBNull.Value);
						command.Parameters.AddWithValue('@' + "documentTypeId", documentTypeId);
						if (_conn.State == ConnectionState.Closed)
							_conn.Open();
						command.Connection = _conn;
						command.ExecuteNonQuery();
						// LastInsertRowId is read while the lock is still held, so no other
						// locking method can insert on _conn in between. The new row id is
						// returned as a string.
						insertId = _conn.LastInsertRowId.ToString();
						return insertId;
					}
					catch (SQLiteException se)
					{
						string message = se.Message;
						if (se.InnerException != null)
							message += se.InnerException.Message;
						Logger.GetInstance().LogCriticalError("DB Error. " + message, "Method InsertDocument", "DataBaseQueries.cs");
						throw new CCoreException(EErrorCodes.DB_FAILED_ON_INSERT);
					}
				}
			}
		}
	}
}
