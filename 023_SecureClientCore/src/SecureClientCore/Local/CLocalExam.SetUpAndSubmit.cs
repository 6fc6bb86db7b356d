/*
 * Prepares a keycode's exam on this machine, loads a locally stored exam for delivery, and writes
 * submission state. The first SetUpExam reads the key-code validation XML, creates or refreshes
 * the local exam row, downloads the exam script, file attachments and exam content, and reports
 * any failure through the download-progress error callback rather than throwing. The second
 * SetUpExam reads the stored row, decrypts the structure, checks state and platform, and returns a
 * wrapped string of processes and folder-content XML. Both set the shared m_keycode,
 * m_keycodeRoot, m_ItemsRoot and m_ExamInstanceId fields, which later calls such as
 * GetResultForExam and SubmitExam read.
 */
using System;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using SecureClientCore.Data;
using SecureClientCore.TimeExtension;
using SecureClientCore.Local.Enums;
using SecureClientCore.Utility;
using Surpass.Common.Errors;
using Surpass.Common.Model.Exams.Results.Interfaces;

namespace SecureClientCore.Local
{
    public partial class CLocalExam : CLocalExamBase, ILocalExam, IDisposable
    {
        /// <summary>
        /// examInstanceIdInt is used only for the file-attachment request; the script download uses
        /// m_ExamInstanceId parsed from the XML instead. examState stays 0 unless the stored-exam
        /// branch reads it, so on a first setup none of the exclusions at the end apply.
        /// </summary>
        public void SetUpExam(string username, string validateKeyCodeXml, string keycode, int examInstanceIdInt, string returnFromCandidateDetailsConfirm) {
            int examState = 0;
            try {
                m_keycode = keycode;
                m_keycodeRoot = m_helperMethods.GetLocalStoragePath() + m_keycode;
                m_ItemsRoot = m_keycodeRoot + @"\" + m_constants.LOCAL_FILESTORAGE_PATH_FOR_ITEMS;
                // Cleaning runs before the XML is parsed, so the items directory is emptied even
                // when the validation XML later turns out to be malformed.
                m_storage.CleanItemDirectory(m_ItemsRoot);

                XmlDocument doc = new XmlDocument();
                doc.LoadXml(validateKeyCodeXml);

                XmlNode node = doc.SelectSingleNode(@"/ResultData/SessionToken");
                if (node == null) {
                    m_logger.LogCriticalError("EXAM ROOT PROCESS", "CLocalExam", "SetUpExam", 980);
                    throw new CCoreException(EErrorCodes.eLocalExistsValidateKeyCodeReturnInvalidTag);
                }
                m_token = node.InnerText;
                // Both the field and the candidate token storage get the same session token text.
                _candidateTokenStorage.Token = node.InnerText;

                XmlNode examInstanceId = doc.SelectSingleNode(@"/ResultData/ExamInstanceId");
                if (examInstanceId == null) {
                    m_logger.LogCriticalError("EXAM ROOT PROCESS", "CLocalExam", "SetUpExam", 347);
                    throw new CCoreException(EErrorCodes.eLocalExistsValidateKeyCodeReturnInvalidTag);
                }

                // A failed parse also leaves 0, so an id of "abc" or "0" both reach the check
                // below and throw.
                Int32.TryParse(examInstanceId.InnerText, out m_ExamInstanceId);
                if (m_ExamInstanceId == 0) {
                    m_logger.LogCriticalError("EXAM ROOT PROCESS", "CLocalExam", "SetUpExam", 1063);
                    throw new CCoreException(EErrorCodes.eLocalExistsValidateKeyCodeReturnInvalidTag);
                }

                //store the structure
                string structureXml = "";
                XmlNode structNode = doc.SelectSingleNode(@"/ResultData/ExamStructure");
                if (structNode == null) {
                    m_logger.LogCriticalError("EXAM ROOT PROCESS", "CLocalExam", "SetUpExam", 1064);
                    throw new CCoreException(EErrorCodes.eLocalExistsValidateKeyCodeReturnInvalidTag);
                }
                structureXml = structNode.OuterXml;

                XmlNode secureAssessStyleInstanceId = doc.SelectSingleNode(@"/ResultData/SecureAssessStyleInstanceId");
                // int.Parse throws on non-numeric text; that reaches the general catch and is
                // reported as an invalid-tag error, while an absent node simply gives 0.
                SecureAssessStyeProfileId = (secureAssessStyleInstanceId == null)
                    ? 0
                    : int.Parse(secureAssessStyleInstanceId.InnerText);

                XmlNode itemBankStyleInstanceId = doc.SelectSingleNode(@"/ResultData/ItemBankStyleInstanceId");
                ItemBankStyleProfileId = (itemBankStyleInstanceId == null)
                    ? 0
                    : int.Parse(itemBankStyleInstanceId.InnerText);

                XmlNode itemBankStyleInstanceVersionNode = doc.SelectSingleNode(@"/ResultData/ItemBankStyleInstanceVersion");
                ItemBankStyeProfileVersion = (itemBankStyleInstanceVersionNode == null)
                    ? 0
                    : int.Parse(itemBankStyleInstanceVersionNode.InnerText);

                //store the foldercontents
                string folderContentsXml = "";
                XmlNode folderNode = doc.SelectSingleNode(@"/ResultData/FolderContent");
                if (folderNode == null) {
                    m_logger.LogCriticalError("EXAM ROOT PROCESS", "CLocalExam", "SetUpExam", 1065);
                    throw new CCoreException(EErrorCodes.eLocalExistsValidateKeyCodeReturnInvalidTag);
                }
                folderContentsXml = folderNode.OuterXml;
                // Cache mode is reset to 0 for every setup before the row is inserted with it.
                m_examCacheMode = 0;

                //store processes
                string processesXml = "";
                XmlNode processesNode = doc.SelectSingleNode(m_constants.VALDIATE_KEYCODE_PROCESS_TAG_XPATH);
                if (processesNode == null) {
                    m_logger.LogCriticalError("EXAM ROOT PROCESS", "CLocalExam", "SetUpExam", 793);
                    throw new CCoreException(EErrorCodes.eLocalExistsValidateKeyCodeReturnInvalidTag);
                }
                processesXml = processesNode.OuterXml;

                //store exam language release
                ExamLanguage = GetExamLanguage(doc, m_constants.VALDIATE_KEYCODE_LANGUAGE_TAG_XPATH,
                    m_constants.VALDIATE_KEYCODE_LANGUAGE_ATTRIBUTE_TAG_XPATH);

                int storeExamState = -1;
                bool examStructureDownloaded = false;
                bool examNoDupeCheck = false;
                bool examFileAttachementsDownloaded = false;

                // With no stored row, the four values keep their defaults: state -1 and all flags
                // false.
                var checkKeycodeResult = m_data.CheckExamExists(m_keycode);

                if (checkKeycodeResult.Rows.Count > 0) {
                    // TryParse writes 0 on failure, so a row whose state can't be parsed gets 0,
                    // not -1, and falls into the else branch below.
                    Int32.TryParse(checkKeycodeResult.Rows[0]["EXAM_STATE"].ToString(), out storeExamState);
                    Boolean.TryParse(checkKeycodeResult.Rows[0]["STRUCTURE_DOWNLOADED"].ToString(), out examStructureDownloaded);
                    Boolean.TryParse(checkKeycodeResult.Rows[0]["NO_DUPE_CHECK"].ToString(), out examNoDupeCheck);
                    Boolean.TryParse(checkKeycodeResult.Rows[0]["FILE_ATTACHMENTS_DOWNLOADED"].ToString(), out examFileAttachementsDownloaded);
                }
                // Always generate new hash
                var hashedToken = m_helperMethods.HashStringUTF8(m_ExamInstanceId.ToString(), m_salt);
                // The exam is set up from scratch only when the structure isn't marked downloaded
                // and no stored state exists; for example, a missing row gives false and -1 and
                // takes this branch.
                if ((examStructureDownloaded == false) && (storeExamState == -1)) {
                    // The row is written before the connection check, so an offline first setup
                    // still leaves the inserted exam behind when the exception is raised.
                    m_data.InsertExam(m_keycode, structureXml, m_examCacheMode, folderContentsXml, processesXml);

                    if (CConnection.GetInstance().IsConnected == false) {
                        throw new CCoreException(EErrorCodes.eCLocalExamInternetNotAvailable);
                    }

                    // Calls GetExamScriptForSecureClient
                    var examScript = m_assessmentServiceResolver.GetByKeycode(keycode).GetExamScriptForSecureClient(Token, m_ExamInstanceId, hashedToken);
                    // Success is judged only by the reply's prefix; a failed download is logged as
                    // information and does not stop timing data or the later steps.
                    if (examScript.StartsWith(m_constants.SERVER_RETURN_SUCCESS_LITERAL)) {
                        StoreStructureXml(examScript, false);
                        SetupServerMessageLogsEvent("Structure downloaded successfully backed up in local storage", EExamLogEventTypeArgs.InformationMessage);
                    }
                    else {
                        SetupServerMessageLogsEvent("Structure downloaded unsuccessfully backed up in local storage", EExamLogEventTypeArgs.InformationMessage);
                    }

                    TimeExtensionManager.ProcessExamTimingData(keycode, null, true);
                }
                else {
                    examState = m_data.GetExamState(m_keycode);

                    // For an existing exam, the script is fetched again only for stored states 9
                    // and 6, and only while connected; other states reuse local data untouched.
                    if (examState == 9 || examState == 6) {
                        if (CConnection.GetInstance().IsConnected) {
                            // Calls GetExamScriptForSecureClient
                            var examScript = m_assessmentServiceResolver.GetByKeycode(keycode).GetExamScriptForSecureClient(Token, m_ExamInstanceId, hashedToken);
                            if (examScript.StartsWith(m_constants.SERVER_RETURN_SUCCESS_LITERAL)) {
                                // Items and candidate documents are downloaded before the stored
                                // structure is patched with values from the new script.
                                DownloadExamItemsAndCandidateDocuments(username, false, false);
                                var oldStructureXml = DataBaseQueries.GetInstance().GetDecryptedStructureXml(m_keycode);
                                var newDoc = new XmlDocument();
                                newDoc.LoadXml(examScript);
                                // The downloaded reply wraps an encrypted payload; its InnerText
                                // is decrypted with the local-data password into the plain exam
                                // script that the next steps parse.
                                examScript = m_Encryptor.Decrypt(newDoc.InnerText, m_EncryptionPasswordForLocalData, true);
                                var response = GetSignature(examScript);
                                // This is the new updated value
                                if (response != null) {
                                    // When the new script has no SignatureData, the old structure
                                    // keeps its signature value.
                                    oldStructureXml = UpdateSignature(oldStructureXml, response);
                                }
                                var structureDoc = new XmlDocument();
                                structureDoc.LoadXml(oldStructureXml);
                                var folderContentNode = structureDoc.SelectSingleNode(m_constants.ENCRYPTED_FOLDER_CONTENT_XPATH);
                                int index = 0;

                                // Finds the old folder-content node's position among its siblings
                                // so the replacement can be put back in the same slot.
                                for (int i = 0; i < folderContentNode.ParentNode.ChildNodes.Count; i++) {
                                    if (ReferenceEquals(folderContentNode.ParentNode.ChildNodes[i], folderContentNode)) {
                                        index = i;
                                        break;
                                    }
                                }

                                folderContentNode.ParentNode.RemoveChild(folderContentNode);

                                newDoc.LoadXml(examScript);
                                var realFolderContentNode = structureDoc.ImportNode(newDoc.SelectSingleNode(m_constants.ENCRYPTED_FOLDER_CONTENT_XPATH), true);

                                var encryptedDataNode = structureDoc.SelectSingleNode(@"/ExamScript/EncryptedData");

                                // After removal the sibling that followed the old node now sits at
                                // index; for children [A, FC, B], index is 1, B is then at 1, and
                                // the new node lands between A and B. If index equals the child
                                // count, Item returns null and InsertBefore appends at the end.
                                encryptedDataNode.InsertBefore(realFolderContentNode, encryptedDataNode.ChildNodes.Item(index));

                                // The whole patched ExamScript is re-encrypted with the local-data
                                // password and framed between the two database constants before
                                // being stored.
                                var updatedToStore = m_constants.DATABASE_PROCESSES_NOT_FOUND;
                                updatedToStore += m_Encryptor.Encrypt(structureDoc.SelectSingleNode(@"/ExamScript").OuterXml,
                                    m_EncryptionPasswordForLocalData, true);
                                updatedToStore += m_constants.DATABASE_CLOSING_PROCESSES_NOT_FOUND;

                                StoreStructureXml(updatedToStore, true);
                                SetupServerMessageLogsEvent("Structure downloaded successfully backed up in local storage", EExamLogEventTypeArgs.InformationMessage);
                            }
                            else {
                                SetupServerMessageLogsEvent("Structure downloaded unsuccessfully backed up in local storage", EExamLogEventTypeArgs.InformationMessage);
                            }
                        }
                    }
                }

                if (examFileAttachementsDownloaded == false) {
                    string fileAttachments = null;
                    // Any exception from the attachments request is logged and swallowed, leaving
                    // null so the block below is skipped.
                    try {
                        fileAttachments = m_assessmentServiceResolver.GetByKeycode(keycode).GetFileAttachItemsData(Token, examInstanceIdInt);
                    }
                    catch (Exception exception) {
                        m_logger.LogError(exception.ToString(), "CLocalExam", "SetUpExam", 1066);
                    }

                    // An empty or null reply stores nothing; a non-empty reply without the success
                    // prefix aborts setup with an invalid-tag error.
                    if (String.IsNullOrEmpty(fileAttachments) == false) {
                        if (fileAttachments.StartsWith(m_constants.SERVER_RETURN_SUCCESS_LITERAL) == false) {
                            m_logger.LogCriticalError("No File Attachments Found", "CLocalExam", "SetUpExam",
                                1067);
                            throw new CCoreException("No File Attachments Found",
                                EErrorCodes.eLocalExistsValidateKeyCodeReturnInvalidTag);
                        }
                        m_data.SetFilesListXml(keycode, fileAttachments);
                    }
                }

                // The full exam download runs only when the stored row did not have the
                // no-dupe-check flag set, which includes every first setup.
                if (examNoDupeCheck == false) {
                    IsAdvDownload = false;
                    DownloadExam(username, true, GetExamCacheMode() == 1);
                }

                // A null returnFromCandidateDetailsConfirm makes Contains throw, which the general
                // catch reports; the exam state is updated only when the reply carries the
                // processes-different marker and the stored state is none of the five listed
                // values.
                if (returnFromCandidateDetailsConfirm.Contains(m_constants.SERVER_RETURN_PROCESSES_TAG_DIFFERENT) &&
                    (examState != 1068) &&
                    (examState != 485) &&
                    (examState != 11) &&
                    (examState != 41) &&
                    (examState != 120)) {
                    UpdateExamState(returnFromCandidateDetailsConfirm);
                }

                ReportDownloadProgress(0, 0);
                SetTheme();
            }
            catch (CCoreException cCore) {
                m_logger.LogCriticalError(cCore.Message, "CLocalExam", "SetUpExam", 825);
                ReportErrorOnDownloadProgress(cCore.Message, cCore.ErrorCode);
            }
            catch (XmlException xmlException) {
                m_logger.LogCriticalError(xmlException.Message, "CLocalExam", "SetUpExam", 1069);
                ReportErrorOnDownloadProgress(xmlException.Message, (int)EErrorCodes.eLocalExistsValidateKeyCodeReturnInvalidTag);
            }
            catch (Exception exception) {
                m_logger.LogCriticalError(exception.Message, "CLocalExam", "SetUpExam", 989);
                ReportErrorOnDownloadProgress(exception.Message, (int)EErrorCodes.eLocalExistsValidateKeyCodeReturnInvalidTag);
            }
        }

