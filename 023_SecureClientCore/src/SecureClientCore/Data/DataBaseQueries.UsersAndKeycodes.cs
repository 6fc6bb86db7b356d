/*
 * Reads and writes users, exam completion dates, exam XML and exam keycodes in a SQLite database
 * as part of the DataBaseQueries class. Methods that run their own reader take _threadLocker, open
 * the shared _conn if it is closed, bind named parameters on a new SQLiteCommand, and turn any
 * SQLiteException into a logged CCoreException carrying a method-specific error code. Simpler
 * writes and table reads build a command with no connection and pass it to CallSqlCommand or
 * CallSqlCommandDataTable with the error code to use. The keycode lists build on GetExams and
 * GetExamState.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using SecureClientCore.Logging;
using SecureClientCore.Properties;

namespace SecureClientCore.Data
{
    public partial class DataBaseQueries : DataBase, IData, IDisposable
    {
        /// <summary>
        /// Binds the keycode and completion date to the setCompletionDate script and returns
        /// whatever int CallSqlCommand reports. No lock is taken and no connection is set on the
        /// command here.
        /// </summary>
        public int SetCompletionDate( string keycode, DateTime completionDate )
        {
            var p1 = new SQLiteParameter( "@keycode", DbType.String );
            var p2 = new SQLiteParameter( "@completiondate", DbType.DateTime );
            
            SQLiteCommand c = new SQLiteCommand();
            p1.Value = keycode;
            p2.Value = completionDate;
            c.Parameters.Add( p1 );
            c.Parameters.Add( p2 );
            c.CommandText = DataScripts.setCompletionDate;
            return CallSqlCommand( c, EErrorCodes.ErrorSqliteSetCompletionDate );
        }

        /// <summary>
        /// Returns the first column of the first row from getCompletionDate. If there is no row or
        /// the value is NULL, it throws a CCoreException directly. The SQLiteException handler does
        /// not catch that exception, so this case is not logged.
        /// </summary>
        public DateTime GetCompletionDate( string keycode )
        {
            lock( _threadLocker )
            {
                SQLiteParameter param = null;

                DateTime res;
                SQLiteCommand c = new SQLiteCommand();
                SQLiteDataReader reader = null;

                try
                {
                    c.CommandText = DataScripts.getCompletionDate;
                    c.Parameters.Add( new SQLiteParameter( "@keycode", DbType.String ) );
                    param = c.Parameters[ 0 ];
                    param.Value = keycode;

                    if (_conn.State == ConnectionState.Closed)
                        _conn.Open();
                    c.Connection = _conn;

                    reader = c.ExecuteReader();
                    if( !reader.Read() || reader.IsDBNull( 0 ) )
                        throw new CCoreException( EErrorCodes.ErrorSqliteGetCompletionDate );
                    // The value is turned into a string and parsed with the current culture's
                    // DateTime rules. A string that cannot be parsed raises FormatException, which
                    // neither handler here catches.
                    res = DateTime.Parse( reader[ 0 ].ToString() );
                    return res;
                }
                catch( SQLiteException e )
                {
                    var resultText = e.Message;

                    if( e.InnerException != null )
                        resultText += e.InnerException.Message;

                    Logger.GetInstance()
                        .LogCriticalError( "GetCompletionDate() - " + resultText, GetType().ToString(), GetType().Name, (int)EErrorCodes.ErrorSqliteGetCompletionDate );
                    throw new CCoreException( EErrorCodes.ErrorSqliteGetCompletionDate );
                }
                finally
                {
                    // Runs on every exit path, including the throws above. The reader is only
                    // cleaned up if ExecuteReader actually returned one.
                    c.Dispose();
                    if( reader != null )
                    {
                        reader.Close();
                        reader.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Works as an upsert keyed on userName. It first looks the user up, then runs updateUser
        /// if a row exists or insertUser otherwise, binding the same username and password either
        /// way.
        /// </summary>
        public void UpdateUser( string userName, string password )
        {
            lock( _threadLocker )
            {
                SQLiteCommand c = new SQLiteCommand();

                try
                {
                    c.CommandText = DataScripts.getUser;
                    c.Parameters.Add( new SQLiteParameter( "@username", DbType.String ) );
                    var p1val = c.Parameters[ 0 ];
                    p1val.Value = userName;

                    if (_conn.State == ConnectionState.Closed)
                        _conn.Open();

                    c.Connection = _conn;

                    using( var reader = c.ExecuteReader() )
                    {
                        if( reader.Read() ) // At least one row was returned. We can assume its just 1
                        {
                            // The lookup command is swapped for a fresh one holding only the
                            // chosen script, so its parameters must be bound again below.
                            c.Dispose();
                            c = new SQLiteCommand();
                            c.CommandText = DataScripts.updateUser;
                            reader.Close();
                        }
                        else
                        {
                            c.Dispose();
                            c = new SQLiteCommand();
                            c.CommandText = DataScripts.insertUser;
                            reader.Close();
                        }
                    }

                    // Both updateUser and insertUser must use the @username and @password names.
                    // They are added by position, 0 then 1, on the new command.
                    c.Parameters.Add( new SQLiteParameter( "@username", DbType.String ) );
                    var p2usr = c.Parameters[ 0 ];
                    p2usr.Value = userName;

                    c.Parameters.Add( new SQLiteParameter( "@password", DbType.String ) );
                    var p2pwd = c.Parameters[ 1 ];
                    p2pwd.Value = password;

                    c.Connection = _conn;
                    // The scalar result is ignored. The call only serves to execute the insert or
                    // update.
                    c.ExecuteScalar();

                    return;
                }
                catch( SQLiteException e )
                {
                    var resultText = e.Message;

                    if( e.InnerException != null )
                        resultText += e.InnerException.Message;

                    Logger.GetInstance()
                        .LogCriticalError( "UpdateUser() - " + resultText, GetType().ToString(), GetType().Name, (int)EErrorCodes.ErrorGeneral );
                    throw new CCoreException( EErrorCodes.ErrorGeneral );
                }
                finally
                {
                    // Disposes whichever command c refers to at this point. That is the write
                    // command after the swap, or the lookup command if the failure came earlier.
                    c.Dispose();
                }
            }
        }

        /// <summary>
        /// Returns true when validateUser yields at least one row for this username and password
        /// pair. No match gives false rather than an exception. Database errors surface as
        /// ErrorLogin.
        /// </summary>
        public bool ValidateUser( string userName, string password )
        {
            lock( _threadLocker )
            {
                SQLiteParameter param1 = null, param2 = null;
                bool res;
                SQLiteCommand c = new SQLiteCommand();
                SQLiteDataReader reader = null;

                try
                {
                    c.CommandText = DataScripts.validateUser;
                    c.Parameters.Add( new SQLiteParameter( "@username", DbType.String ) );
                    param1 = c.Parameters[ 0 ];
                    param1.Value = userName;

                    param2 = new SQLiteParameter( "@password", DbType.String );
                    c.Parameters.Add( param2 );
                    param2.Value = password;

                    if (_conn.State == ConnectionState.Closed)
                        _conn.Open();

                    c.Connection = _conn;

                    reader = c.ExecuteReader();
                    // Only whether a first row exists matters. No column values are read.
                    res = reader.Read();
                    reader.Close();
                    return res;
                }
                catch( SQLiteException e )
                {
                    var resultText = e.Message;

                    if( e.InnerException != null )
                        resultText += e.InnerException.Message;

                    Logger.GetInstance()
                        .LogCriticalError( "ValidateUser() - " + resultText, GetType().ToString(), GetType().Name, (int)EErrorCodes.ErrorLogin );
                    throw new CCoreException( EErrorCodes.ErrorLogin );
                }
                finally
                {
                    c.Dispose();
                    if( reader != null )
                        reader.Dispose();
                }
            }
        }

        public int DeleteDocumentsByExamSessionId( string examSessionId )
        {
            var p1 = new SQLiteParameter( "@intexamsessionid", DbType.String );
            SQLiteCommand c = new SQLiteCommand();
            c.CommandText = DataScripts.deleteDocumentsByExamSessionId;
            c.Parameters.Add( p1 );
            p1.Value = examSessionId;
            return CallSqlCommand( c, EErrorCodes.ErrorSqliteDeleteDocuments );
        }

        /// <summary>
        /// Fills the out DataSet with the rows getExamXml returns for the keycode, using a
        /// SQLiteDataAdapter. Database errors and all other exceptions are logged and rethrown
        /// under the same ErrorSqliteGetXMLData code.
        /// </summary>
        public void GetExamsXml( string keycode, out DataSet myResultSet )
        {
            lock( _threadLocker )
            {
                SQLiteParameter param1 = null;
                SQLiteCommand c = new SQLiteCommand();

                try
                {
                    // The out parameter is assigned first, before anything that can throw, so
                    // callers receive an empty DataSet if the query returns nothing.
                    myResultSet = new DataSet();

                    ConnectionState state = _conn.State;
                    if( state == ConnectionState.Closed )
                        _conn.Open();

                    c.Connection = _conn;

                    // The command created above is replaced here. The one built below is what the
                    // adapter runs and what finally disposes.
                    c = new SQLiteCommand();
                    c.CommandText = DataScripts.getExamXml;
                    c.Parameters.Add( new SQLiteParameter( "@keycode", DbType.String ) );
                    param1 = c.Parameters[ 0 ];
                    param1.Value = keycode;

                    if (_conn.State == ConnectionState.Closed)
                        _conn.Open();
                    c.Connection = _conn;

                    var da = new SQLiteDataAdapter( c );
                    da.Fill( myResultSet );
                }
                catch( SQLiteException e )
                {
                    var resultText = e.Message;

                    if( e.InnerException != null )
                        resultText += e.InnerException.Message;

                    Logger.GetInstance()
                        .LogCriticalError( "GetExamsXml() - " + resultText, GetType().ToString(), GetType().Name, (int)EErrorCodes.ErrorSqliteGetXMLData );
                    throw new CCoreException( EErrorCodes.ErrorSqliteGetXMLData );
                }
                catch( Exception e )
                {
                    var resultText = e.Message;

                    if( e.InnerException != null )
                        resultText += e.InnerException.Message;

                    Logger.GetInstance()
                        .LogCriticalError( "GetExamsXml() - " + resultText, GetType().ToString(), GetType().Name, (int)EErrorCodes.ErrorSqliteGetXMLData );
                    throw new CCoreException( EErrorCodes.ErrorSqliteGetXMLData );
                }
                finally
                {
                    c.Dispose();
                }
            }
        }

        /// <summary>
        /// The using block disposes the command once CallSqlCommandDataTable has returned its
        /// table.
        /// </summary>
        public DataTable GetItems()
        {
            using( SQLiteCommand c = new SQLiteCommand( DataScripts.getItems ) )
            {
                return CallSqlCommandDataTable( c, EErrorCodes.ErrorGeneral );
            }
        }

        /// <summary>
        /// Collects the Keycode column from the exams that GetExams returns, keeping row order. It
        /// returns an empty list when there are no rows. Any exception, including a CCoreException
        /// from GetExams, is logged under ErrorSqliteError and rethrown as ErrorItemRetrieval.
        /// </summary>
        public List<string> GetAllExamKeycodes()
        {
            var allKeycodes = new List<string>();
            try
            {
                DataSet allExams; // Going to store all of the exam keycodes in here
                GetExams( out allExams );
                // A DataTableReader's Read walks only its current table. Without NextResult, only
                // the DataSet's first table is read.
                using( var reader = allExams.CreateDataReader() )
                {
                    if( reader.HasRows )
                    {
                        // Grab a list of all keycodes
                        while( reader.Read() )
                        {
                            // A missing Keycode column throws and lands in the catch below. A
                            // DBNull value becomes an empty string.
                            string keycode = reader[ "Keycode" ].ToString();
                            allKeycodes.Add( keycode );
                        }
                    }
                }
                allExams.Dispose();
            }
            catch( Exception e )
            {
                Logger.GetInstance()
                    .LogException( e, GetType().ToString(), GetType().Name, (int)EErrorCodes.ErrorSqliteError );
                throw new CCoreException( EErrorCodes.ErrorItemRetrieval );
            }
            return allKeycodes;
        }

        public List<string> GetSubmittedExamKeycodes()
        {
            // Keeps keycodes whose GetExamState equals Exam_Submitted, in their original order. It
            // makes one GetExamState call per keycode, so a list of 50 exams means 50 state
            // lookups.
            return GetAllExamKeycodes().FindAll( keycode => GetExamState( keycode ) == (int)SecureClientCore.Utility.EExamStates.Exam_Submitted );
        }
    }
}
