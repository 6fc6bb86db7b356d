/*
 * Sets up a locally held exam from a keycode, checks the exam's server state before an advanced
 * download, sends the exam duration to the server, stores uploaded assets, hashes strings and sets
 * the exam's deletion date. SetUpExam must run first: it reads the keycode row from local data,
 * decrypts the structure XML into m_StructureXml, parses m_ExamInstanceId and stores the server's
 * ExamInstanceIsLive value in _candidateTokenStorage. StartAdvancedDownloadExam then uses that
 * token and instance id, and GetErrorFromExamState turns the server state into a bool plus
 * ErrorCodeOnUpload. Both duration methods read m_StructureXml and m_token, send the duration,
 * then mark the section's ReviewAfter attribute as "1" and re-save the encrypted structure under
 * m_data.StructureLock.
 */
namespace SecureClientCore.Local
{
    using System;
    using System.Text;
    using System.Xml;
    using SecureClientCore.Crypto;
    using SecureClientCore.Utility;
    using SecureClientCore.Data;
    using SecureClientCore.Data.FileStorage;
    using SecureClientCore.Data.Services.CachedItem;
    using SecureClientCore.Data.Services.Document;
    using SecureClientCore.Data.Services.Element;
    using SecureClientCore.Data.Services.ElementDisplayMap;
    using SecureClientCore.Data.Services.ElementIndex;
    using System.Data;
    using SecureClientCore.Logging;
    using SecureClientCore.Model;
    using SecureClientCore.Interface;
    using System.Security;
    using SecureClientCore.Data.Cache;
    using SecureClientCore.Web;
    using Surpass.ExternalAdaptive.ApiSdk.Models;
    using SecureClientCore;
    using System.Web.Script.Serialization;
    using Surpass.Common.Utility;
    using Surpass.Common.Hashing;
    using Surpass.AuditAndWebStatistics.Public.Protos;

    using System.Linq;
    using SecureClientCore.Data.Services.MultipleKeycodes;
    using SecureClientCore.Data.FileStorage.FileHandler;
    using SecureClientCore.Data.FileStorage.FileHandler.FileHandlerExtensions;
    using SecureClientCore.Data.FileStorage.FileWriter;
    using SecureClientCore.Data.Services.DocumentDisplayMap;
    using SecureClientCore.Data.Services.Item;
    using SecureClientCore.Data.Services.Part;
    using SecureClientCore.Data.Services.Section;
    using SecureClientCore.Data.Services.StructureFootPrint;
    using SecureClientCore.Data.Services.Structure;
    using Surpass.Common.Marking.StructureToLocalDataStore.StructureModel;
    using SecureClientCore.Data.FileStorage.FileWriterBuilder;
    using SecureClientCore.Data.FileStorage.FileReaderBuilder;
    using SecureClientCore.Data.FileStorage.FileReader;
    using Surpass.Common.Utility.GzipService;
    using SecureClientCore.Utility.ExecutionWithRetries;

    /// <summary>
    /// Class that wraps up all data needed for the local functions. Methods provided allow you to setup a local exam on both the local exam database and the deadboxes xml storage area.
    /// </summary>
    public partial class CLocalExam : CLocalExamBase, ILocalExam, IDisposable
    {
        #region Public Methods
        

