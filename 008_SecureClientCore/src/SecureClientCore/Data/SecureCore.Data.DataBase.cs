/*
 * Provides an abstract SQLite access layer where a derived class supplies InitialiseDb and runs
 * statements through the protected CallSqlCommand helpers; those helpers use _conn, so it must be
 * assigned before any of them is called. Construction stores the logger, Initialise creates the
 * Encryption instance and then calls InitialiseDb with an empty suffix, and Dispose closes the
 * connection if it is open. Each helper takes the one static lock, opens the connection when it is
 * closed and runs the command. On SQLiteException it retries up to the configured count, with a
 * delay and a connection close between tries, and it disposes the command whatever the outcome.
 * The static constructor sets the lock, the constants factory and the values returned by the
 * static properties.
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
        private static readonly IConstantsFactory ConstantsFactory;
        /// <summary>
        /// Instance initialisers run after the static constructor, so ConstantsFactory is already
        /// assigned here; the retry count and the delay, in milliseconds as passed to Thread.Sleep,
        /// are read once per instance.
        /// </summary>
        private readonly int retryLimit = ConstantsFactory.GetConstants().DATABASE_RETRY_COUNT;
        private readonly int retryDelay = ConstantsFactory.GetConstants().DATABASE_RETRY_DELAY;
        /// <summary>
        /// Static, so one lock serialises every helper call across all DataBase instances, even
        /// those holding different connections.
        /// </summary>
        protected static readonly object _threadLocker;
        protected static string hcan;
        protected static int hhci;
        protected static string hhk;
        protected static string hhs;

        protected static string scss;
        protected SQLiteConnection _conn;
        protected string _connectionString = string.Empty;
        protected SecureClient.Common.ILogger _logger;
        protected string c = mz.btt(131620);
        protected Encryption _encryption;

        /// <summary>
        /// These accessors and ENABLE_SCREEN_CAPTURING_SECURE_STRING only return the static fields
        /// set in the static constructor; because those fields are protected and not readonly, a
        /// derived class can change what they return.
        /// </summary>
        internal static string g1 => hcan;

        internal static int x2 => hhci;

        internal static string y3 => hhk;

        internal static string z4 => hhs;

        public static string ENABLE_SCREEN_CAPTURING_SECURE_STRING => scss;

        protected DataBase(SecureClient.Common.ILogger logger) => _logger = logger;

        /// <summary>
        /// Closes the connection only when it exists and is not already closed, so a second call
        /// does nothing.
        /// </summary>
        public void Dispose()
        {
            if (_conn == null)
            {
                return;
            }

            if (_conn.State == ConnectionState.Closed)
            {
                return;
            }

            _conn.Close();
        }

        /// <summary>
        /// Exceptions from creating Encryption or from InitialiseDb are logged as critical, with
        /// the inner exception's message appended, and are not rethrown, so the method returns
        /// normally after a failed setup.
        /// </summary>
        protected void Initialise()
        {
            try
            {
                _encryption = new Encryption();
                InitialiseDb(string.Empty);
            }
            catch (Exception exception)
            {
                var str = exception.Message;
                if (exception.InnerException != null)
                {
                    str += exception.InnerException.Message;
                }

                _logger.LogCriticalError(mz.btt(131644) + str, mz.btt(131809), mz.btt(131818), nc.btx(77));
            }
        }

        protected abstract void InitialiseDb(string suffix);

        /// <summary>
        /// Runs the command with ExecuteScalar, discarding its value, and returns
        /// _conn.LastInsertRowId cast to int, or -1 when that id is 0. For example, an INSERT that
        /// creates row 42 returns 42, while a statement on a connection that has never inserted
        /// returns -1. Row ids above int.MaxValue keep only their low 32 bits after the cast.
        /// </summary>
        protected int CallSqlCommand(SQLiteCommand myCommand, EErrorCodes errorCodeOnError = EErrorCodes.NULL_VALUE)
        {
            var num1 = -1L;
            lock (_threadLocker)
            {
                try
                {
                    // Retry rule shared by all three helpers: with retryLimit 3, failures at index
                    // 0 and 1 are logged and followed by a sleep and a close; a failure at index 2
                    // logs a critical error and throws. Only SQLiteException is retried, and any
                    // other exception propagates at once.
                    for (var index = 0; index < retryLimit; ++index)
                    {
                        try
                        {
                            if (_conn.State == ConnectionState.Closed)
                            {
                                _conn.Open();
                            }

                            myCommand.Connection = _conn;
                            myCommand.ExecuteScalar();
                            num1 = _conn.LastInsertRowId;
                            if (num1 != 0L)
                            {
                                return (int) num1;
                            }

                            return -1;
                        }
                        catch (SQLiteException ex)
                        {
                            if (index + 1 >= retryLimit)
                            {
                                _logger.LogCriticalError(string.Format(mz.btt(131760), retryLimit), mz.btt(132457), mz.btt(132470), nc.btx(224));
                                // The default NULL_VALUE rethrows the original SQLiteException
                                // with its stack, while any other code is thrown as a
                                // CCoreException carrying that code.
                                if (errorCodeOnError == EErrorCodes.NULL_VALUE)
                                {
                                    throw;
                                }

                                throw new CCoreException(errorCodeOnError);
                            }

                            _logger.LogEvent(string.Format(mz.btt(132412), index), mz.btt(132457), mz.btt(132470), nc.btx(238));
                            Thread.Sleep(retryDelay);
                            // Closing here makes the Closed check on the next iteration reopen the
                            // connection.
                            _conn.Close();
                            var str = ex.Message;
                            if (ex.InnerException != null)
                            {
                                str += ex.InnerException.Message;
                            }

                            _logger.LogError(str, mz.btt(132457), mz.btt(132470), nc.btx(187));
                        }
                    }
                }
                finally
                {
                    // Runs after a return, a throw or the loop ending, so the caller must not
                    // reuse the command after this call.
                    if (myCommand != null)
                        myCommand.Dispose();
                }
            }

            // Reached only when retryLimit is zero or less, since otherwise every iteration
            // returns, retries, or throws on its last failure.
            return -1;
        }

        /// <summary>
        /// Loads every row from ExecuteReader into one DataTable that is reused across retries;
        /// when retryLimit is zero or less the loop never runs and an empty table is returned.
        /// </summary>
        protected DataTable CallSqlCommandDataTable(SQLiteCommand myCommand, EErrorCodes errorCodeOnError = EErrorCodes.NULL_VALUE)
        {
            var dataTable = new DataTable();
            lock (_threadLocker)
            {
                try
                {
                    for (var index1 = 0; index1 < retryLimit; ++index1)
                    {
                        SQLiteDataReader sqLiteDataReader = null;
                        try
                        {
                            if (_conn.State == ConnectionState.Closed)
                            {
                                _conn.Open();
                            }

                            myCommand.Connection = _conn;
                            sqLiteDataReader = myCommand.ExecuteReader();
                            dataTable.Load(sqLiteDataReader);
                            sqLiteDataReader.Close();
                            // Leaves the retry loop after the first successful load; the finally
                            // below still closes and disposes the reader.
                            break;
                        }
                        catch (SQLiteException ex)
                        {
                            if (index1 + 1 >= retryLimit)
                            {
                                _logger.LogCriticalError(string.Format(mz.btt(132563), retryLimit), mz.btt(132488), mz.btt(132512), nc.btx(761));
                                if (errorCodeOnError == EErrorCodes.NULL_VALUE)
                                {
                                    throw;
                                }

                                throw new CCoreException(errorCodeOnError);
                            }

                            _logger.LogEvent(string.Format(mz.btt(132198), index1), mz.btt(132488), mz.btt(132512), nc.btx(812));
                            Thread.Sleep(retryDelay);
                            _conn.Close();
                            var str2 = ex.Message;
                            if (ex.InnerException != null)
                            {
                                str2 += ex.InnerException.Message;
                            }

                            _logger.LogError(str2, mz.btt(132488), mz.btt(132512), nc.btx(639));
                        }
                        finally
                        {
                            if (sqLiteDataReader != null)
                            {
                                sqLiteDataReader.Close();
                                sqLiteDataReader.Dispose();
                            }
                        }
                    }
                }
                finally
                {
                    if (myCommand != null)
                        myCommand.Dispose();
                }
            }

            return dataTable;
        }

        /// <summary>
        /// Returns null when the query yields no row, and an empty string when the first column is
        /// SQL NULL.
        /// </summary>
        protected string CallSqlCommandSingleString(SQLiteCommand myCommand, EErrorCodes errorCodeOnError = EErrorCodes.NULL_VALUE) => CallSqlCommandSingleRow(myCommand, errorCodeOnError);

        /// <summary>
        /// Maps the text result to an int: no row gives -1, an empty or unparsable value gives 0
        /// because int.TryParse sets result to 0 on failure, and "17" gives 17.
        /// </summary>
        protected int CallSqlCommandInt(SQLiteCommand myCommand, EErrorCodes errorCodeOnError = EErrorCodes.NULL_VALUE)
        {
            var result = -1;
            var s = CallSqlCommandSingleRow(myCommand, errorCodeOnError);
            if (s != null)
            {
                int.TryParse(s, out result);
            }

            return result;
        }

        /// <summary>
        /// Reads column 0 with CommandBehavior.SingleRow, and the while loop keeps the last value
        /// read. DBNull.ToString() yields an empty string, so null comes back only when no row is
        /// read or when retryLimit is zero or less.
        /// </summary>
        private string CallSqlCommandSingleRow(SQLiteCommand myCommand, EErrorCodes errorCodeOnError = EErrorCodes.NULL_VALUE)
        {
            var result1 = string.Empty;
            string result2 = null;
            lock (_threadLocker)
            {
                try
                {
                    for (var index = 0; index < retryLimit; ++index)
                    {
                        SQLiteDataReader sqLiteDataReader = null;
                        try
                        {
                            if (_conn.State == ConnectionState.Closed)
                            {
                                _conn.Open();
                            }

                            myCommand.Connection = _conn;
                            sqLiteDataReader = myCommand.ExecuteReader(CommandBehavior.SingleRow);
                            while (sqLiteDataReader.Read())
                            {
                                result2 = sqLiteDataReader[0].ToString();
                            }

                            break;
                        }
                        catch (SQLiteException e1)
                        {
                            if (index + 1 >= retryLimit)
                            {
                                _logger.LogCriticalError(string.Format(mz.btt(132221), retryLimit), mz.btt(132146), mz.btt(132298), nc.btx(280));
                                if (errorCodeOnError == EErrorCodes.NULL_VALUE)
                                {
                                    throw;
                                }

                                throw new CCoreException(errorCodeOnError);
                            }

                            _logger.LogEvent(string.Format(mz.btt(132240), index), mz.btt(132146), mz.btt(132298), nc.btx(16));
                            Thread.Sleep(retryDelay);
                            _conn.Close();
                            // result1 only carries the error text for logging and is never
                            // returned.
                            result1 = e1.Message;
                            if (e1.InnerException != null)
                            {
                                result1 += e1.InnerException.Message;
                            }

                            _logger.LogError(result1, mz.btt(132146), mz.btt(132298), nc.btx(1049));
                        }
                        finally
                        {
                            if (sqLiteDataReader != null)
                            {
                                sqLiteDataReader.Close();
                                sqLiteDataReader.Dispose();
                            }
                        }
                    }
                }
                finally
                {
                    myCommand?.Dispose();
                }
            }

            return result2;
        }

        /// <summary>
        /// Runs once before any instance exists, so the lock and ConstantsFactory are ready before
        /// the instance field initialisers read the retry constants.
        /// </summary>
        static DataBase()
        {
            _threadLocker = new object();
            ConstantsFactory = new CConstantsFactory();
            scss = mz.btt(132284);
            hcan = mz.btt(132263);
            hhci = nc.btx(0);
            hhk = mz.btt(132959);
            hhs = mz.btt(132894);
        }
    }
}
