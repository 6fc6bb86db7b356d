using System;
using System.Data;
using System.Xml;

using SecureClient.Common;

using SecureClientCore.Data;
using SecureClientCore.Logging;
using SecureClientCore.StyleProfile;
using SecureClientCore.Sync;
using SecureClientCore.Sync.ConfigObjects;
using SecureClientCore.Sync.InfoObjects;
using SecureClientCore.Sync.JobRunner;
using SecureClientCore.Sync.JobRunner.Jobs;
using SecureClientCore.Utility;
using SecureClientCore.Web;

namespace SecureClientCore.Sync {
    /// <summary>
    /// Controller class for sync module on secure client
    /// Use this class to start and stop the syncing
    /// functionality of the secure client.
    /// </summary>
    ///
    public class CSyncController : ISyncController, IDisposable {
        #region Private Attributes

        private readonly ISyncData m_syncData;
        private readonly ILogger m_logger;
        private readonly ISyncControllerConfigObject m_syncControllerConfigObject;
        private readonly IServiceFactory m_serviceFactory;
        private ISyncJobRunner m_jobRunner;
        private readonly IStyleProfileController m_styleProfile;

        private bool m_started;
        private bool m_enabled;
        private readonly bool m_byodEnabled;

        /// <summary>
        /// This is static and settable, so replacing it affects every controller. It is read again
        /// on each BuildJobsConfig.
        /// </summary>
        public static IConstantsFactory ConstantsFactory = new CConstantsFactory();

        /// <summary>
        /// CallWebService always passes 0 for this argument.
        /// </summary>
        private delegate string DelegateCallWebService(int ignoreMe);

        #endregion Private Attributes

        #region Public Constructors

        /// <summary>
        /// Standard constructor for sync module
        /// </summary>
        /// <param name="serviceFactory">Factory for web service references to centre</param>
        /// <param name="syncControllerConfigObject">Configuration Object for Sync Controller</param>
        /// <param name="styleProfile">Current style profile controller</param>
        public CSyncController(IServiceFactory serviceFactory, ISyncControllerConfigObject syncControllerConfigObject, IStyleProfileController styleProfile, bool byodEnabled = false)
            : this(serviceFactory, syncControllerConfigObject, new CSyncData(syncControllerConfigObject.SyncDataConfiguration)) {
            // These fields are set after the chained constructor. The three-argument constructor
            // leaves the style profile null and BYOD off.
            m_styleProfile = styleProfile;
            m_byodEnabled = byodEnabled;
        }

        /// <summary>
        /// Standard constructor for sync module
        /// </summary>
        /// <param name="serviceFactory">Factory for web service references to centre</param>
        /// <param name="syncControllerConfigObject">Configuration Object for Sync Controller</param>
        /// <param name="syncData">Sync Data Interface </param>
        /// 
        public CSyncController(IServiceFactory serviceFactory, ISyncControllerConfigObject syncControllerConfigObject, ISyncData syncData) {
            // Auto sync starts enabled until ToggleAutoSync changes it.
            m_enabled = true;
            m_syncControllerConfigObject = syncControllerConfigObject;

            m_syncData = syncData;
            m_logger = m_syncControllerConfigObject.Logger;
            m_serviceFactory = serviceFactory;
        }

        #endregion Public Constructors

        #region Public Methods

        /// <summary>
        /// Standard method to start a sync job runner
        /// created in background
        /// </summary>
        ///
        public void StartRunner(ISyncJobRunner jobRunner) {
            if (m_started) {
                return;
            }
            // The started flag is set before anything else, so any later call returns at once and
            // a different runner passed in is ignored.
            m_started = true;

            m_jobRunner = jobRunner;
            m_jobRunner.RequestDisableSync += OnRequestDisableSync;
            UpdateJobs();
            // Changed is subscribed only after the first job config is pushed, so a change raised
            // during that first push does not reach this controller's Changed listeners.
            m_jobRunner.Changed += OnJobRunnerChanged;
        }

        public void StartRunner() {
            CSyncJobRunner jobRunner;

            if (m_started) {
                return;
            }
            // One query object is shared by the jobs calculator and the runner.
            var temp = new DataBaseQueries(m_logger);
            {
                var syncJobRunnerConfigObject = new CSyncJobRunnerConfigObject {
                    RestartInterval = m_syncControllerConfigObject.TimerInterval,
                    ServiceFactory = m_serviceFactory,
                    Logger = m_logger,
                    JobConfigObject = m_syncControllerConfigObject.JobConfigObject,
                };

                CJobsCalculator jobsCalculator = new CJobsCalculator(m_serviceFactory, temp, m_styleProfile, m_byodEnabled);
                jobRunner = new CSyncJobRunner(syncJobRunnerConfigObject, jobsCalculator, temp);
            }
            StartRunner(jobRunner);
        }

