/*
 * Handles centre-sync and keycode requests, prepares the client for a schedule suffix, and runs
 * the background upload of cached responses. Most public methods call m_syncController, wrap the
 * result with m_helper.BuildFullReturn and an error code, and pass it to buildReturnData under a
 * fixed tag. A caught CCoreException is logged and returned the same way, carrying its own message
 * and code. DecodeScheduleAndSetConstants runs its steps in order: check the custom client file,
 * set the assessment service URL, compare deferred state, start the connection thread, then point
 * storage at the suffix. The upload loop runs only while m_isServerCommunicationThreadRunning is
 * true, which AsynchronousResponseUpload sets and StopScheduledResponseUploadThread clears.
 */
using System;
using System.Data;
using System.Xml;
using System.IO;
using Newtonsoft.Json;
using System.Threading;
using SecureClientCore.Utility;
using SecureClientCore.Data;
using SecureClientCore.Exceptions;
using SecureClientCore.Logging;
using System.Xml.Schema;
using System.Web.Services.Description;
using System.Net.Mime;
using SecureClientCore.Web;
using Surpass.Common.Signature;
using SecureClientCore.CommandLineArgs;
using SecureClientCore.Sync;
using SecureClientCore.Sync.InfoObjects;
using System.Xml.Linq;
using System.Security.Cryptography;
using Aliasing;
using Surpass.Common.Hashing;
using Resource = SecureClientCore.Properties.Resources;

namespace SecureClientCore
{
    public partial class CCommunications : CCommunicationsCommon, ICommunications, IDisposable
    {
        #region Methods
        /// <summary>
        /// Returns every CentreId row for the suffix as one syncinfo element each; an empty table
        /// still produces an empty syncinfostore element with the NOERROR code. Only CCoreException
        /// is caught here.
        /// </summary>
        public void GetCentreSyncIdsFromSuffixId(string sudffix)
        {
            try
            {             
                DataTable result = m_syncController.GetCentreSyncInfoFromId(sudffix);
                string returnString = "<syncinfostore>";
                for (int i = 0; i < result.Rows.Count; i++)
                {
                    returnString += "<syncinfo>" + result.Rows[i]["CentreId"].ToString() + "</syncinfo>";
                }
                returnString += "</syncinfostore>";
                returnString = m_helper.BuildFullReturn(returnString, Convert.ToInt32(EErrorCodes.NOERROR));
                buildReturnData(returnString, "syncinfostore");
            }
            catch (CCoreException CEx)
            {
                Logger.GetInstance().LogException(CEx, "syncinfostore", "GetCentreSyncIdsFromSuffixId", Convert.ToInt32(EErrorCodes.CENTRECODEVALIDATIONFAILEDID));
                buildReturnData(m_helper.BuildFullReturn(CEx.Message, CEx.ErrorCode), "syncinfostore");
            }
        }
        public void ValidateSyncCentreCode(string suffix, string centreCode, int userId)
        {
            try
            {
                // The controller's string goes to buildReturnData as is, with no BuildFullReturn
                // wrapping, unlike SaveOrUpdateSync below.
                string result = m_syncController.ValidateCentreCode(suffix, centreCode, userId);

                buildReturnData(result, "validateCodeResult");
            }
            catch (CCoreException CEx)
            {
                Logger.GetInstance().LogException(CEx, "validateCodeResult", "ValidateSyncCentreCode", Convert.ToInt32(EErrorCodes.CENTRECODEVALIDATIONFAILEDID));

                buildReturnData(m_helper.BuildFullReturn(CEx.Message, CEx.ErrorCode), "validateCodeResult");
            }
        }
        public void ValidateSyncCentreId(string suffix, int centreId, int userId)
        {
            try
            {
                string result = m_syncController.ValidateCentreId(suffix, centreId, userId);

                buildReturnData(result, "validateCentreResult");
            }
            catch (CCoreException CEx)
            {
                Logger.GetInstance().LogException(CEx, "validateCentreResult", "ValidateSyncCentreId", Convert.ToInt32(EErrorCodes.CENTREIDVALIDATIONFAILEDID));

                buildReturnData(m_helper.BuildFullReturn(CEx.Message, CEx.ErrorCode), "validateCentreResult");
            }
        }

