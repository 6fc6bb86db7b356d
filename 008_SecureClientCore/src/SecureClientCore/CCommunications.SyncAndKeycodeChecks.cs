/*
 * Handles sync-centre requests, the auto-sync toggle, keycode pre-validation and client start-up,
 * a background upload loop, UI log events, the style profile manifest and keycode reply
 * preparation for the communications class. Most request methods call the sync controller or the
 * local exam object, wrap the result with m_helper.BuildFullReturn, and hand it to buildReturnData
 * under a reply key; a CCoreException is logged and sent back as an error reply. Keycode
 * pre-validation takes the suffix from the keycode, checks it against the local custom client
 * JSON, and sets the service URLs from the CMS lookup. It then requires the lookup's deferred flag
 * to match whether that JSON exists, and only after that starts communications and points the
 * database and file store at the suffix. m_isServerCommunicationThreadRunning keeps the upload
 * loop going and is cleared when that thread is stopped.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SecureClientCore.Data;
using SecureClientCore.Model;
using SecureClientCore.Utility;
using SecureClientCore.Utility.CommsMonitor;
using SecureClientCore.Web;
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml;
using System.Xml.Linq;

namespace SecureClientCore
{
    public partial class CCommunications :
        CCommunicationsCommon, ICommunications, IDisposable
    {
        /// <summary>
        /// Get Centre sync information from a suffix
        /// </summary>
        /// <param name="sudffix"></param>
        public void GetCentreSyncIdsFromSuffixId(string sudffix)
        {
            // Only CCoreException is caught here, so any other exception from the controller
            // propagates to the caller.
            try
            {
                DataTable returnTable = m_syncController.GetCentreSyncInfoFromId(sudffix);

                string returnTableString = "";
                // Each row adds its own wrapper, so rows with sync_id 4 and 9 give
                // "<Syncs><SyncId>4</SyncId></Syncs><Syncs><SyncId>9</SyncId></Syncs>"; an empty
                // table leaves the body empty, and it is still returned with NoError.
                for (int i = 0; i < returnTable.Rows.Count; i = i + 1)
                {
                    returnTableString = returnTableString + "<Syncs><SyncId>" + returnTable.Rows[i]["sync_id"] + "</SyncId></Syncs>";
                }

                returnTableString += "";

                returnTableString = m_helper.BuildFullReturn(returnTableString, EErrorCodes.NoError);

                buildReturnData(returnTableString, XMLStructKeys.GET_CENTRE_SYNCS);
            }
            catch (CCoreException e)
            {
                SecureClientCore.Logging.Logger.GetInstance().LogException(e, EMessageType.duff_exam, LogEventType.Fatal, LogCategory.Service); ;
                // The error reply uses the same GET_CENTRE_SYNCS key as a success, so the receiver
                // tells them apart by the error code inside the built return.
                buildReturnData(m_helper.BuildFullReturn(e.Message, e.ErrorCode), XMLStructKeys.GET_CENTRE_SYNCS);
            }
        }


        /// <summary>
        /// Validates the Centre Code for a sync value
        /// </summary>
        /// <param name="centreCode"></param>
        public void ValidateSyncCentreCode(string suffix, string centreCode, int userId)
        {
            try
            {
                // The controller returns an already built reply string, which is passed through
                // unchanged rather than wrapped again by m_helper.
                string returnString = m_syncController.ValidateCentreCode(suffix, centreCode, userId);
                buildReturnData(returnString, XMLStructKeys.VALIDATE_CODE);
            }
            catch (CCoreException e)
            {
                SecureClientCore.Logging.Logger.GetInstance().LogException(e, XMLStructKeys.VALIDATE_CODE, LogEventType.Fatal, LogCategory.Service); ;
                buildReturnData(m_helper.BuildFullReturn(e.Message, e.ErrorCode), XMLStructKeys.VALIDATE_CODE);
            }
        }

        /// <summary>
        /// Validates the Centre Id for a sync value
        /// </summary>
        /// <param name="centreId"></param>
        public void ValidateSyncCentreId(string suffix, int centreId, int userId)
        {
            try
            {
                // Shares the VALIDATE_CODE reply key with ValidateSyncCentreCode, so both checks
                // answer on the same channel.
                string returnString = m_syncController.ValidateCentreId(suffix, centreId, userId);
                buildReturnData(returnString, XMLStructKeys.VALIDATE_CODE);
            }
            catch (CCoreException e)
            {
                SecureClientCore.Logging.Logger.GetInstance().LogException(e, XMLStructKeys.VALIDATE_CODE, LogEventType.Fatal, LogCategory.Service); ;
                buildReturnData(m_helper.BuildFullReturn(e.Message, e.ErrorCode), XMLStructKeys.VALIDATE_CODE);
            }
        }

        /// <summary>
        /// Tell the sync controller to update or insert data for a sync
        /// </summary>
        public void SaveOrUpdateSync(string suffix, int userId, int centreId, bool enabled, int syncId)
        {
            try
            {
                // The id returned by the controller, which may differ from the syncId passed in
                // when a new sync is inserted, becomes the body of the success reply.
                int id = m_syncController.SaveOrUpdateSync(suffix, userId, centreId, enabled, syncId);

                string returnTableString = m_helper.BuildFullReturn(id.ToString(), EErrorCodes.NoError);

                buildReturnData(returnTableString, XMLStructKeys.INSERT_OR_UPDATE);
            }
            catch (CCoreException e)
            {
                SecureClientCore.Logging.Logger.GetInstance().LogException(e, XMLStructKeys.INSERT_OR_UPDATE, LogEventType.Fatal, LogCategory.Service); ;
                buildReturnData(m_helper.BuildFullReturn(e.Message, e.ErrorCode), XMLStructKeys.INSERT_OR_UPDATE);
            }
        }

        /// <summary>
        /// toggleautosync
        /// </summary>
        /// <param name="state"></param>
        public void ToggleAutoSync(int state)
        {
            // Convert.ToBoolean maps 0 to false and any other value to true, so state 2 also
            // enables auto-sync.
            try
            {
                (new doToggleAutoSync(doToggle)).BeginInvoke(Convert.ToBoolean(state), null, null);

                // BeginInvoke returns at once, so this success reply is sent before doToggle has
                // run, and a failure inside the toggle never reaches this reply.
                buildReturnData(m_helper.BuildFullReturn("", EErrorCodes.NoError), XMLStructKeys.TOGGLE_AUTOSYNC);
            }
            catch (CCoreException e)
            {
                SecureClientCore.Logging.Logger.GetInstance().LogException(e, XMLStructKeys.TOGGLE_AUTOSYNC, LogEventType.Fatal, LogCategory.Service); ;
                // Unlike the other handlers, the error path uses BuildReturnDataOnError and passes
                // no reply key.
                BuildReturnDataOnError(m_helper.BuildFullReturn(e.Message, e.ErrorCode));
            }
        }

        /// <summary>
        /// accept a keycode confirmation from the backend server
        /// </summary>
        public void AcceptKeycode(string keyCode, string hash, bool preCacheMode, SecureClientCore.CommandLineArgs.BatteryKeycode currentKeycodeParams, string validateKeycodeReturn)
        {
            // Takes the server's validation reply as given and formats it along the same path
            // ValidateTheKeycode uses, without calling the assessment service again.
            PrepareKeyCodeResponseForFlash(keyCode, hash, preCacheMode, currentKeycodeParams, validateKeycodeReturn);
        }

        /// <summary>
        /// set the exam language
        /// </summary>
        /// <param name="a"></param>
        private void SetExamLanguage(string a)
        {
            XmlDocument document = new XmlDocument();
            // LoadXml throws XmlException on malformed input, and nothing here catches it.
            document.LoadXml(a);
            // The //Language XPath matches the first Language element at any depth; when there is
            // none, the exam language keeps its previous value.
            XmlNode languageNode = document.SelectSingleNode("//Language");
            if (languageNode != null)
            {
                m_localExam.ExamLanguage = languageNode.InnerText;
            }
        }

        /// <summary>
        /// intialise the communications
        /// </summary>
        private void InitialiseCommunications()
        {
            try
            {
                // The singleton copies this instance's master flag, and only a master connection
                // marks itself running and starts an immediate connection check.
                CConnection.GetInstance().MasterConnection = this.m_masterConnection;

                if (CConnection.GetInstance().MasterConnection)
                {
                    CConnection.GetInstance().IsRunning = true;
                    m_connection.RunConnectionCheck();
                }
                // The null guard means a repeated call reuses the existing status-check thread
                // instead of starting a second one.
                if (m_commsCheckThread == null)
                {
                    m_commsCheckThread = new Thread(new ThreadStart(m_connection.CheckConnectionStatusThread));
                    m_commsCheckThread.Start();
                }
            }
            catch (CCoreException initEx)
            {
                SecureClientCore.Logging.Logger.GetInstance().LogCriticalError(initEx.Message, EMessageType.general_error, LogEventType.Debug, LogCategory.Startup);
                Dispose();
                // Disposes this instance before rethrowing, and appends the code to the text, e.g.
                // "Timeout Error Code: 12".
                throw new CCommsException(String.Concat(initEx.Message, " Error Code: ", initEx.ErrorCode.ToString()));
            }
        }

        /// <summary>
        /// Validate Suffix with deferred json
        /// </summary>
        /// <param name="aKeycode"></param>
        private bool validateSuffix(string aKeycode)
        {
            // The file is looked for in the application's base directory under the configured
            // custom client file name.
            string json = AppDomain.CurrentDomain.BaseDirectory + SecureClientCore.Properties.Settings.Default.CUSTOM_CLIENT_FILENAME;

            if (File.Exists(json))
            {
                // The flag is set only when the file exists and is not cleared otherwise; the
                // pre-validation later compares it with the CMS deferred setting.
                this.m_deferredJsonExists = true;
                var customClientParameter = JsonConvert.DeserializeObject<SecureClientCore.Utility.CustomClientParameters>(File.ReadAllText(json));

                // The comparison is ordinal, so it is case-sensitive: "ab12" does not match
                // "AB12".
                if (String.Equals(customClientParameter.Suffix, aKeycode, StringComparison.Ordinal) == true)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// get the user credentials if the response is unified
        /// </summary>
        /// <param name="a"></param>
        private bool unifiedClientKeycodePreValidation(string a)
        {
            // Remains false on every early return and on any caught CCoreException, because it
            // becomes true only after SetClientCode completes.
            bool validated = false;

            string errorOrgName = null;
            try
            {
                // The suffix is the four characters at index 7 through 10, so the keycode needs at
                // least 11 characters; a shorter one throws ArgumentOutOfRangeException, which the
                // CCoreException handler below does not catch.
                var finalSuffix = a.Substring(7, 4);

                if (!validateSuffix(finalSuffix))
                    return false;

                var suffixUrl = m_aKeycodeCmsLookup.GetDeliveryServiceUrl(a);

                // An empty delivery URL is stored as "", and the assessment service root then
                // falls back to the secure assess server root.
                ConstantsFactory.GetConstants().DELIVERY_ROOT = (string.IsNullOrEmpty(suffixUrl) == false) ? suffixUrl : "";
                ConstantsFactory.GetConstants().SERVER_ROOT = m_aKeycodeCmsLookup.GetSecureAssessUrl(a);

                string RootUrl = (string.IsNullOrEmpty(suffixUrl) == false) ? suffixUrl : ConstantsFactory.GetConstants().SERVER_ROOT;

                //To resolve api service
                this.m_assessmentServiceResolver.SetUrl(RootUrl + ConstantsFactory.GetConstants().ASSESSMENTSERVICE_URL);

                // A deferred keycode needs the local JSON and a non-deferred one must not have it;
                // a mismatch is logged with the message for whichever side was found and stops
                // start-up before communications are initialised.
                if (m_aKeycodeCmsLookup.IsDeferred != m_deferredJsonExists)
                {
                    SecureClientCore.Logging.Logger.GetInstance().LogCriticalError((m_deferredJsonExists ? DeliveryErrorMessages.DeferredJsonExists : string.Format(DeliveryErrorMessages.DeferredJsonUnavaileble, m_aKeycodeCmsLookup.DeferredVersion))
                        , EMessageType.fatal_error, LogEventType.Debug, LogCategory.Startup);
                    return false;
                }

                InitialiseCommunications();
                SetClientCode(finalSuffix);
                validated = true;
            }
            catch (CCoreException cException)
            {
                SecureClientCore.Logging.Logger.GetInstance().LogException(cException, EMessageType.fatal_error, LogEventType.Debug, LogCategory.Startup);
                string returnData = string.Empty;
                // Only the reply key depends on the connection role: the master answers on
                // VALIDATE_KEYCODE and a clone on VALIDATE_KEYCODE_CLONE_CONNECTION.
                switch (m_masterConnection)
                {
                    case true:
                        returnData = Resources.x1.XMLStructKeys.VALIDATE_KEYCODE;
                        validated = false;
                        break;
                    case false:
                        returnData = Resources.x1.XMLStructKeys.VALIDATE_KEYCODE_CLONE_CONNECTION;
                        break;
                }
                buildReturnData(m_helper.BuildFullReturn(cException.Message, cException.ErrorCode), returnData);
            }

            return validated;
        }


        private void SetClientCode(string suffix)
        {
            // The database is repointed at the suffix first; the exams directory is then cleaned
            // and the local file store set up before ClientCode is published.
            DataBaseQueries.GetInstance().ChangeToPointAtSuffix(suffix);

            m_localExam.CleanExamsDirectoryOnstart();
            m_localExam.SetupLocalFileStore();

            CHelperMethods.ClientCode = suffix;
        }

        /// <summary>
        /// kill upload all cached submitted exams thread if its running
        /// </summary>
        private void killUploadAllCachedSubmittedExamsThread()
        {
            if (m_uploadAllCachedSubmittedExamsThread != null)
            {
                // The running flag is cleared only when the thread is still alive; Abort is called
                // in either case.
                if (m_uploadAllCachedSubmittedExamsThread.IsAlive)
                {
                    m_isServerCommunicationThreadRunning = false;
                }
                m_uploadAllCachedSubmittedExamsThread.Abort();
            }
        }



        private void InvokeServerCommunicationTimer()
        {
            try
            {
                // Each pass uploads exam status, navigation and responses, then sleeps a
                // randomised interval, until another thread clears the running flag.
                while (m_isServerCommunicationThreadRunning)
                {
                    UploadExamStatusUserNavigationAndItemResponsesToServerEvent();

                    Thread.Sleep(RandomiseTheUploadDirtyResponsesValue(m_localExam.UploadDirtyResponses));
                }
            }
            catch (CCoreException cErr)
            {
                SecureClientCore.Logging.Logger.GetInstance().LogException("CServerCommunications::InvokeServerCommunicationTimer - uncaught exception in server communication thread. Error Code Value: " + cErr.ErrorCode.ToString(), cErr,
                    EMessageType.general_error, LogEventType.Debug, LogCategory.Service);
            }
            catch (ThreadAbortException tAEx)
            {
                SecureClientCore.Logging.Logger.GetInstance().LogException(tAEx, EMessageType.general_error, LogEventType.Debug, LogCategory.Service);
            }
            catch (Exception e)
            {
                SecureClientCore.Logging.Logger.GetInstance().LogError("CServerCommunications::InvokeServerCommunicationTimer - " + e.Message,
                    EMessageType.general_error, LogEventType.Debug, LogCategory.Service);
                // A general exception restarts the upload work through
                // CreateAndStartUploadCachedExamsThread, whereas a CCoreException or a thread
                // abort only logs and lets this loop end.
                CreateAndStartUploadCachedExamsThread();
            }
        }

        /// <summary>
        /// randomises the uploaddirtyresponses value
        /// </summary>
        /// <param name="defaultVal"></param>
        private int RandomiseTheUploadDirtyResponsesValue(int defaultVal)
        {
            int upperRandomNumber, lowerRandomNumber;
            // With an input of 10000 the variance is 2000 and the result falls in [8000, 12000),
            // because Random.Next excludes the upper bound; an input below 5 gives a variance of
            // 0, and the result equals the input.
            int variance = defaultVal / 5;

            lowerRandomNumber = defaultVal - variance;
            upperRandomNumber = defaultVal + variance;

            return random.Next(lowerRandomNumber, upperRandomNumber);
        }

        /// <summary>
        /// set the candidate page event in the logs
        /// </summary>
        /// <param name="action"></param>
        private string setCandidateUIEventInLogs(System.Action action)
        {
            string returnString = null;

            //Debug log
            Logging.Logger.GetInstance().LogDebugEvent("SetCandidateUIEventInLogs", EMessageType.general_error, LogEventType.Debug, LogCategory.Service);

            try
            {
                // Holding m_flexThreadLocker makes concurrent callers run their actions and build
                // their replies one at a time.
                lock (m_flexThreadLocker)
                {
                    action();
                    // On success the method returns what buildReturnData produced, not the bare
                    // acknowledgement.
                    returnString = buildReturnData(m_helper.BuildSuccessfulResult(Resources.x1.SecureServerConstants.CandidateUIEventInLogsAcknowledge), XMLStructKeys.LOGEVENT);
                }
            }
            catch (XmlException e)
            {
                Logging.Logger.GetInstance().LogCriticalError(e.Message, EMessageType.general_error, LogEventType.Debug, LogCategory.Service);

                // On any failure the method returns the built error text itself, after also
                // sending it to the admin console; XML and unexpected errors get
                // TechDataValidationError, while a CCoreException keeps its own code.
                returnString = m_helper.BuildFullReturn(e.Message, EErrorCodes.TechDataValidationError);
                buildReturnDataOnErrorForAdminConsole(returnString);
            }
            catch (CCoreException e)
            {
                Logging.Logger.GetInstance().LogCriticalError(e.Message, EMessageType.general_error, LogEventType.Debug, LogCategory.Service);

                returnString = m_helper.BuildFullReturn(e.Message, e.ErrorCode);
                buildReturnDataOnErrorForAdminConsole(returnString);
            }
            catch (Exception e)
            {
                Logging.Logger.GetInstance().LogCriticalError(e.Message, EMessageType.general_error, LogEventType.Debug, LogCategory.Service);

                returnString = m_helper.BuildFullReturn(e.Message, EErrorCodes.TechDataValidationError);
                buildReturnDataOnErrorForAdminConsole(returnString);
            }

            return returnString;
        }

        /**
          * call the doToggleAutosync from the syncController
          * so we can run this in a background thread
          * 
        */
        private void doToggle(bool state)
        {
            // Runs on the thread started by ToggleAutoSync's BeginInvoke, not on the request
            // thread.
            m_syncController.ToggleAutoSync(state);
        }


        /// <summary>
        /// Gets the style profile manifest
        /// </summary>
        /// <param name="clientGuid"></param>
        /// <param name="configId"></param>
        /// <param name="styleProfileId"></param>
        private void getStyleProfileManifestXML(string clientGuid, string configId, int styleProfileId)
        {
            try
            {
                string styleManifestString = String.Empty;

                // The reply key is a format template that receives the manifest in place of {0}.
                string readString = Resources.x1.XMLStructKeys.GET_STYLE_PROFILE_MANIFEST;

                try
                {
                    // If reading the manifest fails, its exception message becomes the payload and
                    // the error template replaces the success one, so this case still produces a
                    // normal reply.
                    styleManifestString = m_localExam.GetStyleProfileManifestXML(clientGuid, styleProfileId);
                }
                catch (Exception styleProfileManifestEx)
                {
                    styleManifestString = styleProfileManifestEx.Message;
                    readString = Resources.x1.XMLStructKeys.GET_STYLE_PROFILE_MANIFEST_ERROR;
                }

                readString = String.Format(readString, styleManifestString);

                //write response
                buildReturnData(readString, Resources.x1.XMLStructKeys.STUDENT_FUNCTION);
            }
            catch (Exception e)
            {
                SecureClientCore.Logging.Logger.GetInstance().LogCriticalError(e.Message, EMessageType.get_style_profile_manifest, LogEventType.Debug, LogCategory.Service);
                // Failures outside the manifest read, such as formatting or sending the reply, are
                // rethrown as CCoreException with StyleProfileUpdateError, built from the caught
                // exception's inner exception.
                throw new CCoreException(e.InnerException, EErrorCodes.StyleProfileUpdateError);
            }
        }

        #region Communication for new keycode validation
        /// <summary>
        /// Validates the keycode with the assessment service and prepares the response.
        /// </summary>
        /// <param name="keyCode"></param>
        private string ValidateTheKeycode(string keyCode, string hash, bool preCacheMode, SecureClientCore.CommandLineArgs.BatteryKeycode currentKeycodeParams)
        {
            string validateKeycodeReturn = string.Empty;

            // When there is no connection, the service is not called and an empty validation reply
            // is passed on for formatting.
            if (m_connection.IsConnected)
            {
                // The resolver selects the assessment service instance from the keycode before
                // validation is requested.
                validateKeycodeReturn = m_assessmentServiceResolver.GetByKeycode(keyCode).ValidateKeycode(keyCode, hash, preCacheMode);
            }

            return PrepareKeyCodeResponseForFlash(keyCode, hash, preCacheMode, currentKeycodeParams, validateKeycodeReturn);
        }

        /// <summary>
        /// Check for Delivery Platform mismatch returned from server
        /// </summary>
        /// <param name="a"></param>
        private void checkForDeliveryPlatformMisMatch(ref string a, string suffix)
        {
            XDocument doc = XDocument.Parse(a);
            // The root element must carry the action attribute; replies whose action is not Fail
            // are left untouched.
            XAttribute action = doc.Root.Attribute(Resources.x1.SecureServerConstants.Action);
            string actionReturn = action.Value;

            if (actionReturn != Resources.x1.SecureServerConstants.Fail)
            {
                return;
            }

            // A failed reply is relabelled only when the suffix's delivery platform does not match
            // and a switch to the HTML or Flash driver is pending; the action then becomes the
            // enum name DeliveryPlatformMisMatch.
            if (!m_localExam.IsDeliveryPlatformMatch(suffix) && (_switchToHtmlDriverEventArgs != null || _switchToFlashDriverEventArgs != null))
            {
                actionReturn = EErrorCodes.DeliveryPlatformMisMatch.ToString();
            }

            action.Value = actionReturn;
            // Every failed reply is rewritten through the ref parameter without formatting, even
            // when the action value is unchanged.
            a = doc.ToString(SaveOptions.DisableFormatting);
        }

        #endregion //Communication for new keycode validation
    }
}