        /// <summary>
        /// Method to get information on current sync session
        /// </summary>
        /// <returns>secure client job runner sync information</returns>
        ///
        public CSyncControllerInfoObject GetSecureClientInfoObject() {
            var info = new CSyncControllerInfoObject(m_syncControllerConfigObject.Suffix) {
                IsOnline = m_syncControllerConfigObject.IsConnected() ? 1 : 0,
            };
            // The status is worked out after the initializer has set IsOnline, so it reflects the
            // current connection.
            info.Status = info.WorkOutStatus();

            if (m_jobRunner != null) {
                info.SyncInfo = m_jobRunner.GetJobRunnerInfoObject();
            } else {
                // Without a runner, the sync info carries only the enabled flag as 1 or 0.
                info.SyncInfo = new CJobRunnerInfoObject() { Enabled = m_enabled ? 1 : 0 };
            }
            return info;
        }

        /// <summary>
        /// Toggle auto sync
        /// </summary>
        /// <returns>Whether the sync job manager is enabled or not</returns>
        /// <param name="isEnabled">boolean, true to enable, false to disable</param>
        public bool ToggleAutoSync(bool isEnabled) {
            m_enabled = isEnabled;

            ISyncJobsConfigObject config = BuildJobsConfig();

            // With a runner, the new enabled state reaches listeners through the runner. Without
            // one, Changed is raised directly so listeners still learn of it. The method always
            // returns true.
            if (m_jobRunner != null) {
                m_jobRunner.SetJobsConfig(config);
            } else {
                RaiseChanged();
            }

            return true;
        }

        /// <summary>
        /// Validate user credentials
        /// </summary>
        /// <param name="suffix">centre suffix</param>
        /// <param name="userName">user name to verify against</param>
        /// <param name="password">password to verify against</param>
        /// <returns>local user id matching credentials, or -1 if the credentials are incorrect</returns>
        ///
        public int ValidateUser(string suffix, string userName, string password) {
            string xml;
            string myToken = IssueToken(suffix, userName, password);

            // make call
            xml = CallWebService(i => m_serviceFactory.GetMembershipService(qb.fiw(181360) + suffix).GetAllPermissionsForToken(myToken));

            // Check for empty permission list, this tells us that the user credentials are incorrect.
            // We want to do this test here, because this means we can potentially update the inactive
            // users password in the database, allowing for system administrators to change passwords
            var permissionDoc = new XmlDocument();
            permissionDoc.LoadXml(xml);
            // Returning before the local store is touched means wrong credentials never overwrite
            // a stored password. This point is only reached if both service calls gave a success
            // code, because CallWebService throws on anything else.
            if (permissionDoc.SelectSingleNode(@"/Permissions/PermissionsCount") == null) {
                return -1;
            }
            {
                // update user data
                if (m_syncData.UserExists(suffix, userName)) {
                    m_syncData.UpdateUser(suffix, userName, password);
                } else {
                    m_syncData.InsertUser(suffix, userName, password);
                }
                return m_syncData.GetUser(suffix, userName);
            }
        }

        /// <summary>
        /// Get information on centre sync
        /// </summary>
        /// <param name="id">id of centre sync</param>
        /// <returns>sync object</returns>
        public CSyncJobRunnerConfigSync GetCentreSyncInfoFromId(int id) {
            bool enabled = default;
            int suffixId = default, userId = default;
            string userName = default, password = default;

            DataTable dt = m_syncData.GetCentreSyncInfoFromId(id);
            DataTable temp = dt;
            var col = temp.Rows;
            int centreId;
            // Null is returned when no sync row has this id.
            if (col.Count > 0) {
                centreId = Convert.ToInt32(temp.Rows[0][qb.fiw(181545)].ToString());
                enabled = Convert.ToBoolean(temp.Rows[0][qb.fiw(181509)]);
                suffixId = Convert.ToInt32(temp.Rows[0][qb.fiw(181566)].ToString());
                userId = Convert.ToInt32(temp.Rows[0][qb.fiw(181533)].ToString());
                {
                    DataTable dataTable = m_syncData.GetUserFromUserId(userId);
                    // The userId from the sync row must match a stored user; an empty user table
                    // makes Rows[0] throw.
                    userName = dataTable.Rows[0][qb.fiw(181559)].ToString();
                    password = dataTable.Rows[0][qb.fiw(181516)].ToString();
                }
                return new CSyncJobRunnerConfigSync() {
                    Id = id, CentreId = centreId, Enabled = enabled, SuffixId = suffixId, UserId = userId, UserName = userName, Password = password,
                };
            }
            return null;
        }