        /// <summary>
        /// First stage of exam setup where we get the basic information (token, name...) from the WS/local database.
        /// </summary>
        public void SetUpExam(string keycode, string inviligateToken, string secureClientAdminToken = null)
        {
            string keyCandidateName = "";
            string keyCandidateToken = "";

            try
            {
                // Only the first row of the keycode lookup is read. Every value below is taken
                // from that row as text.
                DataTable result = m_data.ValidateKeyCode(keycode);
                string sxml = result.Rows[0]["structureexmak"].ToString();
                string speakerlink = result.Rows[0]["speakerlink"].ToString();
                string resumeLink = result.Rows[0]["resumeLink"].ToString();
                int duration = -1;
                int.TryParse(result.Rows[0]["duration"].ToString(), out duration);
                bool isAdvanced = false;
                // bool.TryParse leaves false for any text other than "true" or "false"
                // (case-insensitive), so an unreadable externalmarker or isauthorcandidate value
                // is rejected by the checks below just like a stored false.
                bool.TryParse(result.Rows[0]["externalmarker"].ToString(), out isAdvanced);
                bool cacheMode = false;
                bool.TryParse(result.Rows[0]["isauthorcandidate"].ToString(), out cacheMode);
                int examUploadSettings = -1;
                // The parsed value is kept as m_examCacheMode further down. A failed parse leaves
                // 0.
                bool convert = int.TryParse(result.Rows[0]["structurecacheitemtoupload"].ToString(), out examUploadSettings);

                // All three strings are needed later: sxml is decrypted into the structure
                // document, and speakerlink and resumeLink are joined into the XML that gives the
                // exam instance id.
                if (string.IsNullOrEmpty(sxml) || string.IsNullOrEmpty(resumeLink) || string.IsNullOrEmpty(speakerlink) || duration == -1)
                {
                    m_logger.LogCriticalError("Failed to retrieve exam definition (invalid/missing keycode) for keycode: " + keycode, "CSetupExam.cs", "SetUpExam", 1007);
                    //EErrorCodes.CANNOT_RETRIEVE_EXAM_SUMMARY = 342
                    throw new CCoreException(EErrorCodes.CANNOT_RETRIEVE_EXAM_SUMMARY); 
                }
                // Both flags must be true for setup to go on. Each failure has its own error code,
                // so a caller can tell which check failed.
                if (!isAdvanced)
                {
                    //EErrorCodes.SETUP_EXAM_NONADVANCED_CLIENT_ON_ADVANCED_EXAM = 969
                    throw new CCoreException(EErrorCodes.SETUP_EXAM_NONADVANCED_CLIENT_ON_ADVANCED_EXAM);
                }
                if (!cacheMode)
                {
                    //EErrorCodes.SETUP_EXAM_ADVANCED_CLIENT_ON_CACHED_EXAM = 970
                    throw new CCoreException(EErrorCodes.SETUP_EXAM_ADVANCED_CLIENT_ON_CACHED_EXAM);
                }

                // The field is replaced before loading, so a failed decrypt or parse leaves it
                // holding an empty document.
                m_StructureXml = new XmlDocument();

                //Inflate the XML
                m_StructureXml.LoadXml(m_Encryptor.Decrypt(sxml, m_EncryptionPasswordForLocalData, true));
                // m_keycode is set here and used later by SetDeletionDate and in the instance hash
                // below.
                m_keycode = keycode;

                keyCandidateName = string.Empty;
                keyCandidateToken = string.Empty;

                if (m_keycode != string.Empty)
                    m_data.GetCandidateInfo(m_keycode, out m_examName, out keyCandidateName, out keyCandidateToken);

                // SecurityElement.Escape replaces <, >, &, " and ' with XML entities, so "A & B"
                // is stored as "A &amp; B" and can be placed inside XML text safely.
                m_qualificationName = System.Security.SecurityElement.Escape(keyCandidateName);      //  For document header
                m_candidateName = System.Security.SecurityElement.Escape(keyCandidateToken);
                // The invigilator token is kept for the duration calls and is the fallback token
                // for the admin console validation below.
                m_token = inviligateToken;
                m_examCacheMode = examUploadSettings;

                // The start string, both links and the end string must together form one
                // well-formed document with a Result root that has a resumable child. If they do
                // not, LoadXml throws an XmlException, which the catch below handles.
                StringBuilder builder = new StringBuilder(m_returnStringStart);
                builder.Append(speakerlink);
                builder.Append(resumeLink);
                builder.Append(m_returnStringEnd);
                XmlDocument xdoc = new XmlDocument();
                xdoc.LoadXml(builder.ToString());
                var xmlnode = xdoc.SelectSingleNode(@"Result/resumable");
                if (xmlnode == null)
                {
                    m_logger.LogCriticalError("Failed to retrieve exam definition (can't find exam instance Id)", "CSetupExam.cs", "SetUpExam", 1008);
                    throw new CCoreException(EErrorCodes.CANNOT_RETRIEVE_EXAM_INSTANCE_ID);
                }
                // int.TryParse writes 0 when the text is not a number, so both "abc" and a literal
                // "0" end in the 1009 error below.
                int.TryParse(xmlnode.InnerText, out m_ExamInstanceId);
                if (m_ExamInstanceId == 0)
                {
                    m_logger.LogCriticalError("Failed to retrieve exam definition (can't parse exam instance Id)", "CSetupExam.cs", "SetUpExam", 1009);
                    throw new CCoreException(EErrorCodes.CANNOT_RETRIEVE_EXAM_INSTANCE_ID);
                }

                ExamLanguage = GetNodeValue(xdoc, "ExamLanguage", "en");


                string examServiceResponse = "";

                // Setup needs a server connection. When offline it fails with
                // SETUP_EXAM_NOT_CONNECTED_TO_SERVER instead of going on with local data only.
                if (CConnection.GetInstance().IsConnected)
                {
                    // The hash input is the instance id in decimal followed by the keycode. Id 42
                    // with keycode "ABC" hashes "42ABC" with m_salt. StartAdvancedDownloadExam
                    // hashes only the id.
                    string examinstancesHash = m_helperMethods.HashStringUTF8(m_ExamInstanceId.ToString() + m_keycode, m_salt);

                    // An admin console token is sent when one is supplied; otherwise the
                    // invigilator token is used.
                    examServiceResponse = m_assessmentServiceWeb.ValidateKeycodeForSecureClientAdminConsole(m_keycode, m_ExamInstanceId, secureClientAdminToken == null ? m_token : secureClientAdminToken, examinstancesHash);

                    // A reply that starts with an XML declaration counts as success. Any other
                    // reply is treated as error text and carried inside the exception.
                    if (!examServiceResponse.StartsWith("<?xml"))
                    {
                        throw new CCoreException(examServiceResponse, EErrorCodes.SET_UP_EXAM_EVALUATING_EXAM_OPTIONS_WS_FAILED);
                    }
                }
                else
                {
                    throw new CCoreException(EErrorCodes.SETUP_EXAM_NOT_CONNECTED_TO_SERVER);
                }


                // check that we get the right instance
                XmlDocument docResult = new XmlDocument();
                docResult.LoadXml(examServiceResponse);
                // The text of ExamInstanceIsLive is what StartAdvancedDownloadExam later sends as
                // its token, so a missing or empty node stops setup.
                XmlNode node = docResult.SelectSingleNode("Result/ExamInstanceIsLive");
                if (node == null)
                {
                    m_logger.LogCriticalError("Failed to retrieve exam definition (can't find exam instance Id)", "CSetupExam.cs", "SetUpExam", 1011);
                    throw new CCoreException(EErrorCodes.SET_UP_EXAM_EVALUATING_EXAM_OPTIONS_WS_FAILED);
                }
                else if (string.IsNullOrEmpty(node.InnerText))
                {
                    m_logger.LogCriticalError("Failed to validate the exam with ExamServices parsing ValidateKeycodeForSecureClientAdminConsole response. Node exists but returned value is null or empty.", "CSetupExam.cs", "SetUpExam", 1012);
                    throw new CCoreException(EErrorCodes.SET_UP_EXAM_EVALUATING_EXAM_OPTIONS_WS_FAILED);
                }
                _candidateTokenStorage.Token = node.InnerText;

                // IsAdvDownload is cleared only when every step above has succeeded.
                IsAdvDownload = false;
            }
            catch (XmlException x)
            {
                // Only XML parse errors are handled here. CCoreExceptions thrown above and any
                // other exceptions leave the method unchanged.
                m_logger.LogCriticalError(x.Message, "CSetupExam.cs", "SetUpExam", 1013);
                throw new CCoreException(x.InnerException, EErrorCodes.CANNOT_RETRIEVE_EXAM_INSTANCE_ID);
            }
        }


