using ZALNOLIAProcessMonitor.BLL.Helpers.HashHelpers;
using Ionic.Zlib;
using SecureClientCore.Data.FileStorage;
using SecureClientCore.Data.Services.MultipleKeycodes;
using SecureClientCore.Exceptions;
using SecureClientCore.Local.AntiCheat;
using SecureClientCore.Logging;
using SecureClientCore.Model.Html;
using SecureClientCore.Notifications;
using SecureClientCore.Properties;
using SecureClientCore.Utility;
using SecureClientCore.Utility.ExecutionWithRetries;
using Surpass.Common.Encryption;
using Surpass.Common.Utility;
using Surpass.Common.Utility.Xml;
using Surpass.ExternalAdaptive.ApiSdk.Models;
using System;
using System.Data;
using System.Data.SQLite;
using System.Security;
using System.Windows.Forms;

namespace SecureClientCore.Data
{
	/// <summary>
	/// Database connection used for pulling data
	/// from the database.
	/// </summary>
	public partial class DataBaseQueries : DataBase, IData, IDisposable
	{
		/// <summary>
		/// Store the exam xml for a given keycode. Including signature
		/// </summary>
		/// <param name="keyCode">Keycode of the exam being checked.</param>
		/// <param name="examXml">This is the full exam xml for the downloaded exam</param>
		public void UpdateExamXml( string keyCode, string examXml )
		{
			// Access to the shared _conn is serialised on _threadLocker, because this method opens
			// and uses the connection directly instead of going through CallSqlCommand.
			lock ( _threadLocker )
			{
				SQLiteParameter keyCodeParam;
				SQLiteParameter examXmlParam;
				using ( SQLiteCommand cmd = new SQLiteCommand() )
				{
					try
					{
						cmd.CommandText = DataScripts.updateExamStateValue;
						keyCodeParam = new SQLiteParameter( "@keyCode", System.Data.DbType.String );
						cmd.Parameters.Add( keyCodeParam );
						// The script binds the exam xml under the name @minimalXml, so this name
						// must stay in step with DataScripts.updateExamStateValue.
						examXmlParam = new SQLiteParameter( "@minimalXml", System.Data.DbType.String );
						cmd.Parameters.Add( examXmlParam );
						keyCodeParam.Value = keyCode;
						examXmlParam.Value = examXml;
						// The connection is opened only when it is Closed; in any other state it
						// is used as it stands.
						if ( _conn.State == ConnectionState.Closed )
							_conn.Open();
						cmd.Connection = _conn;
						// Any scalar the script returns is discarded; only a thrown
						// SQLiteException reports a failure.
						cmd.ExecuteScalar();
					}
					catch ( SQLiteException e )
					{
						string logMessage = e.Message;
						// The inner exception message, when there is one, is added to the log
						// entry so the underlying cause is kept.
						if ( e.InnerException != null )
							logMessage += e.InnerException.Message;
						SecureClientCore.Logging.Logger.GetInstance().LogCriticalError( logMessage, "SecureClientCore.Data.DataBaseNotifications",
                                       "UpdateExamXml", 0 );
						// Callers see a CCoreException with a fixed error code rather than the
						// SQLite exception.
						throw new CCoreException( EErrorCodes.Q7dbConnectionHasBeenBroken );
					}
				}
			}
		}

