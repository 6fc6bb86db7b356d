/*
 * Coordinates background synchronisation. It stores users and sync entries through ISyncData and
 * validates credentials and centre codes against remote membership and assessment services. It
 * also turns the stored sync rows into a jobs configuration that it pushes to an ISyncJobRunner.
 * Until StartRunner runs there is no runner: rebuilt configs are dropped or only raise Changed,
 * and status comes from the local enabled flag. Every remote call goes through CallWebService,
 * which checks connectivity, requires a zero ErrorCode on the response's first XML node and wraps
 * failures in CCoreException. Runner events flow back: Changed is re-raised, and a disable request
 * rewrites that sync row as disabled.
 */
using System;
using System.Data;
using System.Xml;
using SecureClient.Common;
using SecureClientCore.Data;
using SecureClientCore.Logging;
using SecureClientCore.Sync.ConfigObjects;
using SecureClientCore.Sync.InfoObjects;
using SecureClientCore.Sync.JobRunner;
using SecureClientCore.Sync.JobRunner.Jobs;
using SecureClientCore.Utility;
using SecureClientCore.Web;

namespace SecureClientCore.Sync
{
    public class CSyncController : ISyncController, IDisposable
    {
        private readonly ISyncData m_syncData;
        private readonly ILogger m_logger;
        private readonly ISyncControllerConfigObject m_syncControllerConfigObject;
        private readonly IServiceFactory m_serviceFactory;
        /// <summary>
        /// Null until StartRunner, so every method that uses it checks for null first.
        /// </summary>
        private ISyncJobRunner m_jobRunner;
        /// <summary>
        /// Only the first constructor sets this; the second leaves it null, and StartRunner()
        /// passes it to the jobs calculator as is.
        /// </summary>
        private readonly SecureClientCore.StyleProfile.IStyleProfileController m_styleProfile;

        public event EventHandler Changed;

        private bool m_started;
        /// <summary>
        /// Copied into every config built by BuildRunnerConfig; defaults to enabled.
        /// </summary>
        private bool m_enabled = true;

        /// <summary>
        /// Static, so replacing it changes the cleanup-on-start value read by every controller
        /// instance.
        /// </summary>
        public static IConstantsFactory ConstantsFactory = new CConstantsFactory();

        private readonly bool m_byodEnabled;

        /// <summary>
        /// The chained constructor runs first with a fresh CSyncData, then the style profile and
        /// BYOD flag are assigned here.
        /// </summary>
        public CSyncController(IServiceFactory serviceFactory, ISyncControllerConfigObject syncControllerConfigObject,
            SecureClientCore.StyleProfile.IStyleProfileController styleProfile, bool byodEnabled = false) :
            this(serviceFactory, syncControllerConfigObject,
                new CSyncData(syncControllerConfigObject.SyncDataConfiguration))
        {
            m_styleProfile = styleProfile;
            m_byodEnabled = byodEnabled;
        }

        /// <summary>
        /// Leaves the style profile null and BYOD false.
        /// </summary>
        public CSyncController(IServiceFactory serviceFactory, ISyncControllerConfigObject syncControllerConfigObject,
            ISyncData syncData)
        {
            m_syncControllerConfigObject = syncControllerConfigObject;
            m_serviceFactory = serviceFactory;
            m_syncData = syncData;
            m_logger = m_syncControllerConfigObject.Logger;
        }

        public void StartRunner(ISyncJobRunner jobRunner)
        {
            // The first runner wins; later calls are ignored even if they pass a different runner.
            if (m_started)
                return;
            m_started = true;
            m_jobRunner = jobRunner;
            m_jobRunner.RequestDisableSync += RequestDisableSyncHandler;
            UpdateRunnerJobConfig();
            // Subscribed only after the initial config push, so a Changed raised during that first
            // SetJobsConfig is not forwarded by this controller.
            m_jobRunner.Changed += JobRunnerOnChanged;
        }

