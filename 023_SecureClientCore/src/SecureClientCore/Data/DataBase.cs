/*
 * Provides the shared SQLite access layer for concrete database classes, which implement
 * InitialiseDb to set up the connection that the command helpers then use. A subclass constructor
 * is expected to call Initialise, which creates the Encryption instance and then runs
 * InitialiseDb. The command helpers serialise every execution through one static lock, open the
 * connection on demand and retry on SQLiteException up to a configured count. CallSqlCommand
 * returns a row id, CallSqlCommandDataTable returns a filled table, and the string and int helpers
 * share ExecuteSqlCommand, which reads one scalar value.
 */
using SecureClient.Common;
using SecureClientCore.Utility;
using Surpass.Common.Encryption.FenreLia;
using System;
using System.Data;
using System.Data.SQLite;
using System.Threading;

namespace SecureClientCore.Data
{
    public abstract class DataBase : IDisposable
    {
        #region public and protected variable declarations

        /// <summary>
        /// Used by every helper for events and errors, so a subclass must not pass null if any
        /// command can fail.
        /// </summary>
        protected ILogger _logger;
        /// <summary>
        /// Nothing in this class assigns this; the helpers open it when closed and attach it to
        /// each command, so it must be set before any of them runs.
        /// </summary>
        protected SQLiteConnection _conn;
        /// <summary>
        /// Static, so one lock serialises commands across all instances of all subclasses, not just
        /// within one object.
        /// </summary>
        protected static readonly object _threadLocker = new object();
        protected Encryption _encryption;
        protected string _connectionString = string.Empty;

        /// <summary>
        /// These static values are resolved once when the type is initialised and are shared by
        /// every instance.
        /// </summary>
        protected static string scss = CurrentAsm.fiw(158095);
        protected static string hcan = CurrentAsm.fiw(157997);
        protected static int hhci = 1;
        protected static string hhk = CurrentAsm.fiw(158060);
        protected static string hhs = CurrentAsm.fiw(158142);

        #endregion public and protected variable declarations

        #region private variable declarations

        /// <summary>
        /// Read once per instance; the static ConstantsFactory is already set because static
        /// initialisers run before any instance field initialiser.
        /// </summary>
        private readonly int retryLimit = ConstantsFactory.GetConstants().DATABASE_RETRY_COUNT;
        /// <summary>
        /// Passed to Thread.Sleep, so it is in milliseconds.
        /// </summary>
        private readonly int retryDelay = ConstantsFactory.GetConstants().DATABASE_RETRY_DELAY;
        #endregion private variable declarations

        #region readonly variable declarations

        static readonly IConstantsFactory ConstantsFactory = new CConstantsFactory();

        protected string c = CurrentAsm.fiw(158753);

        #endregion readonly variable declarations

        #region Properties

        internal static string g1
        {
            get { return hcan; }
        }

        /// <summary>
        /// Returns the same field as EngineID, which is fixed at 1 unless something reassigns hhci.
        /// </summary>
        internal static int x2
        {
            get { return hhci; }
        }

        internal static string y3
        {
            get { return hhk; }
        }

        internal static string z4
        {
            get { return hhs; }
        }

        /// <summary>
        /// Returns the same hcan field as g1, just as PackageId and ClientSecretKey mirror y3 and
        /// z4.
        /// </summary>
        internal static string AssessmentQueryName
        {
            get { return hcan; }
        }

        internal static int EngineID
        {
            get { return hhci; }
        }

        internal static string PackageId
        {
            get { return hhk; }
        }

        internal static string ClientSecretKey
        {
            get { return hhs; }
        }

        public static string ENABLE_SCREEN_CAPTURING_SECURE_STRING
        {
            get { return scss; }
        }

        #endregion Properties

        #region Constructors

        protected DataBase(ILogger logger)
        {
            _logger = logger;
        }

        #endregion Constructors

        #region Dispose

        /// <summary>
        /// Closes the connection only when it is not already closed, so a second call does nothing
        /// more.
        /// </summary>
        public void Dispose()
        {
            if (_conn != null && _conn.State != ConnectionState.Closed)
                _conn.Close();
        }

        #endregion Dispose

        #region Initialisation