        /// <summary>
        /// Checks the state of the exam instance on the server before the advanced download.
        /// </summary>
        public bool StartAdvancedDownloadExam()
        {
            // Both values start at -1. isLive stays -1 when the status node has no attributes, and
            // GetErrorFromExamState then treats an idle level as a failure.
            int level = -1;
            int isLive = -1;
            try
            {
                string examServiceResponse = "";
                if (CConnection.GetInstance().IsConnected)
                {
                    string examinstancesHash = m_helperMethods.HashStringUTF8(m_ExamInstanceId.ToString(), m_salt);
                    // This uses the token stored by SetUpExam and the same instance id, so it
                    // gives nothing useful before setup has run.
                    examServiceResponse = m_assessmentServiceWeb.GetExamInstanceStatus(_candidateTokenStorage.Token, m_ExamInstanceId, examinstancesHash);

                    XmlDocument docResult = new XmlDocument();

                    if (!examServiceResponse.StartsWith("<?xml"))
                    {
                        m_logger.LogCriticalError(examServiceResponse, "CLocalExamStatus.cs", "Connect", 1014);
                        throw new CCoreException(EErrorCodes.CEXAMSTATUS_FAILED_TO_CONNECT_TO_EXAMINSTANCE);
                    }
                    docResult.LoadXml(examServiceResponse);
                    XmlNode node = docResult.SelectSingleNode("Result/ValidationStatus");
                    if (node == null)
                    {
                        m_logger.LogCriticalError("Failed to validate the exam with ExamServices parsing ValidateKeycodeForSecureClientAdminConsole response." + docResult.OuterXml.ToString(), "CLocalExamStatus.cs", "Connect", 1016);
                        throw new CCoreException(EErrorCodes.SET_UP_EXAM_EVALUATING_EXAM_OPTIONS_WS_FAILED);
                    }
                    else
                    {
                        // The node's text is the journey state level. Its IsLive attribute is a
                        // second state that GetErrorFromExamState uses only when the level is
                        // idle.
                        int.TryParse(node.InnerText, out level);

                        if(node.Attributes != null)
                        {
                            int.TryParse(node.Attributes["IsLive"].Value, out isLive);
                        }
                        if (level == -1)
                        {
                            m_logger.LogCriticalError("ExamState cannot be get from server " + docResult.OuterXml.ToString(), "CLocalExamStatus.cs", "Connect", 1017);
                            throw new CCoreException(EErrorCodes.SET_UP_EXAM_EVALUATING_EXAM_OPTIONS_WS_FAILED);
                        }
                    }

                    // Returns true when a download may go ahead. On false, the reason is in
                    // ErrorCodeOnUpload.
                    return GetErrorFromExamState(level, isLive);
                }
                else
                {
                    m_logger.LogCriticalError("ExamStatus cannot be checked from server because not connected to census ", "CLocalExamStatus.cs", "Connect", 1018);
                    throw new CCoreException(EErrorCodes.CANNOT_UPLOAD_EXAM);
                }
            }
            catch (Exception e)
            {
                // Every exception from the try block is logged and replaced by
                // CEXAMSTATUS_FAILED_TO_CONNECT_TO_EXAMINSTANCE. This includes the CCoreExceptions
                // thrown above, so callers never see the more specific codes.
                m_logger.LogCriticalError(e.Message, "CLocalExamStatus.cs", "Connect", 1019);
                throw new CCoreException(EErrorCodes.CEXAMSTATUS_FAILED_TO_CONNECT_TO_EXAMINSTANCE);
            }
        }