        public void StartRunner()
        {
            if (m_started)
                return;
            // One query object is shared by the calculator and the runner.
            DataBaseQueries dataBaseQueries = new DataBaseQueries(m_logger);
            CSyncJobRunnerConfigObject syncJobsConfigObject = new CSyncJobRunnerConfigObject();
            syncJobsConfigObject.RestartInterval = m_syncControllerConfigObject.TimerInterval;
            syncJobsConfigObject.ServiceFactory = m_serviceFactory;
            syncJobsConfigObject.Logger = m_logger;
            syncJobsConfigObject.JobConfigObject = m_syncControllerConfigObject.JobConfigObject;
            CJobsCalculator jobCalculator =
                new CJobsCalculator(m_serviceFactory, dataBaseQueries, m_styleProfile, m_byodEnabled);
            CSyncJobRunner jobRunner = new CSyncJobRunner(syncJobsConfigObject, jobCalculator, dataBaseQueries);
            StartRunner(jobRunner);
        }

        public CSyncControllerInfoObject GetSecureClientInfoObject()
        {
            var syncControllerInfoObject = new CSyncControllerInfoObject(m_syncControllerConfigObject.Suffix);
            syncControllerInfoObject.IsOnline = m_syncControllerConfigObject.IsConnected()
                ? ESecureClientStatus.ESCS_ONLINE
                : ESecureClientStatus.ESCS_OFFLINE;
            syncControllerInfoObject.Status = syncControllerInfoObject.WorkOutStatus();
            // Without a runner only the enabled flag is reported, with no per-sync details.
            if (m_jobRunner != null)
            {
                syncControllerInfoObject.SyncInfo = m_jobRunner.GetJobRunnerInfoObject();
            }
            else
            {
                syncControllerInfoObject.SyncInfo = new CJobRunnerInfoObject()
                {
                    Enabled = m_enabled ? ESecureClientSyncEnabled.ESCSE_ENABLED : ESecureClientSyncEnabled.ESCSE_DISABLED
                };
            }

            return syncControllerInfoObject;
        }

        public bool ToggleAutoSync(bool isEnabled)
        {
            // The flag is kept even before a runner exists, so StartRunner later picks it up
            // through BuildRunnerConfig.
            m_enabled = isEnabled;
            var syncJobsConfigObject = BuildRunnerConfig();
            if (m_jobRunner != null)
                m_jobRunner.SetJobsConfig(syncJobsConfigObject);
            else
                OnChanged();
            return true;
        }

        /// <summary>
        /// Returns the local user id on success, or -1 when the permission node is missing, in
        /// which case nothing is stored; service and connectivity failures propagate as
        /// CCoreException.
        /// </summary>
        public int ValidateUser(string suffix, string userName, string password)
        {
            var token = GetToken(suffix, userName, password);
            var doc = new XmlDocument();
            doc.LoadXml(CallWebService((machineId) =>
            {
                return m_serviceFactory.GetMembershipService(C.MEMBERSHIP_MANAGER_NAME + suffix).GetAllPermissionsForToken(token);
            }));
            if (doc.SelectSingleNode(C.PROOF_OF_CONCEPT_PERMISSIONS) == null)
                return -1;
            // Upsert: the password is stored or overwritten with the value just accepted by the
            // membership service.
            if (!m_syncData.UserExists(suffix, userName))
                m_syncData.InsertUser(suffix, userName, password);
            else
                m_syncData.UpdateUser(suffix, userName, password);
            return m_syncData.GetUser(suffix, userName);
        }

        /// <summary>
        /// Reads only the first matching row and returns null when there is none; the credentials
        /// come from the user row for the stored UserId.
        /// </summary>
        public CSyncJobRunnerConfigSync GetCentreSyncInfoFromId(int id)
        {
            var schedulingDataSet = m_syncData.GetCentreSyncInfoFromId(id);
            if (schedulingDataSet != null && schedulingDataSet.Rows.Count > 0)
            {
                var centreId = Convert.ToInt32(schedulingDataSet.Rows[0][C.CENTRE_ID_COLUMN].ToString());
                var enabled = Convert.ToBoolean(schedulingDataSet.Rows[0][C.SYNC_ENABLED_COLUMN]);
                var suffixId = Convert.ToInt32(schedulingDataSet.Rows[0][C.SUFFIX_ID].ToString());
                var userId = Convert.ToInt32(schedulingDataSet.Rows[0][C.USER_ID].ToString());
                var dataTable = m_syncData.GetUserFromUserId(userId);
                string userName = dataTable.Rows[0][C.USERNAME_COLUMN].ToString();
                string password = dataTable.Rows[0][C.PASSWORD_COLUMN].ToString();
                var cons = new CSyncJobRunnerConfigSync
                {
                    Id = id,
                    CentreId = centreId,
                    Enabled = enabled,
                    SuffixId = suffixId,
                    UserId = userId,
                    UserName = userName,
                    Password = password
                };
                return cons;
            }

            return null;
        }