        /// <summary>
        /// Any exception from creating Encryption or from InitialiseDb is logged as critical and
        /// swallowed, so the caller carries on even if setup failed.
        /// </summary>
        protected void Initialise()
        {
            try
            {
                _encryption = new Encryption();

                InitialiseDb(string.Empty);
            }
            catch (Exception ex)
            {
                string exMessage = ex.Message;
                // The inner message is appended directly after the outer one, with no separator.
                if (ex.InnerException != null)
                    exMessage += ex.InnerException.Message;

                _logger.LogCriticalError(CurrentAsm.fiw(158729) + exMessage, CurrentAsm.fiw(159716), CurrentAsm.fiw(159739), ItemResponse.eta(896));
            }
        }

        protected abstract void InitialiseDb(string suffix);

        #endregion Initialisation

        #region Protected methods

        /// <summary>
        /// Returns the connection's last inserted row id cast to int when at least one row changed,
        /// otherwise -1; e.g. an insert of one row given id 42 returns 42, while an update matching
        /// no rows returns -1.
        /// </summary>
        protected int CallSqlCommand(SQLiteCommand myCommand, EErrorCodes errorCodeOnError = EErrorCodes.NULL_VALUE)
        {
            long result;
            // The using disposes the caller's command when this method returns or throws, so a
            // command cannot be reused after one call.
            lock (_threadLocker)
            using (myCommand)
            {
                // With retryLimit 3, attempts 0 and 1 log, sleep and retry, and attempt 2 throws;
                // if retryLimit is 0 or less no attempt runs and -1 is returned.
                for (var i = 0; i < retryLimit; i++)
                {
                    /*
                     * https://stackoverflow.com/questions/35306647/is-connection-close-needed-in-entity-framework
                     */
                    try
                    {
                        if (_conn.State == ConnectionState.Closed)
                            _conn.Open();

                        myCommand.Connection = _conn;
                        if (myCommand.ExecuteNonQuery() != 0)
                        {
                            result = _conn.LastInsertRowId;              // Primary key may not be compatible int or bigInt.
                        }
                        else
                        {
                            result = 0;
                        }
                        return result != 0 ? (int)result : -1;
                    }
                    catch (SQLiteException ex)
                    {
                        if (i >= retryLimit - 1)
                        {
                            _logger.LogCriticalError(string.Format(CurrentAsm.fiw(159669), retryLimit), CurrentAsm.fiw(159612), CurrentAsm.fiw(159567), ItemResponse.eta(19));
                            // NULL_VALUE is the default, meaning rethrow the original SQLite
                            // exception; any other code is wrapped in CCoreException instead.
                            if (errorCodeOnError == EErrorCodes.NULL_VALUE)
                            {
                                throw;
                            }
                            else
                            {
                                throw new CCoreException(errorCodeOnError);
                            }
                        }
                        else
                        {
                            _logger.LogEvent(string.Format(CurrentAsm.fiw(159497), i), CurrentAsm.fiw(159612), CurrentAsm.fiw(159567), ItemResponse.eta(143));
                            Thread.Sleep(retryDelay);
                        }
                        var message = ex.Message;
                        if (ex.InnerException != null) message += ex.InnerException.Message;

                        _logger.LogError(
                        message, CurrentAsm.fiw(159612), CurrentAsm.fiw(159567), ItemResponse.eta(362));
                        // Closing here makes the next attempt reopen the connection from scratch.
                        _conn.Close();
                    }
                }
            }

            return -1;
        }