        /// <summary>
        /// Replaces the contents of the first SignatureData under EncryptedData/ExamScript with the
        /// given number, leaving the XML unchanged when either that element or the number is
        /// missing; the result is re-serialized by XDocument, so formatting may differ from the
        /// input.
        /// </summary>
        private string UpdateSignature(string structureXml, double? examMarkingEngineVersion) {

            var xdoc = XDocument.Parse(structureXml);
            
            var signatureDataNode = xdoc.Descendants("EncryptedData").Descendants("ExamScript").Descendants("SignatureData").FirstOrDefault();
            if (signatureDataNode != null && examMarkingEngineVersion != null) {
                signatureDataNode.ReplaceAll(examMarkingEngineVersion);
            }
            
            return xdoc.ToString();
        }


        /// <summary>
        /// Reads the first SignatureData below ExamScript as a number; it returns null only when no
        /// such element exists, and text that doesn't parse as a double gives 0 through
        /// GetSignatureD. For example, "2.5" gives 2.5 and "abc" gives 0.
        /// </summary>
        private double? GetSignature(string examScript)  {
            
            var doc = XDocument.Parse(examScript);
            
            var result = doc.Descendants("ExamScript").Descendants("SignatureData").
                Cast<XElement>().Select(x => (double?)GetSignatureD(x.Value)).FirstOrDefault();

            return result;
        }
        private double GetSignatureD(string value) {
            
            // TryParse uses the current culture and leaves 0 on failure.
            double.TryParse(value, out var result);

            return result;

        }