        /// <summary>
        /// Despite the name, returns the whole table of sync ids for the suffix rather than one
        /// entry.
        /// </summary>
        public DataTable GetCentreSyncInfoFromId(string suffix)
        {
            var suffixId = m_syncData.GetSuffixId(suffix);
            var ids = m_syncData.GetSyncIdsFromSuffixId(suffixId);
            return ids;
        }

        /// <summary>
        /// Logs in again with the stored credentials to get a fresh token, then returns the raw
        /// response text that passed the ErrorCode check.
        /// </summary>
        public string ValidateCentreCode(string suffix, string centreCode, int userId)
        {
            var userTable = m_syncData.GetUserFromUserId(userId);
            var token = GetToken(suffix, userTable.Rows[0][C.USERNAME_COLUMN].ToString(), userTable.Rows[0][C.PASSWORD_COLUMN].ToString());
            return CallWebService((machineId) => m_serviceFactory.GetAssessmentService(C.ASSESSMENT_MANAGER_NAME + suffix).GetCentreIDForCentreCode(token, centreCode));
        }

        public string ValidateCentreId(string suffix, int centreId, int userId)
        {
            var userTable = m_syncData.GetUserFromUserId(userId);
            var token = GetToken(suffix, userTable.Rows[0][C.USERNAME_COLUMN].ToString(), userTable.Rows[0][C.PASSWORD_COLUMN].ToString());
            return CallWebService((machineId) => m_serviceFactory.GetAssessmentService(C.ASSESSMENT_MANAGER_NAME + suffix).GetCentreCodeForCentreID(token, centreId));
        }

        /// <summary>
        /// Returns -1 without writing when the suffix is unknown; syncId -1 means insert, any other
        /// value updates that row, and enabled is stored as 1 or 0.
        /// </summary>
        public int SaveOrUpdateSync(string suffix, int userId, int centreId, bool enabled, int syncId = -1)
        {
            var suffixId = m_syncData.GetSuffixId(suffix);
            if (suffixId == -1)
                return suffixId;
            int id;
            if (syncId == -1)
                id = m_syncData.InsertSync(centreId, enabled ? 1 : 0, suffixId, userId);
            else
                id = m_syncData.UpdateSync(syncId, centreId, enabled ? 1 : 0, suffixId, userId);
            // Rebuilds the config from all stored rows, so the runner sees the new or changed
            // entry.
            UpdateRunnerJobConfig();
            return id;
        }

        /// <summary>
        /// Handlers are removed before disposal; m_started stays true, so StartRunner cannot start
        /// another runner afterwards.
        /// </summary>
        public void Dispose()
        {
            if (m_jobRunner != null)
            {
                m_jobRunner.Changed -= JobRunnerOnChanged;
                m_jobRunner.RequestDisableSync -= RequestDisableSyncHandler;
                m_jobRunner.Dispose();
            }
        }

        private string GetToken(string suffix, string userName, string password)
        {
            // The login response must pass the ErrorCode check before the token node's inner text
            // is read from it.
            var token = CallWebService(id => m_serviceFactory.GetMembershipService(C.MEMBERSHIP_MANAGER_NAME + suffix).ValidateUser(userName, password));
            XmlDocument xmlDocument = new XmlDocument();
            xmlDocument.LoadXml(token);
            token = xmlDocument.SelectSingleNode(C.TOKEN).InnerText;
            return token;
        }

        private void UpdateRunnerJobConfig()
        {
            // The database is still queried even when no runner exists and the result is
            // discarded.
            var jobsConfigObject = BuildRunnerConfig();
            if (m_jobRunner != null)
                m_jobRunner.SetJobsConfig(jobsConfigObject);
        }