        protected DataTable CallSqlCommandDataTable(SQLiteCommand myCommand, EErrorCodes errorCodeOnError = EErrorCodes.NULL_VALUE)
        {
            // Created outside the loop so the same table is returned after a successful attempt,
            // or empty if no attempt ran.
            var table = new DataTable();

            lock (_threadLocker)
            using (myCommand)
            {
                for (var i = 0; i < retryLimit; i++)
                {
                    SQLiteDataReader reader = null;

                    /*
                     * https://stackoverflow.com/questions/35306647/is-connection-close-needed-in-entity-framework
                     */
                    try
                    {
                        if (_conn.State == ConnectionState.Closed)
                            _conn.Open();

                        myCommand.Connection = _conn;
                        reader = myCommand.ExecuteReader();
                        table.Load(reader);
                        // Leaves the retry loop after the first successful load; the finally block
                        // still closes the reader.
                        break;
                    }
                    catch (SQLiteException ex)
                    {
                        if (i >= retryLimit - 1)
                        {
                            _logger.LogCriticalError(string.Format(CurrentAsm.fiw(159506), retryLimit), CurrentAsm.fiw(159453), CurrentAsm.fiw(159397), ItemResponse.eta(106));
                            if (errorCodeOnError == EErrorCodes.NULL_VALUE)
                            {
                                throw;
                            }
                            else
                            {
                                throw new CCoreException(errorCodeOnError);
                            }
                        }
                        else
                        {
                            _logger.LogEvent(string.Format(CurrentAsm.fiw(159359), i), CurrentAsm.fiw(159453), CurrentAsm.fiw(159397), ItemResponse.eta(290));
                            Thread.Sleep(retryDelay);
                        }

                        var message = ex.Message;
                        if (ex.InnerException != null) message += ex.InnerException.Message;

                        _logger.LogError(message, CurrentAsm.fiw(159453), CurrentAsm.fiw(159397), ItemResponse.eta(770));
                        _conn.Close();
                    }
                    finally
                    {
                        // Runs on success and failure alike, so each attempt's reader is released
                        // before the next attempt or return.
                        if (reader != null)
                        {
                            reader.Close();
                            reader.Dispose();
                        }
                    }
                }
            }

            return table;
        }

        protected string CallSqlCommandSingleString(SQLiteCommand myCommand, EErrorCodes errorCodeOnError = EErrorCodes.NULL_VALUE)
        {
            return ExecuteSqlCommand(myCommand, errorCodeOnError);
        }

        protected int CallSqlCommandInt(SQLiteCommand myCommand, EErrorCodes errorCodeOnError = EErrorCodes.NULL_VALUE)
        {
            string result = ExecuteSqlCommand(myCommand, errorCodeOnError);

            // TryParse sets myInt to 0 when the text is not a number, so -1 comes back only when
            // the query gave no rows; a NULL column yields an empty string and thus 0.
            var int32Str = result;
            int myInt = -1;
            if (int32Str != null) 
                Int32.TryParse(int32Str, out myInt);
            return myInt;
        }

        /// <summary>
        /// Shares the lock, using, retry and error-code rules of the other helpers, but returns
        /// text rather than a table.
        /// </summary>
        private string ExecuteSqlCommand(SQLiteCommand myCommand, EErrorCodes errorCodeOnError = EErrorCodes.NULL_VALUE)
        {
            string result = null;
            lock (_threadLocker)
            using (myCommand)
            {
                for (var i = 0; i < retryLimit; i++)
                {
                    SQLiteDataReader reader = null;

                    /*
                     * https://stackoverflow.com/questions/35306647/is-connection-close-needed-in-entity-framework
                     */
                    try
                    {
                        if (_conn.State == ConnectionState.Closed)
                            _conn.Open();

                        myCommand.Connection = _conn;
                        // SequentialAccess fits here because only column 0 of each row is read, in
                        // order.
                        reader = myCommand.ExecuteReader(CommandBehavior.SequentialAccess);
                        // Every row is read and each overwrites result, so a query returning "a"
                        // then "b" yields "b"; no rows leaves null.
                        while (reader.Read())
                        {
                            result = reader[0].ToString();
                        }
                        break;
                    }
                    catch (SQLiteException ex)
                    {
                        if (i >= retryLimit - 1)
                        {
                            _logger.LogCriticalError(string.Format(CurrentAsm.fiw(159304), retryLimit), CurrentAsm.fiw(159283), CurrentAsm.fiw(159259), ItemResponse.eta(426));
                            if (errorCodeOnError == EErrorCodes.NULL_VALUE)
                            {
                                throw;
                            }
                            else
                            {
                                throw new CCoreException(errorCodeOnError);
                            }
                        }
                        else
                        {
                            _logger.LogEvent(string.Format(CurrentAsm.fiw(158165), i), CurrentAsm.fiw(159283), CurrentAsm.fiw(159259), ItemResponse.eta(237));
                            Thread.Sleep(retryDelay);
                        }

                        var message = ex.Message;
                        if (ex.InnerException != null) message += ex.InnerException.Message;

                        _logger.LogError(message, CurrentAsm.fiw(159283), CurrentAsm.fiw(159259), ItemResponse.eta(328));
                        _conn.Close();
                    }
                    finally
                    {
                        if (reader != null)
                        {
                            reader.Close();
                            reader.Dispose();
                        }
                    }
                }
            }

            return result;
        }

        #endregion Protected methods
    }
}