        /// <summary>
        /// Returns true only for a stored row whose state parses as 41 or 485; a missing row or
        /// unparsable state gives false.
        /// </summary>
        public bool IsExamSubmittedOffline(string keycode) {
            var dbResult = m_data.ValidateKeyCode(keycode);
            if (dbResult.Rows.Count == 0) {
                return false;
            }

            var examState = 0;
            var parseSuccess =
                Int32.TryParse(dbResult.Rows[0][m_constants.EXAM_DETAILS_COLUMN_EXAM_STATE].ToString(), out examState);
            if (!parseSuccess)
                return false;
            if (examState == 41 || examState == 485) //exam already submitted stoped exist
                return true;
            return false; //exam no submitted keep going
        }

        /// <summary>
        /// Unlike the other SetUpExam, this one returns error strings for most problems but lets
        /// the not-downloaded checks and an instance id of 0 throw to the caller.
        /// </summary>
        public string SetUpExam(string keycode) {
            var dbResult = m_data.ValidateKeyCode(keycode);
            if (dbResult.Rows.Count == 0) {
                //Key Doesn't Exists, no local data, required to download
                m_logger.LogCriticalError("EXAM ROOT PROCESS  cannot be found" + keycode, "CLocalExam", "SetUpExam",
                    1070);
                var err = new CCoreException(EErrorCodes.eLocalStorageKeyCodeNotFound);
                return m_helperMethods.BuildFullReturn(err.Message, err.ErrorCode);
            }

            var structureXml = dbResult.Rows[0][m_constants.EXAM_DETAILS_COLUMNS_STRUCTURE_XML].ToString();
            var processesXml = dbResult.Rows[0][m_constants.EXAM_DETAILS_COLUMNS_PROCESSES_XML].ToString();
            var foldersContentXml =
                dbResult.Rows[0][m_constants.EXAM_DETAILS_COLUMNS_FOLDERS_CONTENT_XML].ToString();

            // The -1 default only survives a stored "-1"; a parse failure writes 0, so the check
            // below does not catch unparsable states.
            var examState = -1;
            Int32.TryParse(dbResult.Rows[0][m_constants.EXAM_DETAILS_COLUMN_EXAM_STATE].ToString(),
                out examState);
            var examStructureDownloaded = false;
            Boolean.TryParse(dbResult.Rows[0][m_constants.EXAM_DETAILS_COLUMN_STRUCTURE_DOWNLOADED].ToString(),
                out examStructureDownloaded);
            var examNoDupeCheck = false;
            Boolean.TryParse(dbResult.Rows[0][m_constants.EXAM_DETAILS_COLUMN_NO_DUPE_CHECK].ToString(),
                out examNoDupeCheck);
            var storedExamCacheMode = -1;
            Int32.TryParse(dbResult.Rows[0][m_constants.EXAM_DETAILS_COLUMN_EXAM_CACHE_MODE].ToString(),
                out storedExamCacheMode);

            if (string.IsNullOrEmpty(structureXml) || string.IsNullOrEmpty(processesXml) ||
                string.IsNullOrEmpty(foldersContentXml) || examState == -1) {
                //Key Doesn't Exists, no local data, required to download
                m_logger.LogCriticalError("EXAM ROOT PROCESS  cannot be found" + keycode, "CLocalExam", "SetUpExam",
                    994);
                var notFoundErr = new CCoreException(EErrorCodes.eLocalStorageKeyCodeNotFound);
                return m_helperMethods.BuildFullReturn(notFoundErr.Message, notFoundErr.ErrorCode);
            }

            if (!examStructureDownloaded) {
                throw new CCoreException(EErrorCodes.eLocalExamStructureNotDownloaded);
            }

            if (!examNoDupeCheck) {
                throw new CCoreException(EErrorCodes.eLocalExamNotDownloaded);
            }

            // States 41 and 485 return the timestamped warning format before any decryption or
            // file work is done.
            if (examState == 41 || examState == 485) {
                var submittedErr = new CCoreException(EErrorCodes.eLocalExamAlreadySubmitted);
                return ReturnInvalidWarningOnValidateKeyCode(submittedErr);
            }

            m_StructureXml = new XmlDocument();
            m_StructureXml.LoadXml(m_Encryptor.Decrypt(structureXml,
                m_EncryptionPasswordForLocalData, true));

            var canTakeHtml5Exam = m_StructureXml.SelectSingleNode(m_constants.SERVER_KEY_CAN_TAKE_HML5_EXAM_XPATH)
                                       .InnerText == m_constants.CAN_TAKE_HML5_EXAM_XPATH_VALUE_TRUE;
            // The non-short-circuit & always calls IsDeliveryPlatformMatch; the mismatch holds
            // only when the platform doesn't match and the structure says the exam can be taken in
            // HTML5.
            var IsHTML5Mismatch = (IsDeliveryPlatformMatch(keycode) == false) & canTakeHtml5Exam;

            if (IsHTML5Mismatch) {
                CCoreException html5Err = new CCoreException(EErrorCodes.eNotHtml5Device);
                return ReturnInvalidWarningOnValidateKeyCode(html5Err);
            }

            Int32.TryParse(m_StructureXml.SelectSingleNode(m_constants.SERVER_KEY_EXAM_INSTANCE_ID_XPATH).InnerText,
                out m_ExamInstanceId);
            if (m_ExamInstanceId == 0) {
                throw new CCoreException(EErrorCodes.eLocalInvalidStructureXml);
            }

            if (!IsStructureXmlValid(m_StructureXml)) {
                var structureErr = new CCoreException(EErrorCodes.eLocalStructureXmlNotValid);
                // This error string carries the code and message without the timestamp that
                // ReturnInvalidWarningOnValidateKeyCode adds.
                var errorSb = new StringBuilder(m_returnStringStart);
                errorSb.Append(structureErr.ErrorCode.ToString());
                errorSb.Append(m_returnStringEnd2);
                errorSb.Append(structureErr.Message);
                errorSb.Append(m_returnStringEnd);
                return errorSb.ToString();
            }

            var candidateDetailsNode = m_StructureXml.SelectSingleNode(m_constants.SERVER_FORENAME_LITERAL);

            // The shared path fields and cache mode are set only after every check above passes,
            // so an early return leaves them as they were.
            m_keycode = keycode;
            m_keycodeRoot = m_helperMethods.GetLocalStoragePath() + m_keycode;
            m_ItemsRoot = m_keycodeRoot + m_constants.DIRECTORY_SEPARATOR +
                          m_constants.LOCAL_FILESTORAGE_PATH_FOR_ITEMS;
            m_examCacheMode = storedExamCacheMode;
            StorMasterFlag(m_StructureXml.InnerXml);
            m_storage.CleanItemDirectory(m_ItemsRoot);

            if (!m_commandLineArgs.IsHtmlResilence) {
                SetupServerMessageLogsEvent(
                    "Proxy checks are not required for HTMLResilence exam & exam will be downlaoded in cached mode.",
                    EExamLogEventTypeArgs.Detail);
            }

            // The reply is the start marker, the stored processes XML, the folder-content XML and
            // the end marker, in that order.
            var returnSb = new StringBuilder();
            returnSb.Append(m_returnStringStart);
            returnSb.Append(processesXml);

            var folderXmlDoc = new XmlDocument();

            // foldersContentXml is reassigned only after both element edits succeed; if anything
            // before that throws, the exception is logged and the unmodified stored folder XML is
            // returned.
            try {
                folderXmlDoc.LoadXml(foldersContentXml);
                var examStateNode =
                    (XmlElement)folderXmlDoc.SelectSingleNode(m_constants.SERVER_KEY_EXAM_STATE_XPATH);
                if (examStateNode != null) {
                    // The folder XML's exam state is overwritten with the state from the database
                    // row, or added as a new element under the root when absent.
                    examStateNode.InnerText = examState.ToString();
                }
                else {
                    var folderExamState = folderXmlDoc.CreateElement(m_constants.EXAM_DETAILS_COLUMN_EXAM_STATE);
                    folderExamState.InnerText = examState.ToString();
                    folderXmlDoc.DocumentElement.AppendChild(folderExamState);
                }

                var candidateDetailsNode2 =
                    (XmlElement)folderXmlDoc.SelectSingleNode(m_constants.SERVER_FORENAME_LITERAL);
                if (candidateDetailsNode2 != null) {
                    // The forename text is copied from the decrypted structure into the folder
                    // XML; a missing forename in the structure throws here and is handled by the
                    // catch below.
                    candidateDetailsNode2.InnerText = candidateDetailsNode.InnerText;
                }
                else {
                    var folderExamState = folderXmlDoc.CreateElement(m_constants.SERVER_FORENAME_LITERAL);
                    folderExamState.InnerText = candidateDetailsNode.InnerText;
                    folderXmlDoc.DocumentElement.AppendChild(folderExamState);
                }

                foldersContentXml = folderXmlDoc.OuterXml;

                var loggingToSystemConfigXmlNode = folderXmlDoc.SelectSingleNode(m_constants.SERVER_KEY_LOGGING_TO_SERVER_XPATH);
                if (loggingToSystemConfigXmlNode != null) {
                    // Logging is enabled for any non-zero integer value; text that isn't an
                    // integer throws and is logged by the catch.
                    EnableLogging = Convert.ToInt32(loggingToSystemConfigXmlNode.InnerText) != 0;
                }

                ExamLanguage = GetExamLanguage(folderXmlDoc, m_constants.VALDIATE_KEYCODE_LANGUAGE_TAG_XPATH,
                    m_constants.VALDIATE_KEYCODE_LANGUAGE_ATTRIBUTE_TAG_XPATH);
            }
            catch (Exception exception) {
                m_logger.LogCriticalError("EXAM ROOT PROCESS folder content could not be updated " + exception.StackTrace,
                    "CLocalExam", "SetUpExam", 1074);
            }

            returnSb.Append(foldersContentXml);
            returnSb.Append(m_returnStringEnd);

            SetTheme();
            return returnSb.ToString();
        }