        public DataTable GetCentreSyncInfoFromId(string suffix) {
            int suffixId = m_syncData.GetSuffixId(suffix);
            return m_syncData.GetSyncIdsFromSuffixId(suffixId);
        }

        /// <summary>
        /// Validate centre code against local database
        /// </summary>
        /// <param name="suffix">centre suffix</param>
        /// <param name="centreCode">centre code to validate</param>
        /// <param name="userId">user id validating centre code</param>
        /// <returns>callback response as string</returns>
        ///
        public string ValidateCentreCode(string suffix, string centreCode, int userId) {
            string userName = default, password = default;

            DataTable userDt = m_syncData.GetUserFromUserId(userId);
            // userId must match a stored user; an empty table makes Rows[0] throw.
            userName = userDt.Rows[0][qb.fiw(181524)].ToString();
            password = userDt.Rows[0][qb.fiw(181485)].ToString();

            string myToken = IssueToken(suffix, userName, password);

            string response = CallWebService(i => m_serviceFactory.GetAssessmentService(qb.fiw(181323) + suffix).GetCentreIDForCentreCode(myToken, centreCode));
            return response;
        }

        /// <summary>
        /// Validate assessment centre id
        /// </summary>
        /// <param name="suffix">centre suffix</param>
        /// <param name="centreId">centre id to validate</param>
        /// <param name="userId">user id validating centre id</param>
        /// <returns>callback response as string</returns>
        public string ValidateCentreId(string suffix, int centreId, int userId) {
            string userName = default, password = default;

            DataTable userDt = m_syncData.GetUserFromUserId(userId);
            userName = userDt.Rows[0][qb.fiw(181474)].ToString();
            password = userDt.Rows[0][qb.fiw(181499)].ToString();

            string myToken = IssueToken(suffix, userName, password);

            string response = CallWebService(i => m_serviceFactory.GetAssessmentService(qb.fiw(181314) + suffix).GetCentreCodeForCentreID(myToken, centreId));
            return response;
        }

        /// <summary>
        /// Save a new sync job to the local database
        /// </summary>
        /// <param name="suffix">centre suffix</param>
        /// <param name="userId">userId performing save</param>
        /// <param name="centreId">centre id to save</param>
        /// <param name="enabled">job enabled or not</param>
        /// <param name="syncId">sync id to save, -1 if new</param>
        /// <returns>inserted sync id or -1 if process failed</returns>
        public int SaveOrUpdateSync(string suffix, int userId, int centreId, bool enabled, int syncId = -1) {
            int suffixId = m_syncData.GetSuffixId(suffix);
            // An unknown suffix returns -1 without saving or rebuilding the jobs.
            if (suffixId == -1) {
                return -1;
            }
            int returnValue;
            {
                // A syncId of -1 inserts a new row; any other value updates that row.
                returnValue = syncId == -1
                                  ? m_syncData.InsertSync(centreId, enabled ? 1 : 0, suffixId, userId)
                                  : m_syncData.UpdateSync(syncId, centreId, enabled ? 1 : 0, suffixId, userId);
            }
            // The whole job config is rebuilt from the local store after every save, so the runner
            // picks up the change. A disable request from the runner also comes back through here.
            UpdateJobs(); //update the jobs
            return returnValue;
        }

        public void Dispose() {
            if (m_jobRunner != null) {
                // Handlers are detached before disposing. The runner reference and started flag
                // are kept, so StartRunner cannot start a new runner afterwards.
                m_jobRunner.Changed -= OnJobRunnerChanged;
                m_jobRunner.RequestDisableSync -= OnRequestDisableSync;
                m_jobRunner.Dispose();
            }
        }

        #endregion Public Methods

        #region Private Methods

        #region ValidateUser

        /// <summary>
        /// Issues an authentication token
        /// </summary>
        /// <param name="suffix">centre suffix</param>
        /// <param name="userName">user name for token</param>
        /// <param name="password">password for token</param>
        /// <returns>issued token</returns>
        private string IssueToken(string suffix, string userName, string password) {
            string returnValue = default;

            // issue token
            returnValue = CallWebService(i => m_serviceFactory.GetMembershipService(qb.fiw(181341) + suffix).ValidateUser(userName, password));

            var doc = new XmlDocument();
            doc.LoadXml(returnValue);
            // CallWebService has already checked the success code, so the token is taken as the
            // text of the acknowledgement message.
            return doc.SelectSingleNode(@"/Acknowledgement/Message").InnerText;
        }

        #endregion ValidateUser