        /// <summary>
        /// Offline, no service call is made and ERROR_NO_WEB_CONNECTION is thrown.
        /// </summary>
        private string CallWebService(DelegateCallWebService callWebService)
        {
            try
            {
                if (m_syncControllerConfigObject.IsConnected())
                {
                    // The argument is ignored by every lambda in this class.
                    var response = callWebService(0);
                    if (CheckWebReturnErrorCode(response))
                        return response;
                    // A non-zero ErrorCode turns the whole response text into the exception
                    // argument.
                    throw new CCoreException(response);
                }

                throw new CCoreException(EErrorCodes.ERROR_NO_WEB_CONNECTION);
            }
            catch (XmlException xe)
            {
                m_logger.LogCriticalError(xe.Message, "CSyncController", "CallWebService", 157);
                throw new CCoreException(xe.InnerException, EErrorCodes.ERROR_UNMARSHAL_RESPONSE);
            }
            catch (CCoreException ce)
            {
                Logger.GetInstance().LogException(ce, "CSyncController", "CallWebService", 161);
                throw;
            }
            catch (Exception e)
            {
                m_logger.LogCriticalError(e.Message, "CSyncController", "CallWebService", 164);
                throw new CCoreException(e.InnerException, EErrorCodes.ERROR_UNMARSHAL_RESPONSE);
            }
        }

        /// <summary>
        /// Produces one entry per stored sync id, tagged with its suffix name; two suffixes with 2
        /// and 1 sync ids give 3 entries. With no suffix table, the config has flags but no syncs.
        /// </summary>
        private ISyncJobsConfigObject BuildRunnerConfig()
        {
            CSyncJobsConfigObject syncJobsConfigObject = new CSyncJobsConfigObject();
            syncJobsConfigObject.Enabled = m_enabled;
            syncJobsConfigObject.CleanupEnabled = ConstantsFactory.GetConstants().CLEANUP_ON_START_ENABLED;
            DataTable allSuffixes = m_syncData.GetAllSuffixes();
            if (allSuffixes == null)
                return syncJobsConfigObject;
            foreach (DataRow dataRow in allSuffixes.Rows)
            {
                int suffixId = Convert.ToInt32(dataRow["Id"].ToString());
                string suffix = dataRow["Suffix"].ToString();
                foreach (DataRow dataRow1 in m_syncData.GetSyncIdsFromSuffixId(suffixId).Rows)
                {
                    int centreCode = Convert.ToInt32(dataRow1["Id"].ToString());
                    CSyncJobRunnerConfigSync cons = GetCentreSyncInfoFromId(centreCode);
                    cons.Suffix = suffix;
                    syncJobsConfigObject.Syncs.Add(cons);
                }
            }

            return syncJobsConfigObject;
        }

        private bool CheckWebReturnErrorCode(string response)
        {
            XmlDocument doc = new XmlDocument();
            
            XmlDocument xmlDocument = doc;
            string xml = response;                                          
            xmlDocument.LoadXml(xml);
            // True only when the first node has attributes and its ErrorCode parses to 0; a
            // non-numeric value throws FormatException instead.
            return doc.FirstChild.Attributes != null && int.Parse(doc.FirstChild.Attributes["ErrorCode"].Value) == 0;
        }

        private void JobRunnerOnChanged(object sender, EventArgs e)
        {
            OnChanged();
        }

        private void RequestDisableSyncHandler(object sender, RequestDisableSyncEventArgs e)
        {
            // Requests without a target sync are ignored.
            if (e.Who == null)
                return;
            // Keeps the same id, so this updates the row to disabled and pushes a rebuilt config
            // to the runner.
            SaveOrUpdateSync(e.Who.Suffix, e.Who.UserId, e.Who.CentreId, false, e.Who.Id);
        }

        private void OnChanged()
        {
            // Raised with null event args rather than EventArgs.Empty.
            if (Changed != null)
                Changed(this, null);
        }

        /// <summary>
        /// Returns false when no runner has started; otherwise pushes a cleanup-only config and
        /// returns true.
        /// </summary>
        public bool TriggerCleanup(bool isAppExiting,
            CleanupOnExitEventHandler completionHandler = null)
        {
            if (m_jobRunner == null) return false;

            if (completionHandler != null)
            {
                // Added on every call and never removed here, so passing the same handler twice
                // makes it run twice.
                m_jobRunner.CleanupOnExitCompletedEvent += completionHandler;
            }

            // This config has no syncs, so it replaces the schedule; m_enabled is untouched, and
            // the next rebuild restores the regular entries.
            m_jobRunner.SetJobsConfig(new CSyncJobsConfigObject()
            {
                Enabled = false,
                CleanupEnabled = true,
                IsCleaningUpOnExit = isAppExiting
            });

            return true;
        }

        /// <summary>
        /// CallWebService always passes 0.
        /// </summary>
        private delegate string DelegateCallWebService(int ignoreMe);
    }
}