		/// <summary>
		/// Set the value of the content download flag. This flag is used when content is split between
		/// the server and the client so the client can notify the server that it has not received all the content.
		/// </summary>
		/// <param name="keyCode">Keycode of the exam being checked.</param>
		/// <param name="value">To be set.</param>
		public void SetExamContentDownloadFlag( string keyCode, bool value )
		{
			using ( SQLiteCommand cmd = new SQLiteCommand() )
			{
				SQLiteParameter keyCodeParam;
				SQLiteParameter valueParam;
				cmd.CommandText = DataScripts.insertcontentDownloadedFlag;
				keyCodeParam = new SQLiteParameter( "@keyCode", System.Data.DbType.String );
				cmd.Parameters.Add( keyCodeParam );
				valueParam = new SQLiteParameter( "@value", System.Data.DbType.Boolean );
				cmd.Parameters.Add( valueParam );
				keyCodeParam.Value = keyCode;
				valueParam.Value = value;
				// CallSqlCommand runs the command and reports failures under
				// ContentDownloadedFlagUpdate.
				CallSqlCommand( cmd, EErrorCodes.ContentDownloadedFlagUpdate );
			}
		}

		/// <summary>
		/// Check to see whether an exam exits for the given keycode.
		/// </summary>
		/// <param name="keyCode">Keycode of the exam being checked.</param>
		/// <returns></returns>
		public DataTable CheckExamExists( string keyCode )
		{
			using ( SQLiteCommand cmd = new SQLiteCommand() )
			{
				SQLiteParameter param;
				// The rows are returned as they are, and callers decide from them whether the
				// keycode is already stored.
				cmd.CommandText = DataScripts.checkExamNotInSystem;
				param = new SQLiteParameter( "@keyCode", System.Data.DbType.String );
				cmd.Parameters.Add( param );
				param.Value = keyCode;
				return CallSqlCommandDataTable( cmd, EErrorCodes.RetrieveExamExistsRowCount );
			}
		}

		/// <summary>
		/// Insert exam data for the given keycode.
		/// </summary>
		/// <param name="keyCode">Keycode of the exam being added.</param>
		/// <param name="studentXml">Xml containing students' information</param>
		/// <param name="cacheMode">Current cache mode from last startup</param>
		/// <param name="examXml">Xml of the exam</param>
		public int InsertExam( string keyCode, string studentXml, int cacheMode, string examXml, string centreXml )
		{
			using ( SQLiteCommand cmd = new SQLiteCommand() )
			{
				SQLiteParameter studentXmlParam, cacheModeParam, examXmlParam, keyCodeParam, centreXmlParam;
				cmd.CommandText = DataScripts.insertExam;
				studentXmlParam = new SQLiteParameter( "@studentXml", System.Data.DbType.String );
				cmd.Parameters.Add( studentXmlParam );
				cacheModeParam = new SQLiteParameter( "@cacheMode", System.Data.DbType.Int32 );
				cmd.Parameters.Add( cacheModeParam );
				examXmlParam = new SQLiteParameter( "@examXml", System.Data.DbType.String );
				cmd.Parameters.Add( examXmlParam );
				keyCodeParam = new SQLiteParameter( "@keyCode", System.Data.DbType.String );
				cmd.Parameters.Add( keyCodeParam );
				centreXmlParam = new SQLiteParameter( "@centreXml", System.Data.DbType.String );
				cmd.Parameters.Add( centreXmlParam );
				keyCodeParam.Value = keyCode;
				studentXmlParam.Value = studentXml;
				cacheModeParam.Value = cacheMode;
				examXmlParam.Value = examXml;
				centreXmlParam.Value = centreXml;
				// The value from CallSqlCommand is passed back to the caller unchanged.
				return CallSqlCommand( cmd, EErrorCodes.InsertExamQueryExecution );
			}
		}

