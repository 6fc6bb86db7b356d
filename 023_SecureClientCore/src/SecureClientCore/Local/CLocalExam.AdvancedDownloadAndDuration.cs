/*
 * Sets up a local exam from a keycode, checks its advanced-download status with the server,
 * reports the client-side exam duration to the server before upload, and stores uploaded assets.
 * SetUpExam must run first: it fills m_StructureXml, m_keycode, m_token and m_ExamInstanceId, and
 * stores the server's status text as the candidate token. StartAdvancedDownloadExam later sends
 * that token back and turns the returned status into ErrorCodeOnUpload. Both duration methods read
 * times from m_StructureXml, send them to the server, set the "Send" node to "YES" and save the
 * re-encrypted XML under the data layer's structure lock, so later calls return early.
 */
#region Using Directives

using System;
using System.Xml;
using SecureClientCore.Sync;
using SecureClientCore.Utility;
using SecureClientCore.Web;
using SecureClientCore.Data;
using System.Data;
using System.Text;
using Surpass.Common.Utility.Xml;
using ZALNOLIA.Surpass.SecureClient.ChromiumHandlers.Results;
using System.Security;
using SecureClientCore.Logging;

#endregion

namespace SecureClientCore.Local
{
    public partial class CLocalExam : CLocalExamBase, ILocalExam, IDisposable
    {
        /// <summary>
        /// Validates the keycode and loads the exam's local data, then asks the server to confirm
        /// the keycode before the exam is marked ready. Every failed check throws a CCoreException;
        /// only XML parse errors are caught here and converted.
        /// </summary>
        public void SetUpExam(string keycode, string inviligateToken, string secureClientAdminToken = null)
        {
            try
            {
                // Only the first row of the returned table is read.
                DataTable examInstanceData = m_data.ValidateKeyCode(keycode);
                string structureXml = examInstanceData.Rows[0]["structure_xml"].ToString();
                string qualForCandidates = examInstanceData.Rows[0]["queal_For_Candidates"].ToString();
                string defaultPresentationXML = examInstanceData.Rows[0]["default_presentation_xml"].ToString();
                int advDownload = -1;
                // int.TryParse writes 0 when parsing fails, so the -1 check below is met only when
                // the stored value is literally -1.
                int.TryParse(examInstanceData.Rows[0]["adv_download"].ToString(), out advDownload);

                bool allowToResume = false;
                // bool.TryParse accepts only "True" or "False", ignoring case, so any other stored
                // value leaves this false and the exam is rejected below.
                bool.TryParse(examInstanceData.Rows[0]["can_candidate_resume_exam_itemgroup"].ToString(), out allowToResume);

                bool allowToChangeAnswer = false;
                bool.TryParse(examInstanceData.Rows[0]["is_allow_change_answer"].ToString(), out allowToChangeAnswer);

                int examCacheMode = -1;
                bool success = int.TryParse(examInstanceData.Rows[0]["exam_cache_mode"].ToString(), out examCacheMode);

                // All three XML fragments and the download flag must be present before anything is
                // decrypted or sent.
                if (string.IsNullOrEmpty(structureXml) ||
                   string.IsNullOrEmpty(qualForCandidates) ||
                   string.IsNullOrEmpty(defaultPresentationXML) ||
                   advDownload == -1)
                {
                    m_logger.LogCriticalError("Exam data incomplete for keycode -" + keycode, "SsndCandidateToken", "SetUpExam", 1108);
                    throw new CCoreException(EErrorCodes.ExamorKeyCodeNotFound);
                }

                if (!allowToResume)
                {
                    throw new CCoreException(EErrorCodes.ResumeKeyForCandidateNajor);
                }

                if (!allowToChangeAnswer)
                {
                    throw new CCoreException(EErrorCodes.ChangeAnswerNajorKey);
                }

                m_StructureXml = new XmlDocument();
                // The structure XML is stored encrypted and is decrypted with the local-data
                // password before parsing; the duration methods later save it back encrypted with
                // the same password.
                m_StructureXml.LoadXml(m_Encryptor.Decrypt(structureXml, m_EncryptionPasswordForLocalData, true));
                m_keycode = keycode;
                string qualificationName = string.Empty;
                string candidateName = string.Empty;
                // Names are looked up only when a keycode was given; otherwise they stay empty.
                if (m_keycode != string.Empty)
                {
                    m_data.GetCandidateInfo(m_keycode, out m_examName, out qualificationName, out candidateName);
                }
                // SecurityElement.Escape replaces the XML special characters (<, >, &, quotes), so
                // the names can be placed inside XML without breaking it.
                m_qualificationName = SecurityElement.Escape(qualificationName);
                m_candidateName = SecurityElement.Escape(candidateName);
                m_token = inviligateToken;
                m_examCacheMode = examCacheMode;
                // The two fragments are wrapped between the start and end strings to form one
                // document; if the result is not well-formed, LoadXml throws an XmlException,
                // which the catch below turns into a parse error.
                StringBuilder returnString = new StringBuilder();
                returnString.Append(m_returnStringStart);
                returnString.Append(qualForCandidates);
                returnString.Append(defaultPresentationXML);
                returnString.Append(m_returnStringEnd);
                XmlDocument defaultPresentationXMLDoc = new XmlDocument();
                defaultPresentationXMLDoc.LoadXml(returnString.ToString());

                XmlNode exInstaceId = defaultPresentationXMLDoc.SelectSingleNode("/secureClient/exam/ExamInstanceID");
                if (exInstaceId == null)
                {
                    m_logger.LogCriticalError("Parsing error in secure client default presentation xml", "SsndCandidateToken", "SetUpExam", 1109);
                    throw new CCoreException(EErrorCodes.SecureClientDefaultPresentationXMLParseError);
                }
                // A missing or non-numeric id parses to 0, which the next check rejects.
                int.TryParse(exInstaceId.InnerText, out m_ExamInstanceId);
                if (m_ExamInstanceId == 0)
                {
                    m_logger.LogCriticalError("DefaultPresentation Xml doesn't have valid exam instance id", "SsndCandidateToken", "SetUpExam", 1110);
                    throw new CCoreException(EErrorCodes.SecureClientDefaultPresentationXMLParseError);
                }
                ExamLanguage = GetExamLanguage(defaultPresentationXMLDoc, "/secureClient/exam", "ExamLanguage");
                string result = string.Empty;
                if (CConnection.GetInstance().IsConnected)
                {
                    // The hash input is the instance id followed by the keycode; for example id
                    // 512 and keycode "ABC" give "512ABC", hashed with the salt.
                    string inputForHashing = m_ExamInstanceId.ToString() + m_keycode;
                    string hashedInput = m_helperMethods.HashStringUTF8(inputForHashing, m_salt);
                    // The admin console token is used when one is passed; otherwise the invigilate
                    // token is used.
                    result = m_assessmentServiceWeb.ValidateKeycodeForSecureClientAdminConsole(m_keycode, m_ExamInstanceId, secureClientAdminToken != null ? secureClientAdminToken : m_token, hashedInput);

                    // The service reports failure as a string starting with "Error(" rather than
                    // by throwing.
                    if (result.StartsWith("Error("))
                    {
                        throw new CCoreException(result, EErrorCodes.RequestFromAdminConsoleNotCompleted);
                    }
                }
                else
                {
                    // Validation requires a live connection; offline setup is refused.
                    throw new CCoreException(EErrorCodes.NoInternetToValidateDoSSD);
                }
                XmlDocument tempStructureXmlDoc = new XmlDocument();
                tempStructureXmlDoc.LoadXml(result);
                XmlNode exInstanceStatusNode = tempStructureXmlDoc.SelectSingleNode("/AdvDownloadAndAssetStatus/status");
                if (exInstanceStatusNode == null)
                {
                    m_logger.LogCriticalError("Parsing error in secure client default presentation xml", "SsndCandidateToken", "SetUpExam", 1112);
                    throw new CCoreException(EErrorCodes.RequestFromAdminConsoleNotCompleted);
                }

                if (string.IsNullOrEmpty(exInstanceStatusNode.InnerText))
                {
                    m_logger.LogCriticalError("Advance download status for the exam instance is comming empty", "SsndCandidateToken", "SetUpExam", 1113);
                    throw new CCoreException(EErrorCodes.RequestFromAdminConsoleNotCompleted);
                }

                // The status text becomes the candidate token that StartAdvancedDownloadExam sends
                // back to the server.
                _candidateTokenStorage.Token = exInstanceStatusNode.InnerText;

                // Set last, so the flag changes only after every check has passed; only a stored
                // value of 1 turns it on.
                this.IsAdvDownload = advDownload == 1;
            }
            catch (System.Xml.XmlException xmlException)
            {
                m_logger.LogCriticalError(xmlException.Message, "SsndCandidateToken", "SetUpExam", 1114);
                throw new CCoreException(xmlException.InnerException, EErrorCodes.SecureClientDefaultPresentationXMLParseError);
            }

        }