        /// <summary>
        /// Maps a server journey state to true (download may go ahead) or false with
        /// ErrorCodeOnUpload set. True results leave ErrorCodeOnUpload alone, so a code from an
        /// earlier false result stays in place.
        /// </summary>
        private bool GetErrorFromExamState(int level = -1, int IsLive = -1)
        {
            switch (level)
            {
                //awaitingexam
                case (int)SecureClientCore.Model.ExamJourneyState.awaitingexam:
                    {
                        int errorCode = (int)EErrorCodes.EXAM_ON_SERVER_NOT_BEGUN;
                        ErrorCodeOnUpload = errorCode;
                        return false;
                    }
                //completed
                case (int)ExamJourneyState.completed:
                    {
                        // Completed, uploaded and submitting all set the same not-in-progress
                        // code. Suspended gets its own code.
                        int errorCode = (int)EErrorCodes.EXAM_ON_SERVER_NOT_IN_PROGRESS;
                        ErrorCodeOnUpload = errorCode;
                        return false;
                    }
                //uploaded
                case (int)ExamJourneyState.uploaded:
                    {
                        int errorCode = (int)EErrorCodes.EXAM_ON_SERVER_NOT_IN_PROGRESS;
                        ErrorCodeOnUpload = errorCode;
                        return false;
                    }
                //submitting
                case (int)ExamJourneyState.submitting:
                    {
                        int errorCode = (int)EErrorCodes.EXAM_ON_SERVER_NOT_IN_PROGRESS;
                        ErrorCodeOnUpload = errorCode;
                        return false;
                    }
                //suspended
                case (int)ExamJourneyState.suspended:
                    {
                        int errorCode = (int)EErrorCodes.EXAM_ON_SERVER_NOT_IN_PROGRESS_SUSPEND;
                        ErrorCodeOnUpload = errorCode;
                        return false;
                    }
                //inprogress
                case (int)ExamJourneyState.inprogress:
                    {
                        return true;
                    }
                case (int)SecureClientCore.Model.ExamJourneyState.idle:
                    {
                        // An idle level counts as in progress when the IsLive state equals
                        // inprogress. Example: level idle and IsLive inprogress call back with
                        // level inprogress, which returns true.
                        if(IsLive == (int)SecureClientCore.Model.ExamJourneyState.inprogress)
                        {
                            return GetErrorFromExamState(IsLive);
                        }
                        
                        // Idle with any other IsLive value, including the default -1, means the
                        // status could not be read.
                        int errorCode = (int)EErrorCodes.EXAM_ON_SERVER_CANT_GET_STATUS;
                        ErrorCodeOnUpload = errorCode;
                        return false;
                    }
                default:
                    {
                        // Any level not listed here returns true without setting an error code.
                        return true;
                    }
            }
        }