		/// <summary>
		/// Insert structure xml for a given keycode to the database.
		/// </summary>
		/// <param name="keyCode">Keycode of the exam being updated</param>
		/// <param name="structureXml">XML Structure for required exam</param>
		/// <param name="pinNumber">PIN number for required exam. Only need to be present in the first row for an exam as 
		/// it remains constant throughout the rows pertaining to a particular exam</param>
		/// <param name="examState">Current state of the exam being used only for the first row etc how exam is ready to start</param>
		/// <param name="examEndDate">End date of the exam. Only need to be present in the first row of an exam</param>
		/// <returns></returns>
		public int InsertStructureXml( string keyCode, string structureXml, string pinNumber, int examState, DateTime examEndDate )
		{
			using ( SQLiteCommand cmd = new SQLiteCommand() )
			{
				SQLiteParameter structureXmlParam, keyCodeParam, examStateParam, pinNumberParam, examEndDateParam, autoSubmitExam;
				cmd.CommandText = DataScripts.insertStructureXml;
				structureXmlParam = new SQLiteParameter( "@structureXml", System.Data.DbType.String );
				cmd.Parameters.Add( structureXmlParam );
				keyCodeParam = new SQLiteParameter( "@keyCode", System.Data.DbType.String );
				cmd.Parameters.Add( keyCodeParam );
				examStateParam = new SQLiteParameter( "@examState", System.Data.DbType.Int32 );
				cmd.Parameters.Add( examStateParam );
				pinNumberParam = new SQLiteParameter( "@pinNumber", System.Data.DbType.String );
				cmd.Parameters.Add( pinNumberParam );
				examEndDateParam = new SQLiteParameter( "@examEndDate", System.Data.DbType.DateTime );
				cmd.Parameters.Add( examEndDateParam );
				autoSubmitExam = new SQLiteParameter( "@autoSubmitExam", System.Data.DbType.Boolean );
				// Each parameter name must match a placeholder in DataScripts.insertStructureXml,
				// or the value will not reach the insert.
				cmd.Parameters.Add( autoSubmitExam );

				keyCodeParam.Value = keyCode;
				structureXmlParam.Value = structureXml;
				examStateParam.Value = examState;
				pinNumberParam.Value = pinNumber;
				examEndDateParam.Value = examEndDate;
				// Every structure row is inserted with auto submit switched on; callers cannot
				// change this.
				autoSubmitExam.Value = true;
				return CallSqlCommand( cmd, EErrorCodes.UnableToInsertStructureXml );
			}
		}

		/// <summary>
		/// Update the exam pin number to hashed value.
		/// </summary>
		public void UpdatePinIfNotSet( string keycode, string pin )
		{
			// Like UpdateExamXml, this works on _conn directly, so it holds the same lock.
			lock ( _threadLocker )
			{
				SQLiteParameter pinParam;
				SQLiteParameter keycodeParam;
				using ( SQLiteCommand cmd = new SQLiteCommand() )
				{
					try
					{
						cmd.CommandText = DataScripts.updatePin;
						pinParam = new SQLiteParameter( "@pin", System.Data.DbType.String );
						cmd.Parameters.Add( pinParam );
						keycodeParam = new SQLiteParameter( "@keycode", System.Data.DbType.String );
						cmd.Parameters.Add( keycodeParam );
						pinParam.Value = pin;
						keycodeParam.Value = keycode;
						if ( _conn.State == ConnectionState.Closed )
							_conn.Open();
						cmd.Connection = _conn;
						cmd.ExecuteScalar();
					}
					catch ( SQLiteException e )
					{
						string logMessage = e.Message;
						if ( e.InnerException != null )
							logMessage += e.InnerException.Message;
						SecureClientCore.Logging.Logger.GetInstance().LogCriticalError( logMessage, "SecureClientCore.Data.DataBaseNotifications",
                                       "UpdatePinIfNotSet", 0 );
						// SQLite failures are logged and then rethrown as a CCoreException, so
						// unlike other exceptions they stop the caller.
						throw new CCoreException( EErrorCodes.UnableToInsertStructureXml );
					}
					catch ( Exception ex )
					{
						// Any failure other than a SQLiteException is only logged and swallowed,
						// so the exam carries on with whatever PIN is already stored; database
						// errors still surface as a CCoreException.
						SecureClientCore.Logging.Logger.GetInstance().LogException( ex, "SecureClientCore.Data.DataBaseNotifications",
                                       "UpdatePinIfNotSet", 0 );
						//Log the message but allow the exam to run in its current state
					}
				}
			}
		}

