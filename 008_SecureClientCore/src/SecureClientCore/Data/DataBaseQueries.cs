/*
 * Runs the SQLite reads and writes for exams, users and configuration entries, and moves the
 * connection between per-exam database folders. Each query method builds a parameterised
 * SQLiteCommand from a DataScripts text and hands it to an inherited CallSqlCommand variant for
 * execution and error reporting. The suffix methods re-run the inherited database initialisation,
 * so later queries go to the chosen database. Configuration getters and setters share one
 * name/value script and differ only in the name they bind. Wipe clears five tables and then the
 * Resources folder beside the executable.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Globalization;
using System.IO;
using System.Linq;
using SecureClient.Common;
using SecureClientCore.Enums;
using SecureClientCore.Logging;
using SecureClientCore.Properties;
using SecureClientCore.Utility;

namespace SecureClientCore.Data
{
    public partial class DataBaseQueries : DataBase, IData, IDisposable
    {
        /// <summary>
        /// Named placeholders bound into the DataScripts commands; each must equal the placeholder
        /// text in the script it is used with, or SQLite leaves that value unbound.
        /// </summary>
        private const string NameParameter = "@name";
        private const string ValueParameter = "@value";
        private const string DescriptionParameter = "@description";
        private const string TypeParameter = "@type";
        /// <summary>
        /// Row names in the configuration table that the getters below look up through the shared
        /// getConfigurationValue script.
        /// </summary>
        private const string DistributionMethodParameterValue = "DISTRIBUTION_METHOD";
        private readonly string StandardEncryptionKeyParameterValue = "STANDARD_ENCRYPTION_KEY";
        private readonly string AdvancedEncryptionKeyParameterValue = "ADVANCED_ENCRYPTION_KEY";
        private readonly string PasswordToProtectOfficeDocumentsParameterValue = "PASSWORD_TO_PROTECT_OFFICE_DOCUMENTS";
        /// <summary>
        /// Built on the first GetInstance call with the default logger; every later call returns
        /// that same object.
        /// </summary>
        private static DataBaseQueries _instance;

        private bool _disposed;

        public DataBaseQueries(ILogger aLogger) : base(aLogger)
        {
            // Assigned before Initialise runs, so the lock object already exists once construction
            // finishes.
            StructureLock = new object();
            Initialise();
        }

        public DataBaseQueries() : this(Logging.Logger.GetInstance())
        {
        }

        public object StructureLock { get; set; }

        public static DataBaseQueries GetInstance()
        {
            return _instance ?? (_instance = new DataBaseQueries());
        }

        public void ChangeToPointAtSuffix(string suffix)
        {
            // Outside unified client mode any suffix is discarded, so the default database is
            // always used.
            if (!ConstantsFactory.GetConstants().UNIFIED_CLIENT_MODE)
            {
                suffix = string.Empty;
            }

            // Folder setup is skipped for the empty suffix, which refers to the default database
            // rather than a subfolder.
            if (suffix != string.Empty)
            {
                InitialiseDbFolders(suffix);
            }

            InitialiseDb(suffix);
        }

        public void ChangeToPointAtSuffixIgnoreUnifiedClientMode(string suffix)
        {
            // Unlike ChangeToPointAtSuffix, the suffix is used as given, even when empty or when
            // unified client mode is off.
            InitialiseDbFolders(suffix);
            InitialiseDb(suffix);
        }

        public List<string> GetListOfDatabasesSuffixes()
        {
            var databasesSuffixes = new List<string>();
            // Outside unified client mode the single entry is the empty suffix, matching what
            // ChangeToPointAtSuffix forces in that mode.
            if (!ConstantsFactory.GetConstants().UNIFIED_CLIENT_MODE)
            {
                databasesSuffixes.Add(string.Empty);
            }
            else
            {
                try
                {
                    var baseDirectory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Databases");
                    var directory = new DirectoryInfo(baseDirectory);
                    if (!directory.Exists)
                    {
                        // Creating a missing folder lets the listing below return an empty list
                        // rather than throw.
                        directory.Create();
                    }

                    var exams = Directory.GetDirectories(baseDirectory);
                    for (var j = 0; j < exams.Length; j++)
                    {
                        var dbPath = exams[j];
                        // The suffix is the text after the last backslash, for example a directory
                        // ending in "\Databases\Exam1" gives "Exam1"; with no backslash
                        // LastIndexOf gives -1, so the index is 0 and the whole path is kept.
                        var index = dbPath.LastIndexOf('\\') + 1;
                        var suffix = dbPath.Substring(index);
                        databasesSuffixes.Add(suffix);
                    }
                }
                catch (Exception e)
                {
                    // Any failure is logged and the suffixes gathered so far are still returned,
                    // so callers get a possibly partial list rather than an exception.
                    _logger.LogCriticalError($"Error while setting query current database - {e.Message}",
                        "PointDatabaseQueryAtSuffix",
                        FileLocations.DataBaseQueries, 271);
                }
            }

            return databasesSuffixes;
        }

        #region Set

        public void SetExamState(string keyCode, int newState)
        {
            // The key code selects the exam row and the new state value is stored as an integer.
            var command = new SQLiteCommand { CommandText = DataScripts.updateExamStateValue };

            var keyCodeParameter = new SQLiteParameter("@keycode", DbType.String);
            keyCodeParameter.Value = keyCode;
            command.Parameters.Add(keyCodeParameter);

            var examState = new SQLiteParameter("@examState", DbType.Int32);
            examState.Value = newState;
            command.Parameters.Add(examState);

            CallSqlCommand(command, EErrorCodes.NULL_VALUE);
        }
        
        public void SetExamDeliveryPlatform(string keycode, int deliveryPlatform)
        {
            // Same pattern as SetExamState: the key code selects the exam and the platform is
            // bound as an Int32.
            var command = new SQLiteCommand { CommandText = DataScripts.setExamDeliveryPlatform };
            var keyCodeParameter = new SQLiteParameter("@keycode", DbType.String);
            keyCodeParameter.Value = keycode;
            command.Parameters.Add(keyCodeParameter);

            var examState = new SQLiteParameter("@deliveryPlatform", DbType.Int32);
            examState.Value = deliveryPlatform;
            command.Parameters.Add(examState);

            CallSqlCommand(command, EErrorCodes.NULL_VALUE);
        }

        #endregion

        public void Wipe()
        {
            // Tables are cleared in this order: key code items, exam session documents, users,
            // item content, and finally the exam table.
            var command = new SQLiteCommand { CommandText = DataScripts.wipeKeyCodeItemsTable };
            CallSqlCommand(command, EErrorCodes.NULL_VALUE);

            command = new SQLiteCommand { CommandText = DataScripts.wipeExamSessionDocumentTable };
            CallSqlCommand(command, EErrorCodes.NULL_VALUE);

            command = new SQLiteCommand { CommandText = DataScripts.wipeUsers };
            CallSqlCommand(command, EErrorCodes.NULL_VALUE);

            command = new SQLiteCommand { CommandText = DataScripts.wipeItemContentTable };
            CallSqlCommand(command, EErrorCodes.NULL_VALUE);

            var iObject = new DirectoryInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources"));
            command = new SQLiteCommand { CommandText = DataScripts.wipeExamTable };
            CallSqlCommand(command, EErrorCodes.NULL_VALUE);

            // Stays true while deletion keeps failing; it is cleared on success or once the last
            // attempt has failed.
            var retry = true;
            if (iObject.Exists)
            {
                // Counting from 30 down to 0 allows up to 31 attempts, each failure followed by a
                // 100 ms pause, so the loop gives up after roughly three seconds.
                for (var i = 30; i >= 0; i--)
                {
                    try
                    {
                        // The recursive delete removes the Resources folder together with all
                        // files and subfolders inside it.
                        iObject.Delete(true);
                        
                        retry = false;
                    }
                    catch (Exception e)
                    {
                        Logger.GetInstance().LogException(e, nameof(Wipe), nameof(DataBaseQueries));
                        // On the last attempt the flag is cleared, so the loop ends after the
                        // pause and the folder is left in place without an exception.
                        if (i == 0)
                        {
                            retry = false;
                        }

                        System.Threading.Thread.Sleep(100);
                    }

                    if (retry)
                    {
                        continue;
                    }

                    break;
                }
            }
        }

        #region Get

        public DataTable GetExamsForDeletion()
        {
            var command = new SQLiteCommand { CommandText = DataScripts.getExamsForDeletion };

            // Only today's date is bound (DbType.Date); the script decides which exams count as
            // due for deletion relative to it.
            var today = new SQLiteParameter("@today", DbType.Date);
            today.Value = DateTime.Today;
            command.Parameters.Add(today);

            return CallSqlCommandDataTable(command, EErrorCodes.NULL_VALUE);
        }

        public DataTable GetAllExamsThatAreNotDownloaded()
        {
            var command = new SQLiteCommand { CommandText = DataScripts.getAllExmasThatAreNotDownloaded };

            return CallSqlCommandDataTable(command, EErrorCodes.NULL_VALUE);
        }

        public DataTable GetExamsOfState(int examState)
        {
            // The state is passed as an integer and compared by the script, so callers pass the
            // numeric value of an EExamState member.
            var command = new SQLiteCommand { CommandText = DataScripts.getExamsOfState };

            var state = new SQLiteParameter("@examState", DbType.Int32);
            state.Value = examState;
            command.Parameters.Add(state);

            DataTable dataTable;
            try
            {
                dataTable = CallSqlCommandDataTable(command, EErrorCodes.NULL_VALUE);
            }
            catch (Exception e)
            {
                // A failed query produces an empty table, so callers see "no exams" rather than an
                // exception.
                dataTable = new DataTable();
                _logger.LogCriticalError("Get Courses Request Failed: " + e.Message, nameof(GetExamsOfState), FileLocations.DataBaseQueries);
            }

            return dataTable;
        }

        public List<string> GetExpiredExams()
        {
            var today = DateTime.Now;
            // The cutoff lies fourteen days ahead; for example, calling on the 1st binds the 15th,
            // so exams expiring within the next two weeks are included.
            var expires = today.AddDays(14);

            var command = new SQLiteCommand { CommandText = DataScripts.getExpiredExams };
            var expired = new SQLiteParameter("@expires", DbType.Date);
            expired.Value = expires;
            command.Parameters.Add(expired);
            DataTable dataTable;
            try
            {
                dataTable = CallSqlCommandDataTable(command, EErrorCodes.NULL_VALUE);
            }
            catch (Exception e)
            {
                dataTable = new DataTable();
                _logger.LogCriticalError("Get Courses Request Failed: " + e.Message, nameof(GetExpiredExams),
                    FileLocations.DataBaseQueries);
            }

            var expiredExamsFolderNames = new List<string>();
            // An empty or failed result returns an empty list straight away.
            if (dataTable.Rows.Count < 1)
            {
                return expiredExamsFolderNames;
            }

            // only select exams that have not been collected
            var allowedStateIds = new List<int>()
                {(int) EExamState.DOWNLOADED_NOT_STARTED, (int) EExamState.STARTED_ONCE};

            foreach (DataRow result in dataTable.Rows)
            {
                // Rows whose folder name is null or empty are skipped whatever their state.
                var examFolderName = result["examFolderName"].ToString();
                if (!string.IsNullOrEmpty(examFolderName))
                {
                    // The state column is parsed from its string form; a value that is not an
                    // integer makes int.Parse throw, and this happens outside the try block above.
                    var currentExamStateId = int.Parse(result["currentExamStateId"].ToString(), CultureInfo.CurrentCulture);
                    // check exam state
                    if (allowedStateIds.IndexOf(currentExamStateId) != -1)
                    {
                        expiredExamsFolderNames.Add(examFolderName);
                    }
                }
            }

            return expiredExamsFolderNames;
        }

        public DataTable GetConfigurations()
        {
            var command = new SQLiteCommand(DataScripts.getConfigurations);

            // The using block disposes the command once the table has been read and returned.
            using (command)
            {
                return CallSqlCommandDataTable(command, (EErrorCodes)ERollbar.UNABLE_TO_OBTAIN_CONFIGURATION);
            }
        }

        public DistributionMethod GetDistributionMethod()
        {
            var command = new SQLiteCommand(DataScripts.getConfigurationValue);

            using (command)
            {
                command.Parameters.Add(new SQLiteParameter(NameParameter, DbType.String)
                {
                    Value = DistributionMethodParameterValue
                });

                // The integer from the configuration row is cast straight to DistributionMethod,
                // so a stored number with no matching member still passes through unchanged.
                return (DistributionMethod)CallSqlCommandInt(command, (EErrorCodes)ERollbar.UNABLE_TO_OBTAIN_CONFIGURATION);
            }
        }

        public string GetStandardEncryptionKey()
        {
            var command = new SQLiteCommand(DataScripts.getConfigurationValue);

            using (command)
            {
                command.Parameters.Add(new SQLiteParameter(NameParameter, DbType.String)
                {
                    Value = StandardEncryptionKeyParameterValue
                });

                // Returns the configuration value stored under the standard key name, as produced
                // by CallSqlCommandSingleString.
                return CallSqlCommandSingleString(command, (EErrorCodes)ERollbar.UNABLE_TO_OBTAIN_CONFIGURATION);
            }
        }

        public string GetAdvancedEncryptionKey()
        {
            var command = new SQLiteCommand(DataScripts.getConfigurationValue);

            using (command)
            {
                command.Parameters.Add(new SQLiteParameter(NameParameter, DbType.String)
                {
                    Value = AdvancedEncryptionKeyParameterValue
                });

                // Same lookup as GetStandardEncryptionKey with the advanced key name bound
                // instead.
                return CallSqlCommandSingleString(command, (EErrorCodes)ERollbar.UNABLE_TO_OBTAIN_CONFIGURATION);
            }
        }

        public string GetPasswordToProtectOfficeDocuments()
        {
            var command = new SQLiteCommand(DataScripts.getConfigurationValue);

            using (command)
            {
                command.Parameters.Add(new SQLiteParameter(NameParameter, DbType.String)
                {
                    Value = PasswordToProtectOfficeDocumentsParameterValue
                });

                // Same lookup again, bound to the office document password entry name.
                return CallSqlCommandSingleString(command, (EErrorCodes)ERollbar.UNABLE_TO_OBTAIN_CONFIGURATION);
            }
        }

        #endregion

        #region Insert

        public void SetDefaultDistributionMethod()
        {
            // An existing non-NONE choice is kept, so this only writes when no method has been
            // set.
            if (GetDistributionMethod() != DistributionMethod.NONE)
            {
                return;
            }

            var distributionMethod = (int)DistributionMethod.BIND_LOCKDOWN_BROWSER;
            // The enum value is stored as its integer in invariant-culture text, which is the form
            // GetDistributionMethod reads back as an int.
            var val = distributionMethod.ToString(CultureInfo.InvariantCulture);
            SetDistributionMethod(val);
        }

        public int SetDistributionMethod(string value)
        {
            var command = new SQLiteCommand(DataScripts.setConfigurationValue);

            using (command)
            {
                command.Parameters.AddRange(new[]
                {
                    new SQLiteParameter(NameParameter, DbType.String) {Value = DistributionMethodParameterValue},
                    new SQLiteParameter(ValueParameter, DbType.String) {Value = value}
                });

                // The result of CallSqlCommand is returned, with EErrorCodes.FAIL as the error
                // code passed in.
                return CallSqlCommand(command, EErrorCodes.FAIL);
            }
        }

        public int SetConfigurationEntry(string name, string value)
        {
            var command = new SQLiteCommand(DataScripts.setConfigurationValue);

            using (command)
            {
                command.Parameters.AddRange(new[]
                {
                    new SQLiteParameter(NameParameter, DbType.String) {Value = name},
                    new SQLiteParameter(ValueParameter, DbType.String) {Value = value}
                });

                // A general form of SetDistributionMethod that updates any named entry through the
                // same setConfigurationValue script.
                return CallSqlCommand(command, EErrorCodes.FAIL);
            }
        }

        public int InsertConfigurationEntry(string name, string description, string value, ConfigurationValueDataType type)
        {
            var command = new SQLiteCommand(DataScripts.insertConfiguration);

            using (command)
            {
                // The type enum is bound as an Int32 beside the three string values; unlike the
                // setters, this uses the insertConfiguration script to add a row.
                command.Parameters.AddRange(new[]
                {
                    new SQLiteParameter(NameParameter, DbType.String) {Value = name},
                    new SQLiteParameter(DescriptionParameter, DbType.String) {Value = description},
                    new SQLiteParameter(ValueParameter, DbType.String) {Value = value},
                    new SQLiteParameter(TypeParameter, DbType.Int32) {Value = (int)type}
                });

                return CallSqlCommand(command, (EErrorCodes)ERollbar.UNABLE_TO_SET_CONFIGURATION);
            }
        }

        #endregion
    }
}