        public void SaveOrUpdateSync(string suffix, int userId, int centreId, bool enabled,int syncId)
        {
            try
            {
                // The returned record id is sent back as text under the NOERROR code.
                int syncRecordId = m_syncController.SaveOrUpdateSync(suffix, userId, centreId, enabled, syncId);

                buildReturnData(m_helper.BuildFullReturn(syncRecordId.ToString(), Convert.ToInt32(EErrorCodes.NOERROR)), "updateSyncResult");
            }
            catch (CCoreException CEx)
            {
                Logger.GetInstance().LogException(CEx, "updateSyncResult", "SaveOrUpdateSync", Convert.ToInt32(EErrorCodes.CENTREIDVALIDATIONFAILEDID));

                buildReturnData(m_helper.BuildFullReturn(CEx.Message, CEx.ErrorCode), "updateSyncResult");
            }
        }
        public void ToggleAutoSync(int state)
        {
            try
            {
                // Convert.ToBoolean maps 0 to false and any other value to true. BeginInvoke
                // queues the toggle on the thread pool, so the success reply is built without
                // waiting for it, and exceptions from SetAutoSyncEnabled do not reach this catch.
                new doToggleAutoSync(SetAutoSyncEnabled).BeginInvoke(Convert.ToBoolean(state), null, null);
                string result = m_helper.BuildFullReturn("AutoSync Updated", Convert.ToInt32(EErrorCodes.NOERROR));
                buildReturnData(result, "toggleAutoSyncResult");
            }
            catch (CCoreException CEx)
            {
                Logger.GetInstance().LogException(CEx, "toggleAutoSyncResult", "ToggleAutoSync", Convert.ToInt32(EErrorCodes.SAVESYNCFAILEDID));
                BuildReturnDataOnError(m_helper.BuildFullReturn(CEx.Message, CEx.ErrorCode));
            }
        }
        /// <summary>
        /// Uses a validation result the caller already holds; the private overload below gets one
        /// from the assessment service first.
        /// </summary>
        public void AcceptKeycode(string keyCode, string hash, bool preCacheMode, BatteryKeycode currentKeycodeParams, string validateKeycodeReturn) 
            => AcceptKeycodeCore(keyCode, hash, preCacheMode, currentKeycodeParams, validateKeycodeReturn);

        #region Helper methods
        /// <summary>
        /// Only the exam language is read: the first //exam/language node anywhere in the schedule
        /// XML sets ExamLanguage, and if there is no such node the current value is kept. Malformed
        /// XML makes LoadXml throw XmlException.
        /// </summary>
        private void SetScheduleDateTimes(string schedule)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(schedule);