        /// <summary>
        /// Sends the exam duration to the server for uploading from the admin console.
        /// </summary>
        public void ModifyDurationOnServerForUploadingByAdminConsole()
        {
            int sidEncoder = 0;
            XmlNode oSid = null;
            XmlNode oAttrReviewAfter = null;
            int duration = -1;
            string strHash = "";
            object oLock = null;
            bool lockTaken = false;

            // The do/while(false) body runs exactly once. The return statements inside it end the
            // method early.
            do
            {
                XmlNode navXNode = m_StructureXml.SelectSingleNode("Result/SidEncoder");
                sidEncoder = -1;
                // sidEncoder is sent to the server with the duration. A non-numeric SidEncoder
                // text gives 0.
                int.TryParse(navXNode.InnerText, out sidEncoder);

                oSid = m_StructureXml.SelectSingleNode("Result/Section");
                if (oSid != null)
                {
                    oAttrReviewAfter = oSid.SelectSingleNode("@ReviewAfter");
                    if (oAttrReviewAfter != null)
                    {
                        // ReviewAfter becomes "1" only after a successful send below, so "1" means
                        // the duration was already sent and no second request is made. If the
                        // attribute is absent, the method still goes on.
                        if (oAttrReviewAfter.Value == "1")
                            return;
                    }
                    // In this admin console path a duration of -1 stops the send with an
                    // exception, while the auto-upload method only logs it.
                    int.TryParse(m_StructureXml.SelectSingleNode("Result/Duration").InnerText, out duration);
                    if (duration == -1)
                    {
                        m_logger.LogCriticalError("Problem with local exam data. Couldn't get duration. ", "CLocalExamTiming.cs", "ModifyDurationOnServerForUploading", 503);
                        throw new CCoreException(EErrorCodes.SET_UP_EXAM_EVALUATING_EXAM_OPTIONS_WS_FAILED);
                    }
                    // The section spec hash goes to the server with the duration.
                    strHash = m_StructureXml.SelectSingleNode("Result/TestPartAttempt/SectionSpec/SectionSpecHashWithRandomOrder").InnerText;
                }
                else
                {
                    m_logger.LogCriticalError("Local structure xml doesn't have section and testpartattempt within result.", "CLocalExamTiming.cs", "ModifyDurationOnServerForUploading", 505);
                    throw new CCoreException(EErrorCodes.SET_UP_EXAM_EVALUATING_EXAM_OPTIONS_WS_FAILED);
                }

                string examServiceResponse = "";

                if (CConnection.GetInstance().IsConnected)
                {
                    // The request uses m_token, the invigilator token set by SetUpExam.
                    examServiceResponse = m_InvigilateServiceWeb.ModifyDurationForExamInstance(m_token, m_ExamInstanceId, duration, strHash, sidEncoder);

                    if (!examServiceResponse.StartsWith("<?xml"))
                    {
                        m_logger.LogCriticalError(examServiceResponse, "CLocalExamTiming.cs", "ModifyDurationOnServerForUploading", 1026);
                        throw new CCoreException(EErrorCodes.SET_UP_EXAM_EVALUATING_EXAM_OPTIONS_WS_FAILED);
                    }
                    else
                    {
                        // The attribute is changed in memory first, then the whole structure
                        // document is encrypted again and written, so the stored copy records that
                        // the send happened.
                        if (oAttrReviewAfter != null)
                            oAttrReviewAfter.Value = "1";

                        oLock = m_data.StructureLock;
                        lockTaken = false;
                        try
                        {
                            // Monitor.Enter with ref lockTaken sets the flag only when the lock is
                            // really taken, so the finally block releases only a lock that is
                            // held.
                            System.Threading.Monitor.Enter(oLock, ref lockTaken);

                            // Keycode (not m_keycode) identifies the stored structure row to
                            // replace.
                            m_data.UpdateStructureXml(Keycode, m_Encryptor.Encrypt(m_StructureXml.OuterXml, m_EncryptionPasswordForLocalData, true));
                        }
                        finally
                        {
                            if (lockTaken) System.Threading.Monitor.Exit(oLock);
                        }
                    }
                }
                else
                {
                    // The response is still empty when offline, so this log entry carries no
                    // message text.
                    m_logger.LogCriticalError(examServiceResponse, "CLocalExamTiming.cs", "ModifyDurationOnServerForUploading", 1027);
                    throw new CCoreException(EErrorCodes.CANNOT_UPLOAD_EXAM);
                }
            }
            while (false);
        }