        /// <summary>
        /// Start Advanced download, only to be used in case of SsndAdvancedDownload
        /// </summary>
        public bool StartAdvancedDownloadExam()
        {
            // Any exception inside, including the CCoreExceptions thrown here, is logged and
            // rethrown as AdvDownloadStatusRequestFailed, so callers see only that code.
            try
            {
                string result = string.Empty;
                // Only the instance id is hashed here, unlike SetUpExam, which also adds the
                // keycode.
                string hashableString = m_helperMethods.HashStringUTF8(m_ExamInstanceId.ToString(), m_salt);

                if (CConnection.GetInstance().IsConnected)
                {
                    result = m_assessmentServiceWeb.GetExamInstanceStatus(_candidateTokenStorage.Token, m_ExamInstanceId, hashableString);

                    XmlDocument tempStructureXmlDoc = new XmlDocument();

                    if (result.StartsWith("Error("))
                    {
                        m_logger.LogCriticalError(result, "SsndCandidateToken", "StartAdvancedDownloadExam", 1115);
                        throw new CCoreException(EErrorCodes.AdvDownloadStatusRequestFailed);
                    }

                    tempStructureXmlDoc.LoadXml(result);
                    XmlNode exInstanceStatusNode = tempStructureXmlDoc.SelectSingleNode("/AdvDownloadAndAssetStatus/status");
                    if (exInstanceStatusNode == null)
                    {
                        m_logger.LogCriticalError("Error while fetching exam data for this key" + tempStructureXmlDoc.OuterXml.ToString(), "SsndCandidateToken", "StartAdvancedDownloadExam", 1117);
                        throw new CCoreException(EErrorCodes.RequestFromAdminConsoleNotCompleted);
                    }
                    int statusCode = -1;
                    // A non-numeric status parses to 0, not -1, so it passes the -1 check and
                    // reaches the default branch of the mapping.
                    int.TryParse(exInstanceStatusNode.InnerText, out statusCode);
                    int errorCode = -1;
                    if (exInstanceStatusNode.Attributes != null)
                    {
                        // The optional ErrorCode attribute is passed on and is used only for
                        // status 16.
                        int.TryParse(exInstanceStatusNode.Attributes["ErrorCode"].Value, out errorCode);
                    }
                    if (statusCode == -1)
                    {
                        m_logger.LogCriticalError("Advance download status for the exam instance is comming empty" + tempStructureXmlDoc.OuterXml.ToString(), "SsndCandidateToken", "StartAdvancedDownloadExam", 1118);
                        throw new CCoreException(EErrorCodes.RequestFromAdminConsoleNotCompleted);
                    }

                    // True means the exam may go ahead; false means ErrorCodeOnUpload now holds a
                    // code for the caller.
                    if (SetErrorCodeBasedOnAdvanceDownloadStatus(statusCode, errorCode))
                        return true;
                    return false;
                }
                else
                {
                    m_logger.LogCriticalError("Reason for not getting advance status - internet connection down", "SsndCandidateToken", "StartAdvancedDownloadExam", 1119);
                    throw new CCoreException(EErrorCodes.AdvDownloadOrAssetCallFailedWithInternetDown);
                }
            }
            catch (Exception ex)
            {
                m_logger.LogCriticalError(ex.Message, "SsndCandidateToken", "StartAdvancedDownloadExam", 1120);
                throw new CCoreException(EErrorCodes.AdvDownloadStatusRequestFailed);
            }
        }