        private void UpdateJobs() {
            ISyncJobsConfigObject config = BuildJobsConfig();

            if (m_jobRunner != null) {
                m_jobRunner.SetJobsConfig(config);
            }
        }

        private string CallWebService(DelegateCallWebService doFunc) {
            try {
                // The delegate runs only when connected; otherwise the call fails with Offline and
                // no request is made.
                if (m_syncControllerConfigObject.IsConnected()) {
                    string response = doFunc(0);

                    if (IsSuccessResponse(response)) {
                        return response;
                    }

                    throw new CCoreException(response);
                }
                throw new CCoreException(EErrorCodes.Offline);
            } catch (XmlException err) {
                m_logger.LogCriticalError(err.Message, qb.fiw(181440), qb.fiw(181459), 894);
                throw new CCoreException(err.InnerException, EErrorCodes.WebServiceError);
            } catch (CCoreException err) {
                Logger.GetInstance().LogException(err, qb.fiw(181440), qb.fiw(181459), 776);
                throw;
            } catch (Exception err) {
                m_logger.LogCriticalError(err.Message, qb.fiw(181440), qb.fiw(181459), 747);
                throw new CCoreException(err.InnerException, EErrorCodes.WebServiceError);
            }
        }

        private ISyncJobsConfigObject BuildJobsConfig() {
            var returnValue = new CSyncJobsConfigObject();

            returnValue.Enabled = m_enabled;
            returnValue.CleanupEnabled = ConstantsFactory.GetConstants().CLEANUP_ON_START_ENABLED;

            DataTable dt = m_syncData.GetAllSuffixes();
            // With no suffix table, the config still carries Enabled and CleanupEnabled but lists
            // no syncs.
            if (dt == null) {
                return returnValue;
            }
            {
                foreach (DataRow suffixRow in dt.Rows) {
                    int suffixId = Convert.ToInt32(suffixRow[qb.fiw(181348)].ToString());
                    string suffix = suffixRow[qb.fiw(181347)].ToString();

                    foreach (DataRow row in m_syncData.GetSyncIdsFromSuffixId(suffixId).Rows) {
                        int id = Convert.ToInt32(row[qb.fiw(181348)].ToString());
                        CSyncJobRunnerConfigSync centreSync = GetCentreSyncInfoFromId(id);
                        // The suffix is attached here because GetCentreSyncInfoFromId does not set
                        // it.
                        centreSync.Suffix = suffix;
                        returnValue.Syncs.Add(centreSync);
                    }
                }
                return returnValue;
            }
        }

        private bool IsSuccessResponse(string response) {
            var doc = new XmlDocument();
            doc.LoadXml(response);
            // Success means the first node has attributes and the named one parses to 0. A
            // non-element first node, such as an XML declaration, has null Attributes and counts
            // as failure. A missing attribute or a non-numeric value throws, and CallWebService
            // wraps that as a web service error.
            if (doc.FirstChild.Attributes != null && int.Parse(doc.FirstChild.Attributes[qb.fiw(181370)].Value) == 0) {
                return true;
            }

            return false;
        }

        private void OnJobRunnerChanged(object sender, EventArgs e) {
            RaiseChanged();
        }

        private void OnRequestDisableSync(object sender, RequestDisableSyncEventArgs e) {
            if (e.Who != null) {
                // A request without a target sync is ignored; otherwise that sync is stored as
                // disabled and the jobs are rebuilt.
                SaveOrUpdateSync(e.Who.Suffix, e.Who.UserId, e.Who.CentreId, false, e.Who.Id);
            }
        }

        public event EventHandler Changed;

        private void RaiseChanged() {
            if (Changed != null) {
                // Listeners receive null event args.
                Changed(this, null);
            }
        }

        // Triggers a cleanup of locally stored results through the job runner
        public bool TriggerCleanup(bool isAppExiting, CleanupOnExitEventHandler completionHandler = null) {
            // False means no runner has been started, and no handler is attached.
            if (m_jobRunner == null) {
                return false;
            }

            if (completionHandler != null) {
                // Each call adds the handler again, and this class never removes it, so passing
                // the same handler twice subscribes it twice.
                m_jobRunner.CleanupOnExitCompletedEvent += completionHandler;
            }

            // This config is built directly rather than through BuildJobsConfig. It therefore
            // holds no sync entries from the local store and ignores m_enabled.
            ISyncJobsConfigObject config = new CSyncJobsConfigObject() { Enabled = true, CleanupEnabled = true, IsCleaningUpOnExit = isAppExiting };

            m_jobRunner.SetJobsConfig(config);

            return true;
        }

        #endregion Private Methods
    }
}