        /// <summary>
        /// Sets m_allowCloseWithoutSubmit only when the AllowCloseSecureClientWithoutWarning text
        /// is exactly "true", case included; any other text gives false.
        /// </summary>
        void StorMasterFlag(string structureXml) {
            var doc = new XmlDocument();
            doc.LoadXml(structureXml);
            m_allowCloseWithoutSubmit = doc.SelectSingleNode(@"/ExamScript/AllowCloseSecureClientWithoutWarning")
                                            .InnerText == "true";
        }


        /// <summary>
        /// Current style profile deliver method nick name.
        /// </summary>
        public string ExamDeliveryStyleName {
            // Falls back to the SecureAssess name both before a structure has been loaded and when
            // the loaded structure lacks the style-profile node.
            get {
                if (m_StructureXml == null) {
                    return StyeProfileDeliveMethodNickName.SecureAssess;
                }

                var styeProfileDeliveMethodNickNameNode =
                    m_StructureXml.SelectSingleNode(m_constants.SERVER_KEY_STYLE_PROFILE_METHOD_NICK_NAME_PATH);
                if (styeProfileDeliveMethodNickNameNode == null) {
                    return StyeProfileDeliveMethodNickName.SecureAssess;
                }

                return styeProfileDeliveMethodNickNameNode.InnerText;
            }
        }