		/// <summary>
		/// Stores an item in the item table.
		/// </summary>
		/// <param name="itemId">The id of the item to save.</param>
		/// <param name="itemVersion">The version of the item to save.</param>
		/// <param name="itemSuffix">The file extension of the item to save.</param>
		/// <param name="itemContent">The raw content of the item to save.</param>
		/// <param name="advancedEncryption">Whether resource was encrypted using advanced encryption</param>
		/// <param name="encryptedItemEncryptionKey">The itemEncryption Key secure string</param>
		public int StoreItem( string itemId, int itemVersion, string itemSuffix, byte[] itemContent, bool advancedEncryption, SecureString encryptedItemEncryptionKey )
		{
			using ( SQLiteCommand cmd = new SQLiteCommand() )
			{
				SQLiteParameter itemIdParam, itemVersionParam, itemSuffixParam, itemContentParam, encryptionTypeParam, itemEncryptionKeyParam;
				cmd.CommandText = DataScripts.insertItem;
				itemIdParam = new SQLiteParameter( "@item_id", System.Data.DbType.String );
				cmd.Parameters.Add( itemIdParam );
				itemVersionParam = new SQLiteParameter( "@item_version", System.Data.DbType.Int32 );
				cmd.Parameters.Add( itemVersionParam );
				itemSuffixParam = new SQLiteParameter( "@item_suffix", System.Data.DbType.String );
				cmd.Parameters.Add( itemSuffixParam );
				itemContentParam = new SQLiteParameter( "@item_content", System.Data.DbType.Binary );
				cmd.Parameters.Add( itemContentParam );
				encryptionTypeParam = new SQLiteParameter( "@encryptionType", System.Data.DbType.Boolean );
				cmd.Parameters.Add( encryptionTypeParam );
				// Advanced encryption is recorded as ExamEncryptionTypes.advanced and anything
				// else as ExamEncryptionTypes.complex, so later reads can tell which scheme
				// applies to this item.
				encryptionTypeParam.Value = advancedEncryption ? ExamEncryptionTypes.advanced : ExamEncryptionTypes.complex;
				itemEncryptionKeyParam = new SQLiteParameter( "@itemEncryptionKey", System.Data.DbType.String );
				// The DPAPI-protected key is turned back into a plain string only at this point,
				// so it can be bound to the insert; a null key is stored as a database NULL.
				itemEncryptionKeyParam.Value = encryptedItemEncryptionKey == null ? (object)DBNull.Value : ( new DpApiEncryption() ).ToInsecureString( encryptedItemEncryptionKey );
				cmd.Parameters.Add( itemEncryptionKeyParam );

				itemIdParam.Value = itemId;
				itemVersionParam.Value = itemVersion;
				itemSuffixParam.Value = itemSuffix;
				itemContentParam.Value = itemContent;

				// Failures are reported under UnableToStoreItemDatabase.
				return CallSqlCommand( cmd, EErrorCodes.UnableToStoreItemDatabase );
			}
		}

		/// <summary>
		/// Set the completion date of the exam
		/// </summary>
		public int SetCompletionDate( string keycode, DateTime completionDate )
		{
			using ( SQLiteCommand cmd = new SQLiteCommand() )
			{
				SQLiteParameter keycodeParam, completionDateParam;
				cmd.CommandText = DataScripts.setCompletionDate;
				keycodeParam = new SQLiteParameter( "@keycode", System.Data.DbType.String );
				cmd.Parameters.Add( keycodeParam );
				completionDateParam = new SQLiteParameter( "@completeDate", System.Data.DbType.DateTime );
				cmd.Parameters.Add( completionDateParam );
				keycodeParam.Value = keycode;
				completionDateParam.Value = completionDate;
				return CallSqlCommand( cmd, EErrorCodes.SetCompletionDate );
			}
		}

	}
}