        /// <summary>
        /// Sends the exam duration to the server for autouploading (no controller in place).
        /// </summary>
        public void ModifyDurationOnServerForAutoUploading(string token = null)
        {
            try
            {
                if (token != null)
                {
                    // A supplied token replaces m_token for the rest of the object's life, not
                    // only for this call.
                    m_token = token;
                }
                int sidEncoder = 0;
                XmlNode oSid = null;
                XmlNode oAttrReviewAfter = null;
                int duration = -1;
                string strHash = "";
                object oLock = null;
                bool lockTaken = false;

                do
                {
                    XmlNode sidEncoderNode = m_StructureXml.SelectSingleNode("Result/SidEncoder");
                    sidEncoder = -1;
                    int.TryParse(sidEncoderNode.InnerText, out sidEncoder);

                    oSid = m_StructureXml.SelectSingleNode("Result/Section");
                    if (oSid != null)
                    {
                        oAttrReviewAfter = oSid.SelectSingleNode("@ReviewAfter");
                        if (oAttrReviewAfter != null)
                        {
                            if (oAttrReviewAfter.Value == "1")
                            {
                                m_isExamDurationChanged = true;
                                return;
                            }
                        }
                        else
                        {
                            // If the section has no ReviewAfter attribute, the send is treated as
                            // done and no request is made. This differs from the admin console
                            // version, which sends in that case.
                            m_isExamDurationChanged = true;
                            return;
                        }
                        int.TryParse(m_StructureXml.SelectSingleNode("Result/Duration").InnerText, out duration);
                        if (duration == -1)
                        {
                            // A duration of -1 is only logged here, and the request is still sent
                            // with -1.
                            m_logger.LogCriticalError("Problem with local exam data. Couldn't get duration. ", "CLocalExamTiming.cs", "ModifyDurationOnServerForUploading", 1028);
                        }
                        strHash = m_StructureXml.SelectSingleNode("Result/TestPartAttempt/SectionSpec/SectionSpecHashWithRandomOrder").InnerText;
                    }
                    else
                    {
                        m_logger.LogCriticalError("Local structure xml doesn't have section within result. Possibly the last section?", "CLocalExamTiming.cs", "ModifyDurationOnServerForUploading", 1029);
                        // A missing section returns before the final reset, so
                        // m_isExamDurationChanged keeps whatever value it had before this call.
                        return;
                    }

                    string examServiceResponse = "";

                    if (CConnection.GetInstance().IsConnected)
                    {

                        examServiceResponse = m_InvigilateServiceWeb.ModifyDurationForExamInstance(m_token, m_ExamInstanceId, duration, strHash, sidEncoder);

                        if (!examServiceResponse.StartsWith("<?xml"))
                        {
                            // A non-XML reply is logged only. Control then leaves the loop and
                            // reaches the final line, which sets the flag to false.
                            m_logger.LogCriticalError(examServiceResponse, "CLocalExamTiming.cs", "ModifyDurationOnServerForUploading", 1030);
                        }
                        else
                        {
                            if (oAttrReviewAfter != null)
                                oAttrReviewAfter.Value = "1";

                            oLock = m_data.StructureLock;
                            lockTaken = false;
                            try
                            {
                                System.Threading.Monitor.Enter(oLock, ref lockTaken);

                                m_data.UpdateStructureXml(Keycode, m_Encryptor.Encrypt(m_StructureXml.OuterXml, m_EncryptionPasswordForLocalData, true));

                            }
                            finally
                            {
                                if (lockTaken) System.Threading.Monitor.Exit(oLock);
                            }
                            // Returning here skips the final line that would reset the flag to
                            // false.
                            m_isExamDurationChanged = true;
                            return;
                        }
                    }
                }
                while (false);
            } catch(Exception ex)
            {
                // Exceptions are logged and swallowed. The flag then falls through to false.
                Logger.GetInstance().LogException(ex, "CLocalExamTiming.cs", "ModifyDurationOnServerForUploading", 1031);
            }

            m_isExamDurationChanged = false;
        }

        
        /// <summary>
        /// Uploads asset and replaces docId with valid server docId or inserts new doc if docId = 0
        /// </summary>
        public string InsertAsset(int docId, string itemId, int examSessionId, string assetName, byte[] asset, int conversionUsed)
        {
            string result = "";

            // docId 0 asks the local store for a new document id. Any other value replaces an
            // existing document.
            if (docId == 0)    //requesting insert - docId is 0 indicating requesting it from server
            {
                result = m_data.InsertDocument(itemId, examSessionId, assetName, asset, 0);
                if (result != null)     //string returned is the id of the inserted document
                {
                    // The returned text must be an integer. A non-numeric string makes int.Parse
                    // throw out of the method, and zero or a negative id counts as a failed
                    // insert.
                    if (int.Parse(result) > 0)  //indicating that the document was inserted
                    {
                        // Example: insert result "57" with conversionUsed 1 is wrapped as
                        // <insertedDocId val="57" conversionUsed="1"/>.
                        result = m_helperMethods.BuildSuccessfulResult("<insertedDocId val=\"" + result + "\" conversionUsed=\"" + conversionUsed + "\"/>");
                    }
                    else
                    {
                        result = m_helperMethods.BuildFullReturn("API_SET_ASSET_RESULT_FAIL - DOCUMENTATION", 1);
                    }
                }
                else
                {
                    result = m_helperMethods.BuildFullReturn("API_SET_ASSET_RESULT_FAIL - DOCUMENTATION", 1);
                }
            }
            else                //re-upping - docId is != 0 - check local db for invalid document
            {        
                // The id is resolved before the replace, and the success reply reports the
                // resolved id, not the docId passed in.
                docId = ResolveDocumentIdForAsset(docId, itemId, examSessionId);
                result = m_data.ReplaceUploadedDocument(docId, itemId, examSessionId, assetName, asset);                     
                //ReplaceUploadedDocument returns "Succeeded" for success
                if (result == "Succeeded")
                {
                    result = m_helperMethods.BuildSuccessfulResult("<insertedDocId val=\"" + docId + "\" conversionUsed=\"" + conversionUsed + "\"/>");
                }
                else
                {
                    result = m_helperMethods.BuildFullReturn("API_SET_ASSET_RESULT_FAIL - DOCUMENTATION", 1);
                }                
            }

            return result;
        }

        /// <summary>
        /// Perform hash on the string given and return the hashed string <see cref="HashHelper.HashStringUTF8"/>
        /// </summary>
        /// <param name="stringToHash">The string that you need hash for.</param>
        /// <returns>Hashed string.</returns>
        public string GetHash(string stringToHash)
        {
            // Uses the same salted UTF-8 hash as the exam instance hashes sent to the server.
            return m_helperMethods.HashStringUTF8(stringToHash, m_salt);
        }


        /// <summary>
        /// Setting the deletion date for the exam corresponds to the end of the evaluations.
        /// </summary>
        public void SetDeletionDate()
        {
            // Uses m_keycode, so it depends on SetUpExam having run. Before that the field holds
            // whatever value it was first given.
            m_data.SetExamDeletionDate(m_keycode);

        } 

        #endregion 
    }
}