        /// <summary>
        /// Builds start marker, error code, middle marker, current local time in the millisecond
        /// format, second end marker, message and end marker, in that order.
        /// </summary>
        private string ReturnInvalidWarningOnValidateKeyCode(CCoreException err) {
            var sb = new StringBuilder(m_returnStringStart);
            sb.Append(err.ErrorCode);
            sb.Append(m_returnStringMiddle);
            sb.Append(DateTime.Now.ToString(m_datetimeFormatWithMilliseconds));
            sb.Append(m_returnStringEnd2);
            sb.Append(err.Message);
            sb.Append(m_returnStringEnd);
            return sb.ToString();
        }

        /// <summary>
        /// Marks the exam for the current m_keycode, then parses the decrypted stored structure,
        /// builds the result with the ignoreHumanMarked flag and wraps its ResultData with code 0.
        /// </summary>
        public virtual string GetResultForExam(bool ignoreHumanMarked) {
            //calculate and store results
            MarkHtmlExam(m_keycode);
            var structureXml = XDocument.Parse(m_data.GetDecryptedStructureXml(m_keycode));
            var examResultObj = getMarkedExamResult(structureXml, ignoreHumanMarked);
            return m_helperMethods.BuildFullReturn(examResultObj.ResultData.ToString(), 0);
        }