        /// <summary>
        /// Maps a server status to a local error code. Each listed status sets ErrorCodeOnUpload
        /// and returns false; any other status returns true and leaves it unchanged. For status 16
        /// with data 37, the method calls itself with 37, which falls to default and returns true;
        /// status 16 with any other data sets 1124.
        /// </summary>
        private bool SetErrorCodeBasedOnAdvanceDownloadStatus(int advanceDownloadServiceStatusCode = -1, int data = -1)
        {
            switch (advanceDownloadServiceStatusCode)
            {
                case 6:
                    ErrorCodeOnUpload = 275;
                    return false;
                case 12:
                    ErrorCodeOnUpload = 1121;
                    return false;
                case 13:
                    ErrorCodeOnUpload = 911;
                    return false;
                case 14:
                    ErrorCodeOnUpload = 272;
                    return false;
                case 15:
                    ErrorCodeOnUpload = 1123;
                    return false;
                case 16:
                    if (data == 37)
                        return SetErrorCodeBasedOnAdvanceDownloadStatus(data, -1);
                    ErrorCodeOnUpload = 1124;
                    return false;
                case 18:
                    ErrorCodeOnUpload = 1122;
                    return false;
                case 19:
                    ErrorCodeOnUpload = 841;
                    return false;
                default:
                    return true;
            }
        }