            XmlNode itemNode = doc.SelectSingleNode(@"//exam/language");
            if (itemNode != null)
            {
                m_localExam.ExamLanguage = itemNode.InnerText;
            }
        }
        private void StartRepoSyncThread()
        {
            try
            {
                // MasterConnection and IsRunning are set on the shared CConnection instance before
                // the master check, because RunConnectionCheck is chosen by reading that instance
                // back.
                var currentconn = CConnection.GetInstance();
                currentconn.MasterConnection = m_masterConnection;

                var connectionInstance = CConnection.GetInstance();
                connectionInstance.IsRunning = true;

                if (CConnection.GetInstance().MasterConnection)
                {
                    m_connection.RunConnectionCheck();
                }

                // The status thread is created once per instance; later calls reuse the running
                // thread rather than starting another.
                if (m_commsCheckThread == null)
                {
                    m_commsCheckThread = new Thread(m_connection.CheckConnectionStatusThread);
                    m_commsCheckThread.Start();
                }
            }
            catch (CCoreException CEx)
            {
                Logger.GetInstance().LogCriticalError(CEx.Message, "StartRepoSyncThread", "Something happened starting the repo sync thread...", Convert.ToInt32(EErrorCodes.MASTERKEYCODEINITFAILURE));
                // The instance is disposed and the failure is rethrown as a plain Exception
                // holding the message and code. DecodeScheduleAndSetConstants then handles it in
                // its general catch.
                Dispose();
                throw new Exception(CEx.Message + @" ::: Error : " + CEx.ErrorCode.ToString());
            }
        }
        private bool ValidateExamFile(string schedule)
        {
            // The path is the application base directory plus the CUSTOM_CLIENT_FILENAME setting.
            string filename = AppDomain.CurrentDomain.BaseDirectory + Properties.Settings.Default.CUSTOM_CLIENT_FILENAME;
            while (!File.Exists(filename))
            {
                // A missing file clears m_deferredJsonExists; this method never sets it to true.
                m_deferredJsonExists = false;
                return false;
            }

            var obj = JsonConvert.DeserializeObject<CustomClientParameters>(File.ReadAllText(filename));

            // The suffix comparison ignores case under the current culture, so "ABC" and "abc"
            // match.
            if (string.Equals(obj.Suffix, schedule, StringComparison.CurrentCultureIgnoreCase))
                return true;

            return false;
        }
        private bool DecodeScheduleAndSetConstants(string schedule)
        {
            try
            {
                // False here means the custom client file is missing or names another suffix, and
                // nothing later in the method runs.
                while (!ValidateExamFile(schedule))
                    return false;

                m_assessmentServiceResolver.SetUrl(ConstantsFactory.GetConstants().SERVER_ROOT + ConstantsFactory.GetConstants().ASSESSMENTSERVICE_URL);

                //If the number of keycodes in the file have changed since the client was last run then report an error.
                if (m_aKeycodeCmsLookup.IsDeferred != m_deferredJsonExists)
                {
                    // If deferred JSON exists but the lookup is not deferred, the
                    // no-deferred-service message is logged. Otherwise the keycode-file-changed
                    // message is logged with the lookup's DeferredVersion.
                    string msg = m_deferredJsonExists ?
                        Resource.ClientNoDeferredService :
                        string.Format(Resource.ClientKeycodeFileChanged, m_aKeycodeCmsLookup.DeferredVersion);
                    Logger.GetInstance().LogCriticalError(msg, "DecodeScheduleAndSetConstants", "Keycode file changed...", Convert.ToInt32(EErrorCodes.DEFERRERBATTERREXISTSCLIENTDOESNT));
                    return false;
                }

                // Runs only after every earlier check has passed, so a rejected schedule starts no
                // connection thread and changes no exam directory.
                StartRepoSyncThread();

                SetupExamDirectory(schedule);

                return true;
            }
            catch (CCoreException CEx)
            {
                Logger.GetInstance().LogException(CEx, "DecodeScheduleAndSetConstants", "Something happened decoding the schedule...", Convert.ToInt32(EErrorCodes.ERRORCHECKINGSCHEDULE));
                return false;
            }
            catch (Exception CEx)
            {
                Logger.GetInstance().LogException(CEx, "DecodeScheduleAndSetConstants", "Client shut down....", Convert.ToInt32(EErrorCodes.CREATINGDOWNLOADSFOLDERFAILED));
                BuildReturnDataOnError(buildReturnData(m_helper.BuildFullReturn("Client closed due to a critical error....", EXIT_ON_INVALID_SUFFIX_KEYCODE), "decodeScheduleResult"));
                return false;
            }
        }
        private void SetupExamDirectory(string schedule)
        {
            // Switches the database queries to the suffix and sets the global ClientCode before
            // the local file store is set up and the exams directory is cleaned.
            DataBaseQueries.GetInstance().ChangeToPointAtSuffix(schedule);
            CHelperMethods.ClientCode = schedule;
            m_localExam.SetupLocalFileStore();
            m_localExam.CleanExamsDirectoryOnstart();
        }
        private void AsynchronousResponseUpload()
        {
            // Any live upload thread is stopped first so that only one loop runs. The flag is then
            // set to true before Start, because the loop exits as soon as it reads false.
            StopScheduledResponseUploadThread();
            m_isServerCommunicationThreadRunning = true;
            m_uploadAllCachedSubmittedExamsThread = new Thread(UploadAllCachedSubmittedExams);
            m_uploadAllCachedSubmittedExamsThread.Start();
        }
        private void StopScheduledResponseUploadThread()
        {
            if (m_uploadAllCachedSubmittedExamsThread != null)
            {
                if(m_uploadAllCachedSubmittedExamsThread.IsAlive)
                {
                    // The flag is cleared before Abort, so the loop condition is false too. The
                    // ThreadAbortException raised in the loop is logged by its own catch.
                    m_isServerCommunicationThreadRunning = false;
                    m_uploadAllCachedSubmittedExamsThread.Abort();
                }
            }
        }
        private void UploadAllCachedSubmittedExams()
        {
            try
            {
                while (m_isServerCommunicationThreadRunning)
                {
                    UploadCandidateResponsesAndSyncLogsToCentral();

                    // The pause is recomputed every pass from UploadDirtyResponses, so a changed
                    // setting takes effect on the next cycle.
                    Thread.Sleep(GetJitteredTimebetweenServerCalls(m_localExam.UploadDirtyResponses));
                }
            }
            catch (CCoreException CEx)
            {
                Logger.GetInstance().LogException("Number of exam responses : " + CEx.ErrorCode.ToString(), CEx, "UploadAllCachedSubmittedExams", "Attempt to periodically upload exam responses has failed...", Convert.ToInt32(EErrorCodes.UPLOADEXAMRESPONSESFAILEDID));
            }
            catch (ThreadAbortException TAEx)
            {
                Logger.GetInstance().LogException(TAEx, "UploadAllCachedSubmittedExams", "Attempt to periodically upload exam responses has failed...", Convert.ToInt32(EErrorCodes.SUBMITEXAMTHREADFAILED));
            }
            catch (Exception Ex)
            {
                Logger.GetInstance().LogError("General Error : " + Ex.Message, "UploadAllCachedSubmittedExams", "Attempt to periodically upload exam responses has failed...", Convert.ToInt32(EErrorCodes.TCPSERVERFAILED));
                // For general errors the loop is handed to UploadAllCachedSubmittedExamsThread
                // after logging; CCoreException and abort end the loop with only a log entry.
                UploadAllCachedSubmittedExamsThread();
            }
        }
        /// <summary>
        /// Returns a random value in [base - base/15, base + base/15). For example, 60 gives jitter
        /// 4 and a value from 56 to 63, because Random.Next excludes its upper bound. A base below
        /// 15 gives jitter 0 and Next(b, b) returns b. A negative base makes the lower bound larger
        /// than the upper, and Random.Next throws.
        /// </summary>
        private int GetJitteredTimebetweenServerCalls(int baseTimeSeconds)
        {
            int jitter = baseTimeSeconds / 15;

            int halfTime = baseTimeSeconds - jitter;
            int total = baseTimeSeconds + jitter;

            return random.Next(halfTime, total);
        }
        private string ExecuteWithLock(Action action)
        {
            Logger.GetInstance().LogDebugEvent("Communications", "SubmitExamLockPath", "Attempt lock request thread", Convert.ToInt32(EErrorCodes.SUBMITEXAMLOCKPATHHIT));
            try
            {
                // Holding m_flexThreadLocker means only one action runs at a time across threads
                // that share this instance. The success reply is built inside the lock.
                lock (m_flexThreadLocker)
                {
                    action();
                    return buildReturnData(m_helper.BuildSuccessfulResult(string.Empty), "submitExamResult");
                }
            }
            catch (XmlException EX)
            {
                // XmlException is caught first so it is logged with the SUBMITEXAMFAILEDID code.
                // Like the other failure paths, it sends the admin-console error tag and returns
                // the error string without passing it through buildReturnData.
                Logger.GetInstance().LogCriticalError(EX.Message, "Communications Layer", "SubmitExam", Convert.ToInt32(EErrorCodes.SUBMITEXAMFAILEDID));
                buildReturnDataOnErrorForAdminConsole("submitExamResultError");
                return m_helper.BuildFullReturn(EX.Message, Convert.ToInt32(EErrorCodes.SUBMITEXAMFAILEDID));
            }
            catch (CCoreException CEx)
            {
                Logger.GetInstance().LogCriticalError(CEx.Message, "Communications Layer", "SubmitExam", Convert.ToInt32(EErrorCodes.SUBMITEXAMFAILEDID));
                buildReturnDataOnErrorForAdminConsole("submitExamResultError");
                return m_helper.BuildFullReturn(CEx.Message, CEx.ErrorCode);
            }
            catch (Exception EX)
            {
                Logger.GetInstance().LogCriticalError(EX.Message, "Communications Layer", "SubmitExam", Convert.ToInt32(EErrorCodes.SUBMITEXAMFAILEDID));
                buildReturnDataOnErrorForAdminConsole("submitExamResultError");
                return m_helper.BuildFullReturn(EX.Message, Convert.ToInt32(EErrorCodes.SUBMITEXAMFAILEDID));
            }
        }
        private void SetAutoSyncEnabled(bool enabled)
        {
            m_syncController.ToggleAutoSync(enabled);
        }
        private void UpdateExamResponseLocalFile(string examResponse, string client, int userId)
        {
            try
            {
                string tmpStyleProfileManifestSetting = string.Empty;
                // The manifest is wrapped in CDATA so that its markup goes into the reply as text.
                string msg = @"<StyleProfileManifestSetting><![CDATA[{0}]]></StyleProfileManifestSetting>";

                try
                {
                    tmpStyleProfileManifestSetting = m_localExam.GetStyleProfileManifestXML(examResponse, userId);
                }
                catch (System.Exception e)
                {
                    // If the manifest fails, the exception message goes into an Error element in
                    // its place, and the reply is still sent.
                    tmpStyleProfileManifestSetting = e.Message;
                    msg = @"<Error><![CDATA[{0}]]></Error>";
                }

                msg = string.Format(msg, tmpStyleProfileManifestSetting);


                //Build xml block here
                buildReturnData(msg, "populateExamResponseCache");
            }
            catch (Exception Ex)
            {
                Logger.GetInstance().LogCriticalError(Ex.Message, "UpdateExamResponseLocalFile", "Communications", Convert.ToInt32(EErrorCodes.UPDATEEXAMRESPONSELOCALFILEFAILEDID));
                // Any failure while building or sending the reply is rethrown as a CCoreException
                // built from Ex.InnerException, with the UPDATEEXAMRESPONSELOCALFILEFAILEDID code.
                throw new CCoreException(Ex.InnerException, EErrorCodes.UPDATEEXAMRESPONSELOCALFILEFAILEDID);
            }
        }
        private string AcceptKeycode(string keyCode, string hash, bool preCacheMode, BatteryKeycode currentKeycodeParams)
        {
            string validateKeycodeReturn = string.Empty;

            // When offline, the assessment service is not called and an empty validation result
            // goes to AcceptKeycodeCore.
            if (m_connection.IsConnected)
            {
                // The resolver picks the service for this keycode before it is validated.
                validateKeycodeReturn = m_assessmentServiceResolver.GetByKeycode(keyCode).ValidateKeycode(keyCode, hash, preCacheMode);
            }

            return AcceptKeycodeCore(keyCode, hash, preCacheMode, currentKeycodeParams, validateKeycodeReturn);
        }
        private void ApplyDeliveryPlatformCheck(ref string response, string deliveryPlatform)
        {
            XDocument doc = XDocument.Parse(response);
            // The root must carry an errorCode attribute; without one, reading Value throws
            // NullReferenceException.
            XAttribute errorAttribute = doc.Root.Attribute("errorCode");
            string errorCode = errorAttribute.Value;

            // A response that already reports an error is left exactly as it was.
            if (errorCode != "0")
                return;

            // The mismatch code replaces 0 only when the platform does not match and a switch to
            // the HTML or Flash driver is pending.
            if (!m_localExam.IsDeliveryPlatformMatch(deliveryPlatform)
                && (_switchToHtmlDriverEventArgs != null || _switchToFlashDriverEventArgs != null))
            {
                errorCode = Convert.ToInt32(EErrorCodes.DELIVERYPLATFORMMISMATCH).ToString();
            }

            errorAttribute.Value = errorCode;
            // A successful response is always written back without formatting, even when its code
            // stays 0.
            response = doc.ToString(SaveOptions.DisableFormatting);
        }
        #endregion
        #endregion
    }
}
