/*
 * Runs the client's SQLite queries for exam state, exam lists, wiping and configuration values,
 * and chooses which database the connection points at. Each query method builds a SQLiteCommand
 * from a DataScripts text and binds parameters whose names come from ProtectedStrings. It then
 * hands the command and an error code to an inherited helper: CallSqlCommand,
 * CallSqlCommandDataTable, CallSqlCommandInt or CallSqlCommandSingleString. In unified client
 * mode, GetListOfDatabasesSuffixes derives suffixes from subdirectory names and
 * ChangeToPointAtSuffix switches to one of them. Outside that mode both work only with the empty
 * suffix. Single configuration values are read through getConfigurationValue and written through
 * setConfigurationValue, differing only in the name bound.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Globalization;
using System.IO;
using SecureClient.Common;
using Surpass.Common.Hashing;
using SecureClientCore.Enums;
using SecureClientCore.Logging;
using SecureClientCore.Properties;
using SecureClientCore.Sync;
using SecureClientCore.Utility;

namespace SecureClientCore.Data
{
    /// <summary>
    /// This Class implements IData - That is the methods are all queries tailored for our database.
    /// if the database is modified / Scripts chnaged then this class would need changing as well.
    /// </summary>
    /// <status>Refactoring</status>
    public partial class DataBaseQueries : DataBase, IData, IDisposable
    {

        private const string NameParameter = "@name";
        private const string ValueParameter = "@value";
        private const string DescriptionParameter = "@description";
        private const string TypeParameter = "@type";
        private const string DistributionMethodParameterValue = "DISTRIBUTION_METHOD";
        private static DataBaseQueries _instance;
        private bool _disposed;

        /// <summary>
        /// Assigns StructureLock before Initialise runs, so the lock object already exists during
        /// initialisation; the logger passed to the base class is the one the catch blocks below
        /// write to.
        /// </summary>
        public DataBaseQueries(ILogger aLogger) : base(aLogger)
        {
            StructureLock = new object();
            Initialise();
        }
        /// <summary>
        /// Uses the shared Logger instance, which is the constructor GetInstance relies on.
        /// </summary>
        public DataBaseQueries() : this(Logger.GetInstance())
        {
        }

        /// <summary>
        /// These readonly fields resolve the configuration names once per instance; the three key
        /// and password getters bind them as the value of the name parameter.
        /// </summary>
        private readonly string StandardEncryptionKeyParameterValue = ProtectedStrings.Get(158461);
        private readonly string AdvancedEncryptionKeyParameterValue = ProtectedStrings.Get(158405);
        private readonly string PasswordToProtectOfficeDocumentsParameterValue = ProtectedStrings.Get(158381);

        public object StructureLock { get; set; }

        /// <summary>
        /// Builds the shared instance with the default logger on the first call and returns that
        /// same object on every later call.
        /// </summary>
        public static DataBaseQueries GetInstance() => _instance ?? (_instance = new DataBaseQueries());

        /// <summary>
        /// Outside unified client mode the suffix is forced to empty, so a caller's suffix is
        /// ignored and InitialiseDb gets "". CleanConnection runs only for a non-empty suffix, so
        /// in unified mode an empty suffix also skips it.
        /// </summary>
        public void ChangeToPointAtSuffix(string suffix)
        {
            if (!ConstantsFactory.GetConstants().UNIFIED_CLIENT_MODE)
            {
                suffix = string.Empty;
            }

            if (suffix != string.Empty)
            {
                CleanConnection(suffix);
            }
            InitialiseDb(suffix);
        }


        /// <summary>
        /// Changes the connection string to the config entry option and skips the unified client mode check
        /// </summary>
        /// <remarks>Needed for Generic RandomTokenAuthentication Feature</remarks>
        public void ChangeToPointAtSuffixIgnoreUnifiedClientMode(string suffix)
        {
            // Unlike ChangeToPointAtSuffix, CleanConnection runs here for every suffix, including
            // an empty one.
            CleanConnection(suffix);
            InitialiseDb(suffix);
        }

        public List<string> GetListOfDatabasesSuffixes()
        {
            var toReturn = new List<string>();

            // Returning a single empty suffix outside unified mode matches ChangeToPointAtSuffix,
            // which forces the empty suffix in that mode.
            if (!ConstantsFactory.GetConstants().UNIFIED_CLIENT_MODE)
            {
                toReturn.Add(string.Empty);
                return toReturn;
            }

            try
            {
                var baseDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ProtectedStrings.Get(158342));
                var exams   = new DirectoryInfo(baseDir);
                if (!exams.Exists)
                {
                    // Creating the directory when it is missing lets GetDirectories below succeed
                    // and return an empty array on a fresh install.
                    exams.Create();
                }

                var courseDirectories = Directory.GetDirectories(baseDir);
                for (var x = 0; x < courseDirectories.Length; x++)
                {
                    var dir = courseDirectories[x];
                    // Keeps the text after the last occurrence of the separator character; if that
                    // character is absent, LastIndexOf gives -1, adding 1 gives 0, and the whole
                    // path becomes the suffix.
                    var positionOfLastSlash = dir.LastIndexOf((char)ProtectedNumbers.Get(0x42)) + 1;
                    var suffix = dir.Substring(positionOfLastSlash);
                    toReturn.Add(suffix);
                }
            }
            catch (Exception e)
            {
                // After an exception the suffixes gathered before the failure are still returned,
                // so the list can be partial rather than empty.
                _logger.LogCriticalError(ProtectedStrings.Get(158367) + e.Message, ProtectedStrings.Get(158281), ProtectedStrings.Get(158252), 0x1a6);
            }

            return toReturn;
        }

        public void SetExamState(string keyCode, int newState)
        {
            var cmd = new SQLiteCommand {CommandText = DataScripts.updateExamStateValue};
            var kcParam = new SQLiteParameter(ProtectedStrings.Get(161268), DbType.String) {Value = keyCode};
            var esParam = new SQLiteParameter(ProtectedStrings.Get(161249), DbType.Int32) {Value = newState};
            cmd.Parameters.Add(esParam);
            cmd.Parameters.Add(kcParam);
            CallSqlCommand(cmd, EErrorCodes.NULL_VALUE);
        }

        public void SetExamDeliveryPlatform(string keycode, int deliveryPlatform)
        {
            var cmd = new SQLiteCommand {CommandText = DataScripts.setExamDeliveryPlatform};
            var kcParam = new SQLiteParameter(ProtectedStrings.Get(161229), DbType.String) {Value = keycode};
            var dpParam = new SQLiteParameter(ProtectedStrings.Get(161218), DbType.Int32) {Value = deliveryPlatform};
            cmd.Parameters.Add(dpParam);
            cmd.Parameters.Add(kcParam);
            CallSqlCommand(cmd, EErrorCodes.NULL_VALUE);
        }

        /// <summary>
        /// Empties five tables in a fixed order (exam, users, key code items, exam session
        /// documents, item content) and then deletes the cache directory under the application base
        /// directory.
        /// </summary>
        public void Wipe()
        {
            SQLiteCommand cmd;

            // Exam Session
            cmd = new SQLiteCommand {CommandText = DataScripts.wipeExamTable};
            CallSqlCommand(cmd, EErrorCodes.NULL_VALUE);

            // User Session
            cmd = new SQLiteCommand {CommandText = DataScripts.wipeUsers};
            CallSqlCommand(cmd, EErrorCodes.NULL_VALUE);

            // Exam Download
            cmd = new SQLiteCommand {CommandText = DataScripts.wipeKeyCodeItemsTable};
            CallSqlCommand(cmd, EErrorCodes.NULL_VALUE);

            // Exam Session Document
            cmd = new SQLiteCommand {CommandText = DataScripts.wipeExamSessionDocumentTable};
            CallSqlCommand(cmd, EErrorCodes.NULL_VALUE);

            // Item Content
            cmd = new SQLiteCommand {CommandText = DataScripts.wipeItemContentTable};
            CallSqlCommand(cmd, EErrorCodes.NULL_VALUE);

            // Caches
            var cacheDirectory = new DirectoryInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory,
                ProtectedStrings.Get(161232)));
            // The directory delete is recursive and retried. With retryAttempts starting at 31 it
            // stops after 32 failed attempts, the last of them when the counter is 0. Each failure
            // is logged and followed by a 93 ms sleep, so it gives up after about three seconds.
            if (cacheDirectory.Exists)
            {
                var fileDeleted = false;
                var retryAttempts = 0x1f;
                while (!fileDeleted)
                {
                    try
                    {
                        cacheDirectory.Delete(true);
                        fileDeleted = true;
                    }
                    catch (Exception e)
                    {
                        Logger.GetInstance().LogException(e, ProtectedStrings.Get(161193), ProtectedStrings.Get(161186), 0x39e);
                        if (retryAttempts == 0)
                            fileDeleted = true;
                        System.Threading.Thread.Sleep(0x5d);
                        retryAttempts--;
                    }
                }
            }
        }

        public DataTable GetExamsForDeletion()
        {
            var cmd = new SQLiteCommand {CommandText = DataScripts.getExamsForDeletion};
            // DateTime.Today carries only today's date at midnight, so the comparison in
            // getExamsForDeletion ignores the time of day.
            var sacsEndDateParameter = new SQLiteParameter(ProtectedStrings.Get(161143), DbType.DateTime) {Value = DateTime.Today};
            cmd.Parameters.Add(sacsEndDateParameter);
            return CallSqlCommandDataTable(cmd, EErrorCodes.NULL_VALUE);
        }

        public DataTable GetAllExamsThatAreNotDownloaded()
        {
            var command = new SQLiteCommand
            {
                CommandText = DataScripts.getAllExmasThatAreNotDownloaded
            };
            return CallSqlCommandDataTable(command, EErrorCodes.NULL_VALUE);
        }

        public DataTable GetExamsOfState(int examState)
        {
            var cmd = new SQLiteCommand {CommandText = DataScripts.getExamsOfState};
            var kcParam = new SQLiteParameter(ProtectedStrings.Get(161098), DbType.Int32) {Value = examState};
            cmd.Parameters.Add(kcParam);
            var toReturn = new DataTable();

            // A query failure is logged and an empty table is returned, so callers see "no exams"
            // rather than an exception.
            try
            {
                toReturn = CallSqlCommandDataTable(cmd, EErrorCodes.NULL_VALUE);
            }
            catch (Exception e)
            {
                toReturn = new DataTable();
                _logger.LogCriticalError(ProtectedStrings.Get(161089) + e.Message, ProtectedStrings.Get(161077), ProtectedStrings.Get(161029), 0x47c);
            }

            return toReturn;
        }

        /// <summary>
        /// Queries the database for all the exam codes of the exams that are 30 days after their end date
        /// </summary>
        /// <returns>List of type string of the retreived exam codes</returns>
        public List<string> GetExpiredExams()
        {
            var toReturn = new List<string>();
            // The cut-off bound to getExpiredExams is the current moment plus 30 days.
            var thirtyDaysInTheFuture = DateTime.Now.AddDays(0x1e);
            var cmd = new SQLiteCommand {CommandText = DataScripts.getExpiredExams};
            var endDateParameter = new SQLiteParameter(ProtectedStrings.Get(160982), DbType.DateTime) {Value = thirtyDaysInTheFuture};
            cmd.Parameters.Add(endDateParameter);
            var dataResult = new DataTable();

            try
            {
                dataResult = CallSqlCommandDataTable(cmd, EErrorCodes.NULL_VALUE);
            }
            catch (Exception e)
            {
                // As in GetExamsOfState, a failed query is logged and leaves an empty table, so
                // the method returns an empty list.
                dataResult = new DataTable();
                _logger.LogCriticalError(ProtectedStrings.Get(160935) + e.Message, ProtectedStrings.Get(160925), ProtectedStrings.Get(160877), 0x23);
            }


            // Only exams in the Submitted or Voided state pass the filter below, whatever other
            // rows the query returns.
            var statesThatCanBeDeleteByThirtyDayCheck = new List<int>
            {
                (int)EExamStates.Exam_Submitted,
                (int)EExamStates.Exam_Voided
            };

            if (dataResult.Rows.Count >= 1)
            {
                foreach (DataRow rows in dataResult.Rows)
                {

                    var ecValue = rows[ProtectedStrings.Get(160830)].ToString();
                    if (!string.IsNullOrEmpty(ecValue))
                    {

                        // The state column is parsed with the current culture outside the try
                        // block, so a value that is not an integer throws out of this method to
                        // the caller.
                        var stateValue = int.Parse(rows[ProtectedStrings.Get(160822)].ToString(), CultureInfo.CurrentCulture);
                        if (statesThatCanBeDeleteByThirtyDayCheck.IndexOf(stateValue) != -1)
                        {
                            // A row with an empty or missing exam code is skipped even when its
                            // state qualifies.
                            toReturn.Add(ecValue);
                        }
                    }
                }
            }
            return toReturn;
        }

        public DataTable GetConfigurations()
        {
            using (var cmd = new SQLiteCommand(DataScripts.getConfigurations))
            {
                return CallSqlCommandDataTable(cmd, EErrorCodes.NULL_VALUE);
            }
        }

        public DistributionMethod GetDistributionMethod()
        {
            using (var cmd = new SQLiteCommand(DataScripts.getConfigurationValue))
            {
                cmd.Parameters.Add(new SQLiteParameter(ProtectedStrings.Get(160780), DbType.String)
                {
                    Value = ProtectedStrings.Get(160774)
                });
                // The integer from the configuration table is cast straight to DistributionMethod
                // without checking that it names a defined member.
                return (DistributionMethod)CallSqlCommandInt(cmd, EErrorCodes.NULL_VALUE);
            }
        }

        public string GetStandardEncryptionKey()
        {
            using (var cmd = new SQLiteCommand(DataScripts.getConfigurationValue))
            {
                cmd.Parameters.Add(new SQLiteParameter(ProtectedStrings.Get(160786), DbType.String)
                {
                    Value = StandardEncryptionKeyParameterValue
                });
                // Like the two getters after it, this reuses getConfigurationValue and differs
                // only in the configuration name bound to the parameter.
                return CallSqlCommandSingleString(cmd, EErrorCodes.NULL_VALUE);
            }
        }

        public string GetAdvancedEncryptionKey()
        {
            using (var cmd = new SQLiteCommand(DataScripts.getConfigurationValue))
            {
                cmd.Parameters.Add(new SQLiteParameter(ProtectedStrings.Get(161772), DbType.String)
                {
                    Value = AdvancedEncryptionKeyParameterValue
                });
                return CallSqlCommandSingleString(cmd, EErrorCodes.NULL_VALUE);
            }
        }

        public string GetPasswordToProtectOfficeDocuments()
        {
            using (var cmd = new SQLiteCommand(DataScripts.getConfigurationValue))
            {
                cmd.Parameters.Add(new SQLiteParameter(ProtectedStrings.Get(161766), DbType.String)
                {
                    Value = PasswordToProtectOfficeDocumentsParameterValue
                });
                return CallSqlCommandSingleString(cmd, EErrorCodes.NULL_VALUE);
            }
        }

        public void SetDefaultDistributionMethod()
        {
            var distributionMethod = GetDistributionMethod();
            // Any method other than UNKNOWN is left as it is, so this writes the default only
            // once.
            if (distributionMethod != DistributionMethod.UNKNOWN)
            {
                return;
            }
            // Stores CLOUD as its numeric value, formatted with the invariant culture so the
            // stored digits do not depend on the machine's regional settings.
            var value = ((int)DistributionMethod.CLOUD).ToString(CultureInfo.InvariantCulture);
            SetDistributionMethod(value);
        }

        /// <summary>
        /// Writes the given value under a fixed configuration name through setConfigurationValue.
        /// The value is passed as text, so callers convert the enum to a string first, as
        /// SetDefaultDistributionMethod does. The helper's integer result is returned, with
        /// DATABASE_MESSED_UP as the error code.
        /// </summary>
        public int SetDistributionMethod(string value)
        {
            using (var cmd = new SQLiteCommand(DataScripts.setConfigurationValue))
            {
                cmd.Parameters.AddRange(new[]
                {
                    new SQLiteParameter(ProtectedStrings.Get(161760), DbType.String)
                    {
                        Value = ProtectedStrings.Get(161786)
                    },
                    new SQLiteParameter(ProtectedStrings.Get(161734), DbType.String)
                    {
                        Value = value
                    }
                });
                return CallSqlCommand(cmd, EErrorCodes.DATABASE_MESSED_UP);
            }
        }

        /// <summary>
        /// General form of SetDistributionMethod: the caller supplies both the configuration name
        /// and the value for the same setConfigurationValue script.
        /// </summary>
        public int SetConfigurationEntry(string name, string value)
        {
            using (var cmd = new SQLiteCommand(DataScripts.setConfigurationValue))
            {
                cmd.Parameters.AddRange(new[]
                {
                    new SQLiteParameter(ProtectedStrings.Get(161729), DbType.String)
                    {
                        Value = name
                    },
                    new SQLiteParameter(ProtectedStrings.Get(161755), DbType.String)
                    {
                        Value = value
                    }
                });
                return CallSqlCommand(cmd, EErrorCodes.DATABASE_MESSED_UP);
            }
        }
    }
}