        /// <summary>
        /// This function is only to be called in case of Advanced download, called before upload and Auto upload
        /// In auto upload case when exam is done, token for subsequent auto upload is passed as parameter,
        /// The reason for needing token as a parameter is beacuse now token is persistent and not computed everytime
        /// </summary>
        public void ModifyDurationOnServerForUploadingByAdminConsole()
        {
            // Reports the client-side elapsed time to the server and throws on any failure, unlike
            // the auto-upload variant, which only logs.
            int allowedTime = -1;
            XmlNode extendedTimeNode = null;
            int hardStopDateTime = -1;
            string resultInsideUpload = string.Empty;
            XmlNode timeElapsedNode = null;

            XmlNode hardStopNode = m_StructureXml.SelectSingleNode("/asset/competencies/hardStopTimePeriod");
            hardStopDateTime = -1;
            int.TryParse(hardStopNode.InnerText, out hardStopDateTime);
            extendedTimeNode = m_StructureXml.SelectSingleNode("/assessment/globalVariables/variable[@description='extendedTime']");

            if (extendedTimeNode != null)
            {
                timeElapsedNode = extendedTimeNode.SelectSingleNode("secureClient/Send");
                if (timeElapsedNode != null)
                {
                    // "YES" marks a duration already sent, so the server is not updated twice.
                    // Unlike the auto-upload variant, a missing Send node does not stop the method
                    // here.
                    if (timeElapsedNode.InnerText == "YES")
                        return;
                }
                // The elapsed time on the client is sent to the server as the allowed time.
                int.TryParse(m_StructureXml.SelectSingleNode("/assessment/globalVariables/variable[@description='timeElapsedOnclient']").InnerText, out allowedTime);
                if (allowedTime == -1)
                {
                    m_logger.LogCriticalError("allowed time to complete exam is -1 in ModifyDurationOnServerForUploadingByAdminConsole", "SsndCandidateToken", "ModifyDurationOnServerForUploadingByAdminConsole", 642);
                    throw new CCoreException(EErrorCodes.RequestFromAdminConsoleNotCompleted);
                }
                // The session time record is sent along unchanged.
                resultInsideUpload = m_StructureXml.SelectSingleNode("/assessment/sessionData/timerecord").InnerText;
            }
            else
            {
                m_logger.LogCriticalError("Extended time variable not found in structure xml", "SsndCandidateToken", "ModifyDurationOnServerForUploadingByAdminConsole", 644);
                throw new CCoreException(EErrorCodes.RequestFromAdminConsoleNotCompleted);
            }
            string result = string.Empty;
            if (CConnection.GetInstance().IsConnected)
            {
                result = m_InvigilateServiceWeb.ModifyDurationForExamInstance(m_token, m_ExamInstanceId, allowedTime, resultInsideUpload, hardStopDateTime);
                if (result.StartsWith("Error("))
                {
                    m_logger.LogCriticalError(result, "SsndCandidateToken", "ModifyDurationOnServerForUploadingByAdminConsole", 1125);
                    throw new CCoreException(EErrorCodes.RequestFromAdminConsoleNotCompleted);
                }
                if (timeElapsedNode != null)
                {
                    // The flag is set before saving, so the persisted XML records that the
                    // duration was sent.
                    timeElapsedNode.InnerText = "YES";
                }
                //Encrypt All XML - bug 80373
                object m_datalocker = m_data.StructureLock;
                // Monitor.Enter with ref gotLock lets the finally block release the lock only if
                // it was actually taken; sharing m_data.StructureLock keeps this write in turn
                // with other code that locks the same object.
                bool gotLock = false;
                try
                {
                    System.Threading.Monitor.Enter(m_datalocker, ref gotLock);
                    m_data.UpdateStructureXml(Keycode, m_Encryptor.Encrypt(m_StructureXml.OuterXml, m_EncryptionPasswordForLocalData, true));
                }
                finally
                {
                    if (gotLock) { System.Threading.Monitor.Exit(m_datalocker); }
                }
            }
            else
            {
                m_logger.LogCriticalError(result, "SsndCandidateToken", "ModifyDurationOnServerForUploadingByAdminConsole", 1126);
                throw new CCoreException(EErrorCodes.AdvDownloadOrAssetCallFailedWithInternetDown);
            }
        }