        public string GetExamSummaryFeedbackResultForHTMLExamInstance(bool ignoreHumanMarked) {
            var examResultStr = "";
            return m_helperMethods.BuildFullReturn(examResultStr, 0);
        }

        /// <summary>
        /// The state is set to 41 before the completion date is written, so a failure writing the
        /// date still leaves the exam marked 41.
        /// </summary>
        public string SubmitExam() {
            m_data.SetExamState(m_keycode, 41);
            string tag = "";

            try {
                m_data.SetCompletionDate(keycode: m_keycode, completionDate: DateTime.Now);
            }
            catch (Exception exception) {
                // The date-write error text, prefixed by the literal tag, is placed inside
                // ReturnData ahead of ExamState, and the logged event carries an empty message.
                tag = "3003a - " + exception.Message;
                SetupServerMessageLogsEvent("", EExamLogEventTypeArgs.ErrorMessage);
            }

            // The reply is built locally rather than received from the server, and always reports
            // ExamState 41 with code 0.
            var fakeReturnSb = new StringBuilder();
            fakeReturnSb.Append("<ReturnData>");
            fakeReturnSb.Append(tag);
            fakeReturnSb.Append("<ExamState>41</ExamState>");
            fakeReturnSb.Append("</ReturnData>");
            return m_helperMethods.BuildFullReturn(fakeReturnSb.ToString(), 0, true);
        }

        /// <summary>
        /// Builds the same kind of local reply but with ExamState 11, passing isOffline through to
        /// BuildFullReturn.
        /// </summary>
        public string GetFakeSubmitExamReturn(bool isOffline = false) {
            return m_helperMethods.BuildFullReturn("<ReturnData><ExamState>" + 11 + "</ExamState></ReturnData>",
                0, isOffline);
        }
    }
}