        /// <summary>
        /// Auto upload service will call with token
        /// </summary>
        public void ModifyDurationOnServerForAutoUploading(string token = null)
        {
            // A passed token replaces m_token, so later calls on this instance also use it.
            if (token != null)
                m_token = token;
            // Failures are only logged. m_isExamDurationChanged ends false when the duration was
            // already sent, when the Send node is absent, or after a successful save. It ends true
            // after an error reply, no connection, or an exception. It is left unchanged when the
            // extendedTime variable is missing.
            try
            {
                int allowedTime = -1;
                XmlNode extendedTimeNode = null;
                int hardStopDateTime = -1;
                string resultInsideUpload = string.Empty;
                XmlNode hardStopNode = m_StructureXml.SelectSingleNode("/asset/competencies/hardStopTimePeriod");
                hardStopDateTime = -1;
                int.TryParse(hardStopNode.InnerText, out hardStopDateTime);
                extendedTimeNode = m_StructureXml.SelectSingleNode("/assessment/globalVariables/variable[@description='extendedTime']");
                XmlNode timeElapsedNode = null;

                if (extendedTimeNode != null)
                {
                    timeElapsedNode = extendedTimeNode.SelectSingleNode("secureClient/Send");
                    if (timeElapsedNode != null)
                    {
                        if (timeElapsedNode.InnerText == "YES")
                        {
                            m_isExamDurationChanged = false;
                            return;
                        }
                    }
                    else
                    {
                        // Without a Send node there is nothing to record, so no update is
                        // attempted.
                        m_isExamDurationChanged = false;
                        return;
                    }
                    int.TryParse(m_StructureXml.SelectSingleNode("/assessment/globalVariables/variable[@description='timeElapsedOnclient']").InnerText, out allowedTime);
                    if (allowedTime == -1)
                    {
                        // Unlike the admin-console variant, -1 is only logged and is still sent to
                        // the server.
                        m_logger.LogCriticalError("allowed time to complete exam is -1 in ModifyDurationOnServerForUploadingByAdminConsole", "SsndCandidateToken", "ModifyDurationOnServerForAutoUploading", 1127);
                    }
                    resultInsideUpload = m_StructureXml.SelectSingleNode("/assessment/sessionData/timerecord").InnerText;
                }
                else
                {
                    m_logger.LogCriticalError("Extended time variable not found in structure xml", "SsndCandidateToken", "ModifyDurationOnServerForAutoUploading", 1128);
                    return;
                }
                string result = string.Empty;
                if (CConnection.GetInstance().IsConnected)
                {
                    result = m_InvigilateServiceWeb.ModifyDurationForExamInstance(m_token, m_ExamInstanceId, allowedTime, resultInsideUpload, hardStopDateTime);
                    if (result.StartsWith("Error("))
                    {
                        m_logger.LogCriticalError(result, "SsndCandidateToken", "ModifyDurationOnServerForAutoUploading", 1129);
                    }
                    else
                    {
                        if (timeElapsedNode != null)
                        {
                            timeElapsedNode.InnerText = "YES";
                        }
                        //Encrypt All XML - bug 80373
                        object m_datalocker = m_data.StructureLock;
                        bool gotLock = false;
                        try
                        {
                            System.Threading.Monitor.Enter(m_datalocker, ref gotLock);
                            m_data.UpdateStructureXml(Keycode, m_Encryptor.Encrypt(m_StructureXml.OuterXml, m_EncryptionPasswordForLocalData, true));
                        }
                        finally
                        {
                            if (gotLock) { System.Threading.Monitor.Exit(m_datalocker); }
                        }
                        m_isExamDurationChanged = false;
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                // Reached on any exception, for example a node missing from the structure XML;
                // execution then falls through and marks the duration as changed.
                Logger.GetInstance().LogException(ex, "SsndCandidateToken", "ModifyDurationOnServerForAutoUploading", 1130);
            }
            m_isExamDurationChanged = true;
        }

        /// <summary>
        /// Inserts an asset
        /// </summary>
        public string InsertAsset(int docId, string itemId, int examSessionId, string assetName, byte[] asset, int conversionUsed)
        {
            // Stores an asset and returns a pipe-separated result. For example, a new insert that
            // returns id 42 with conversionUsed 1 gives "doc_id|42|conversionUsed|1|Insert or
            // update asset successsful", wrapped by BuildSuccessfulResult.
            string result = "";
            if (docId == 0)
            {
                //The object does not exist in the database
                //and was not submitted by the background process.
                result = m_data.InsertDocument(itemId, examSessionId, assetName, asset, 0);
                // The insert result must be a positive integer id; int.Parse throws if it is not
                // numeric.
                if (result == null || int.Parse(result) <= 0)
                {
                    return m_helperMethods.BuildFullReturn("Insert or Update Document Failed", 1);
                }
                return m_helperMethods.BuildSuccessfulResult("doc_id" + "|" + result + "|" + "conversionUsed" + "|" + conversionUsed + "|" + "Insert or update asset successsful");
            }
            else
            {
                //The object exists in the database
                //Must have been inserted by the background process and passed to us
                docId = GetDocumentId(docId, itemId, examSessionId);
                // Replace reports failure only through the exact error string checked below.
                result = m_data.ReplaceUploadedDocument(docId, itemId, examSessionId, assetName, asset);
            }

            if (result != "Error(Insert or Update Document Failed)")
            {
                // The replace path reports docId as returned by GetDocumentId, not the value
                // passed in.
                return m_helperMethods.BuildSuccessfulResult("doc_id" + "|" + docId + "|" + "conversionUsed" + "|" + conversionUsed + "|" + "Insert or update asset successsful");
            }
            else
            {
                return m_helperMethods.BuildFullReturn("Insert or Update Document Failed", 1);
            }
        }

        /// <summary>
        /// Uses the same salted UTF-8 hash as the server requests in this class.
        /// </summary>
        public string GetHash(string stringToHash)
        {
            return m_helperMethods.HashStringUTF8(stringToHash, m_salt);
        }

        /// <summary>
        /// Records the deletion date against the keycode set by SetUpExam.
        /// </summary>
        public void SetDeletionDate()
        {
            m_data.SetExamDeletionDate(m_keycode);
        }
    }
}
