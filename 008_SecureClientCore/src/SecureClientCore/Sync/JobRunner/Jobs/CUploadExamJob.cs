/*
 * Uploads one finished exam session, identified by KeyCode, from the local store to the central
 * assessment service, then updates or removes the local copy. Run drives RunForReal through a
 * fixed chain: get a candidate token, load and decrypt the session's structure XML, push any
 * extra-time change, push dirty anti-cheat log entries, and finally send navigation, item
 * responses, section outcomes and a zip of attached documents. A step that fails records a
 * CSyncError in m_errors and stops the chain. Every path ends in WorkOutIfFailedUpload, which
 * reads those errors to decide whether the exam is marked as failed to sync. Later steps read
 * fields that earlier steps fill (token, structure XML, instance id, document buffers), so the
 * steps must run in this order.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Security;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using SecureClientCore.Data;
using SecureClientCore.Logging;
using SecureClientCore.Local.Item_Nav.CItemNavObjects;
using SecureClientCore.Model.UploadDocument;
using SecureClientCore.Local.AntiCheat;
using SecureClientCore.Utility;
using SecureClientCore.Utility.UploadDocument;
using SecureClientCore.Web;
using SecureClientCore.Sync.InfoObjects;
using ICSharpCode.SharpZipLib.Zip;
using Surpass.Common.Encryption.FenreLia;
using SecureClientCore.Data.SyncLogData;
using Surpass.Common.Windows.UnmanagedDlls;

namespace SecureClientCore.Sync.JobRunner.Jobs
{
    /// <summary>
    /// A job that uploads the exam session named by KeyCode, with priority
    /// EJobPriorities.UploadExamSession; all per-run state lives in instance fields that RunForReal
    /// fills step by step.
    /// </summary>
    public class CUploadExamJob : CJob
    {
        #region Constants

        /// <summary>
        /// Public and static, so it can be replaced for every instance; the document upload code
        /// reads LOCAL_UPLOADED_DOCUMENTS_CACHE_PATH from it to place its temporary folder and zip
        /// file.
        /// </summary>
        public static IConstantsFactory ConstantsFactory = new CConstantsFactory();

        #endregion Constants

        #region Class-Scope Fields

        private readonly IHelperMethods m_helperMethods;
        /// <summary>
        /// One navigation entry per item; the values are inserted as they are, with no XML
        /// escaping, so attribute text containing quotes or angle brackets goes into the output
        /// unchanged.
        /// </summary>
        private const string ITEM_NAV_STRING_FORMAT =
            "<item id=\"{0}\" userAttempted=\"{1}\" viewingTime=\"{2}\" userMark=\"{3}\" flagged=\"{4}\" mediaPlays=\"{5}\" sessionIndex=\"{6}\" callIndex=\"{7}\"/>";
        /// <summary>
        /// One response entry per item; {2} is the item's whole responses element and {3} its
        /// extensions element or an empty string.
        /// </summary>
        private const string ITEM_RESPONSE_NODE_STRING_FORMAT =
            "<item><id>{0}</id><version>{1}</version><data>{2}{3}</data></item>";
        /// <summary>
        /// Outer payload sent to the server: {0} is the sections XML, {1} and {2} the current
        /// section and item texts, {3} the concatenated navigation entries and {4} the concatenated
        /// response entries.
        /// </summary>
        private const string USER_NAV_WEB_REQUEST_STRING_FORMAT =
            "<data>{0}<navigation currentSection=\"{1}\" currentItem=\"{2}\">{3}</navigation><itemResponse>{4}</itemResponse></data>";

        private IServiceFactory m_serviceFactory;
        private IData m_dataAccess;
        private IAssessmentService m_assessmentService;
        private XmlDocument m_structureXml;
        /// <summary>
        /// Exam instance id read from the local row's declaration XML; it stays 0 when that text
        /// does not parse, and it is sent with every server call and used in the checksum.
        /// </summary>
        private int ExamInstanceId;
        /// <summary>
        /// Filled by GetItemResponseStringBuilder and then read by
        /// UploadExamUserNavigationAndItemResponsesToServer; both builders are recreated at the
        /// start of each upload.
        /// </summary>
        private StringBuilder m_navigationItemsSb;
        private StringBuilder m_itemsResponseSb;
        private string m_candidateToken;
        /// <summary>
        /// Zip bytes, filter and document XML produced by BuildAttachedDocumentsZip; they must be
        /// set before the final server call that sends them.
        /// </summary>
        private byte[] m_attachedDocuments;
        private string m_attachedDocumentsFilter;
        private string m_attachedDocumentStructureXml;

        /// <summary>
        /// Passed as the salt to HashStringUTF8 when the upload checksum is built.
        /// </summary>
        private readonly string SALT = "SALT_PLACEHOLDER";
        /// <summary>
        /// Used both to decrypt and re-encrypt the stored structure XML and to encrypt the payloads
        /// sent to the server, always with ENCRYPTION_PASSWORD_FOR_LOCAL_DATA and the flag true.
        /// </summary>
        private readonly Encryption m_encryptor = new Encryption();

        #endregion Class-Scope Fields

        #region CConstructors - Setup

        /// <summary>
        /// Sets the job priority and builds the helper used for checksums and result strings on top
        /// of a Windows unmanaged DLL factory.
        /// </summary>
        public CUploadExamJob()
        {
            m_priority = EJobPriorities.UploadExamSession;
            var windowsUnmanagedDllFactory = new UnmanagedDllFactory();
            m_helperMethods = new CHelperMethods(windowsUnmanagedDllFactory);
        }

        #endregion CConstructors - Setup

        #region Implemented Methods

        /// <summary>
        /// Any exception thrown out of RunForReal is logged and stored as an error with code -1
        /// that keeps the exception. WorkOutIfFailedUpload then runs in every case, after a thrown
        /// exception, after an early return or after full success.
        /// </summary>
        public override void Run(IData myData, IServiceFactory myServiceFactory)
        {
            CSyncError error;
            try
            {
                RunForReal(myData, myServiceFactory);
            }
            catch (Exception e)
            {
                Logger.GetInstance()
                    .LogException(e, "CUploadExamJob.cs - Run", "Exception caught while uploading exam session - ",
                        (int)EErrorCodes.NOT_GIVEN);
                error = new CSyncError(-1, e.Message, KeyCode, e);
                m_errors.Add(error);
            }
            WorkOutIfFailedUpload();
        }

        #endregion Implemented Methods

        #region Then Helper Methods

        /// <summary>
        /// Each guarded step returns false after recording its own error, and RunForReal then
        /// returns without running the later steps; only the final upload step runs without a
        /// result check.
        /// </summary>
        private void RunForReal(IData dataAccess, IServiceFactory serviceFactory)
        {
            m_dataAccess = dataAccess;

            #region Exam Type Handling

            // Points the data layer at the part of KeyCode after its first six characters, e.g. a
            // ten-character key code gives its last four. A key code shorter than six characters
            // throws here, and Run records that exception.
            m_dataAccess.ChangeToPointAtSuffix(KeyCode.Substring(6));
            m_serviceFactory = serviceFactory;
            var exam_delivery_platform = m_dataAccess.GetExamDeliveryPlatform(KeyCode);
            // Delivery platform 1 selects the HTML assessment service; any other value selects the
            // standard service.
            if (exam_delivery_platform == 1)
            {
                m_assessmentService = m_serviceFactory.GetAssessmentServiceHTML(KeyCode);
            }
            else
            {
                m_assessmentService = m_serviceFactory.GetAssessmentService(KeyCode);
            }

            #endregion Exam Type Handling
            // Without a service no server call can be made, so the run stops with a NULL error
            // code.
            if (m_assessmentService == null)
            {
                var err = new CSyncError((int)EErrorCodes.NULL, "Assessment service not available.", KeyCode);
                m_errors.Add(err);
                return;
            }

            // Timed only to report the total upload time in the debug log at the end.
            var stopWatch = Stopwatch.StartNew();
            // Order matters: the token is sent with every later call, the local data supplies the
            // structure XML and ExamInstanceId, and duration and log sync must succeed before the
            // final upload is tried.
            if (!GetToken())
                return;

            if (!GetExamDataFromLocalDb())
                return;

            if (!syncExamDurationWithServer())
                return;

            if (!syncSecureClientLogsToCentral())
                return;

            UploadExamUserNavigationAndItemResponsesToServer();
            var logger = SecureClientCore.Logging.Logger.GetInstance();
            // The completion message is logged only when a logger instance exists; the upload
            // itself is already done by this point.
            if (logger == null)
                return;
            logger.LogDebugEvent(string.Concat("Session ", KeyCode, " was uploaded and Completed in ",
                stopWatch.Elapsed.TotalSeconds.ToString(), " seconds."), "CUploadExamJob.cs - RunForReal",
                "Upload Visible Logger", 188);
        }

        /// <summary>
        /// Validates KeyCode with the server and keeps the candidateSessionToken from the response;
        /// a non-zero error code or a missing token node records an error and returns false.
        /// </summary>
        private bool GetToken()
        {
            var response = m_assessmentService.ValidateKeycodeUnified(KeyCode, "", false);
            var wapper = new CResult(response);
            if (wapper.ErrorCode != 0)
            {
                var error = new CSyncError(wapper.ErrorCode, wapper.ErrorMessage, KeyCode);
                m_errors.Add(error);
                return false;
            }

            var responseNode = wapper.Result.SelectSingleNode("//Data/candidateSessionToken");
            if (responseNode == null)
            {
                var error = new CSyncError(-1, "Candidate Token not found.", KeyCode);
                m_errors.Add(error);
                return false;
            }

            m_candidateToken = responseNode.InnerText;
            return true;
        }

        /// <summary>
        /// Uses only the first row returned for KeyCode. It decrypts and parses the stored
        /// structure XML and reads examInstanceId from the declaration XML in
        /// m_serverStartDateSubmitted; a missing examInstanceId node throws, and Run catches that.
        /// </summary>
        private bool GetExamDataFromLocalDb()
        {
            string serverStartDateSubmitted;
            var dataTable = m_dataAccess.ValidateKeyCode(KeyCode);
            if (dataTable.Rows.Count == 0)
            {
                var error = new CSyncError(-1,
                    "No data available for the given Key-Code in the Database.", KeyCode);
                m_errors.Add(error);
                return false;
            }

            var structureXmlString = dataTable.Rows[0][new ExamDataColumnNames().ExamStructureXml].ToString();
            m_structureXml = new XmlDocument();
            m_structureXml.LoadXml(m_encryptor.Decrypt(structureXmlString, ENCRYPTION_PASSWORD_FOR_LOCAL_DATA, true));
            serverStartDateSubmitted = dataTable.Rows[0]["m_serverStartDateSubmitted"].ToString();
            var examInstanceIdNode = new XmlDocument();
            examInstanceIdNode.LoadXml(serverStartDateSubmitted);

            // TryParse leaves ExamInstanceId at 0 when the text is not a whole number, so later
            // calls then send 0.
            int.TryParse(examInstanceIdNode.SelectSingleNode("declaration/examInstanceId").InnerText, out ExamInstanceId);
            return true;
        }

        /// <summary>
        /// Sends the exam's duration state to the invigilation service only when the declaration
        /// has a timeAllowed attribute whose value is not "0". After a successful call it writes
        /// "0" back into the stored XML, so the same extra time is not sent again. Any exception is
        /// logged, recorded with NOT_GIVEN and returns false.
        /// </summary>
        private bool syncExamDurationWithServer()
        {
            try
            {
                var scheduledDurationInMinutesNode = m_structureXml.SelectSingleNode("//Data/navigation/scheduledDurationInMinutes");
                var examPaused = -1;
                // The parsed scheduled duration is what gets passed as the examPaused argument of
                // ModifyDurationForExamInstance.
                int.TryParse(scheduledDurationInMinutesNode.InnerText, out examPaused);

                XmlNode extraTimeNode = m_structureXml.SelectSingleNode("//Data/declaration");
                if (extraTimeNode == null)
                {
                    var err = new CSyncError((int)EErrorCodes.DATA_NOT_AVAILABLE, "extra Time Node- Exam Declaration.", KeyCode); //should have the declaration node
                    m_errors.Add(err);
                    return false;
                }

                // The path starts with //, so this finds the first timeAllowed attribute anywhere
                // in the document, not only under the declaration node.
                var extraTimeAttribute = extraTimeNode.SelectSingleNode("//@timeAllowed");
                if (extraTimeAttribute == null)
                {
                    // No timeAllowed attribute, or a value of "0", means there is nothing to send,
                    // and the step counts as successful.
                    return true;
                }

                if (extraTimeAttribute.Value == "0")
                {
                    return true;
                }

                var extraTimeValue = -1;
                var extraTimeNodeText = m_structureXml.SelectSingleNode("//Data/declaration/extraTime").InnerText;
                int.TryParse(extraTimeNodeText, out extraTimeValue);
                if (extraTimeValue == -1)
                {
                    var err = new CSyncError((int)EErrorCodes.NOT_FOUND, "Extra Time - Not Found.", KeyCode);
                    m_errors.Add(err);
                }

                // The exam status text is read from the nested navigation element and sent along
                // with the extra time.
                var examStatus =
                    m_structureXml.SelectSingleNode("//Data/navigation/navigation/examStatus").InnerText;


                // The call's result is wrapped in CResult; a non-zero error code stops the chain
                // before the stored XML is changed, so the same extra time is tried again on the
                // next run.
                var invigilateService = m_serviceFactory.GetInvigilateService(KeyCode);
                {
                    var response = invigilateService.ModifyDurationForExamInstance(m_candidateToken, ExamInstanceId, extraTimeValue,
                        examStatus, examPaused);
                    var wrapper = new CResult(response);
                    if (wrapper.ErrorCode != 0)
                    {
                        var error = new CSyncError(wrapper.ErrorCode, wrapper.ErrorMessage, KeyCode);
                        m_errors.Add(error);
                        return false;
                    }
                }
                // Setting the value on the attribute node changes m_structureXml itself, and its
                // OuterXml is then encrypted and saved under StructureLock so other users of the
                // structure data do not write it at the same time.
                extraTimeAttribute.Value = "0";
                //change extra time to what it should be, so client does not send this value again
                lock (m_dataAccess.StructureLock) m_dataAccess.UpdateStructureXml(KeyCode, m_encryptor.Encrypt(m_structureXml.OuterXml, ENCRYPTION_PASSWORD_FOR_LOCAL_DATA, true));
                return true;
            }
            catch (Exception e)
            {
                Logger.GetInstance()
                    .LogException(e, "CUploadExamJob.cs-syncExamDurationWithServer",
                        "Exception caught while uploading exam session - ", (int)EErrorCodes.NOT_GIVEN);
                var error = new CSyncError((int)EErrorCodes.NOT_GIVEN, e.Message, KeyCode, e);
                m_errors.Add(error);
                return false;
            }
        }

        /// <summary>
        /// Builds the navigation and response payload from m_structureXml, encrypts it and
        /// checksums it, builds the document zip, sends each section outcome, and then makes the
        /// main upload call. On success it parses the returned document list to mark documents and
        /// audio chunks as uploaded, then deletes local exam items unless ByodEnabled and sets the
        /// deletion date. Any missing navigation node records an error and returns before anything
        /// is sent.
        /// </summary>
        private void UploadExamUserNavigationAndItemResponsesToServer()
        {
            // Takes every itemData node in the document except those whose parent is
            // itemOutcomeValues; each remaining node becomes one navigation entry and one response
            // entry.
            var allItemsInNavigationStructure = m_structureXml.SelectNodes("//itemData").Cast<XmlNode>()
                .Where(a => a.ParentNode.Name != "itemOutcomeValues").ToList();

            // A LINQ to XML copy of the same document, used later to find the extraRecords
            // elements.
            var xDoc = XDocument.Parse(m_structureXml.OuterXml);
            var navigationData = new StringBuilder();
            m_navigationItemsSb = new StringBuilder();
            m_itemsResponseSb = new StringBuilder();
            // Must run after both builders are created; it appends to them and may stop early,
            // leaving only the items handled before the failing one.
            GetItemResponseStringBuilder(allItemsInNavigationStructure);

            // The remaining lookups start with //, so XPath searches the whole document from its
            // root and the node passed only serves to reach that document.
            var currentNode = GetXmlPathNode(m_structureXml, "//Data/navigation/navigation/structure", "No navigation-structure node available.", (int)EErrorCodes.XML_ERROR_NODE_NOT_FOUND);
            if (currentNode == null)
                return;
            // currentSection takes the text of the first currentItem element, and that value is
            // then used as a section id in the next lookup.
            var currentSection = GetXmlPathNode(currentNode, "//currentItem", "No current item node available.", (int)EErrorCodes.XML_ERROR_NODE_NOT_FOUND)?.InnerText;
            if (currentSection == null)
                return;
            // Picks the first visible item of the section whose id matches currentSection; failing
            // to find it stops the upload with an error.
            var currentItemNode = GetXmlPathNode(currentNode, "//section[@id='" + currentSection + "']/item[@visible='true']", "No currently selected item found.", (int)EErrorCodes.XML_ERROR_NODE_NOT_FOUND);
            if (currentItemNode == null)
                return;
            var currentItem = GetXmlPathNode(currentItemNode, "//structureFlow", "No navigation flow node available.", (int)EErrorCodes.XML_ERROR_NODE_NOT_FOUND)?.InnerText;
            if (currentItem == null)
                return;

            var sections = GetXmlPathNode(currentNode, "//sections", "No sections nodes available", (int)EErrorCodes.XML_ERROR_NODE_NOT_FOUND);
            if (sections == null)
                return;

            // Example with sections XML S, section text 2, item text 5, navigation entries N and
            // responses R: the payload is <data>S<navigation currentSection="2"
            // currentItem="5">N</navigation><itemResponse>R</itemResponse></data>.
            navigationData.AppendFormat(USER_NAV_WEB_REQUEST_STRING_FORMAT, sections.OuterXml, currentSection, currentItem,
                    m_navigationItemsSb, m_itemsResponseSb);

            var itemResponse = m_encryptor.Encrypt(navigationData.ToString(),
                ENCRYPTION_PASSWORD_FOR_LOCAL_DATA, true);

            // The checksum covers the instance id joined with the encrypted payload, e.g. id 42
            // and ciphertext "Ab" hash the string "42Ab" with SALT; the same checksum is sent with
            // each section outcome and with the main upload.
            var unique = ExamInstanceId + itemResponse;
            var checksum = m_helperMethods.HashStringUTF8(unique, SALT);
            var clientInfo = new CClientInformation().ClientInformation;
            // Fills m_attachedDocuments, m_attachedDocumentStructureXml and
            // m_attachedDocumentsFilter, which the main upload call below reads; an exception here
            // propagates to Run and nothing is sent.
            BuildAttachedDocumentsZip();

            // Selects extraRecords elements that have a non-zero integer id and a non-empty type;
            // an id that is not an integer throws when cast.
            var sectionXml = xDoc.Descendants("extraRecords").Where(a =>
                                    a.Attribute("id") != null &&
                                    (int)a.Attribute("id") != 0 && a.Attribute("type") != null &&
                                    (string) a.Attribute("type") != string.Empty);
            foreach (var secnode in sectionXml)
            {
                // The type attribute's text is what gets encrypted and sent as the section
                // outcome, with the id as the session index; the service's return value is not
                // checked.
                var outcomes = secnode.Attribute("type").Value;
                var sessionIndex = int.Parse(secnode.Attribute("id").Value);
                var encryptedOutput = m_encryptor.Encrypt(outcomes,
                     ENCRYPTION_PASSWORD_FOR_LOCAL_DATA, true);

                m_assessmentService.SubmitSectionOutcome(m_candidateToken, ExamInstanceId, sessionIndex, encryptedOutput, checksum);
            }
            //-- Connecting to Central and ...
            var error = string.Empty;
            // The error string is passed by reference; after a successful call the code reads it
            // as XML listing the documents the server accepted.
            var response =
                new CResult(
                    m_assessmentService.SetExamUserNavigationAndItemResponsesForSecureClientAdmin(m_candidateToken, m_candidateToken,
                        ExamInstanceId, itemResponse, checksum, clientInfo, m_attachedDocumentStructureXml, m_attachedDocuments, m_attachedDocumentsFilter, ref error));

            // A failed upload records the server's error and returns before any local document
            // state, audio chunk or exam item is changed.
            if (response.ErrorCode != 0)
            {
                var err = new CSyncError(response.ErrorCode, response.ErrorMessage, KeyCode);
                m_errors.Add(err);
                return;
            }

            // Failures while reading the returned document list are logged only and not added to
            // m_errors, so they do not mark the exam as failed; an exception also skips removing
            // the audio chunks.
            try
            {
                var xml = new XmlDocument();
                xml.LoadXml(error);
                foreach (XmlNode node in xml.SelectNodes("//documents/document"))
                {
                    // Each document element carries the session id in its sessionId attribute and
                    // the local document id as its text; both must parse as integers or the loop
                    // stops.
                    int sessionId = int.Parse(node.Attributes["sessionId"].Value);
                    int documentId = int.Parse(node.InnerText);
                    SetUploadedDocumentStateAndCentralDocId(ExamInstanceId, documentId, sessionId);
                    if (node.Attributes["uploadSegment"] != null)
                    {
                        if (!string.IsNullOrWhiteSpace(node.Attributes["uploadSegment"].Value))
                        {
                            // The uploadSegment value lists chunk ids separated by the single
                            // character with code point 160; parts that do not parse as integers
                            // are skipped.
                            var chunks = node.Attributes["uploadSegment"].Value.Split(char.ConvertFromUtf32(160).ToCharArray());
                            foreach (var chunk in chunks)
                            {
                                var chunkNumber = 0;
                                if (int.TryParse(chunk, out chunkNumber))
                                    SetUploadedAudioChunkState(chunkNumber);
                            }
                        }
                    }
                }
                m_dataAccess.RemoveAudioChunksByKeycode(KeyCode);
            }
            catch (Exception e2)
            {
                Logger.GetInstance().LogException(e2, "CUploadExamJob.cs - UploadExamUserNavigationAndItemResponsesToServer",
                "Exception caught while uploading a document exam session - ", (int)EErrorCodes.CENTRAL_LOGS_NOT_SYNC);
            }
            // Local exam items are kept when ByodEnabled is set; the deletion date is set in both
            // cases.
            if (!ByodEnabled)
                m_dataAccess.DeleteExamItems(KeyCode);

            m_dataAccess.SetExamDeletionDate(KeyCode);
        }

        /// <summary>
        /// Appends one navigation entry and one response entry per item, in list order. When an
        /// item lacks a required attribute or a responses node, an error is recorded and the method
        /// returns, so later items are left out; an item without responses still keeps the
        /// navigation entry already appended for it.
        /// </summary>
        private void GetItemResponseStringBuilder(List<XmlNode> allItemsInNavigationStructure)
        {
            foreach (var eachItem in allItemsInNavigationStructure)
            {
                CItemAttributesOfItemNode itemAttributeObject;

                var xmlNode = GetItemAttributeData(eachItem);
                // GetItemAttributeData has already recorded the error for the missing attribute,
                // so here the method only stops.
                if (xmlNode == null)
                    return;
                itemAttributeObject = xmlNode;

                var httpRequestData = new StringBuilder();
                httpRequestData.AppendFormat(
                    ITEM_NAV_STRING_FORMAT,
                    itemAttributeObject.ItemIdString,
                    itemAttributeObject.UserAttemptedString,
                    itemAttributeObject.ViewingTimeString,
                    itemAttributeObject.UserMarkString,
                    itemAttributeObject.FlaggedString,
                    itemAttributeObject.MediaPlaysString,
                    itemAttributeObject.SessionIndexString,
                    itemAttributeObject.CallIndexString);

                m_navigationItemsSb.AppendFormat(format: httpRequestData.ToString());

                // Only a direct child named responses is used; a missing one is logged as critical
                // with the item's XML and stops the loop.
                var responseNode = eachItem.SelectSingleNode("responses");
                if (responseNode == null)
                {
                    var syncError = new CSyncError((int)EErrorCodes.XML_ERROR_WITH_missing_itemData, "Exam Node is null", KeyCode);
                    m_errors.Add(syncError);
                    Logger.GetInstance().LogCriticalError(string.Format("ErrorCode={0} KeyCode={1} ItemNode={2}",
                        EErrorCodes.XML_ERROR_WITH_missing_itemData, KeyCode, eachItem.OuterXml),
                        "CUploadExamJob.cs - GetItemResponseStringBuilder", "Missing responses node");
                    return;
                }

                // Extensions are optional; without them the response entry's data holds only the
                // responses XML.
                var extensionNode = eachItem.SelectSingleNode("extensions");
                var extensions = string.Empty;
                if (extensionNode != null)
                    extensions = extensionNode.OuterXml;

                var itemResponseStringBuilder = new StringBuilder();
                itemResponseStringBuilder.AppendFormat(ITEM_RESPONSE_NODE_STRING_FORMAT,
                    itemAttributeObject.ItemIdString, itemAttributeObject.ItemVersionString, responseNode.OuterXml,
                    extensions);

                m_itemsResponseSb.Append(itemResponseStringBuilder);
            }
        }

        /// <summary>
        /// Sets the audio chunk with this id to state -1 through the data layer. A result equal to
        /// UPDATED_DB_TABLE becomes a success result; any other result becomes FAILURE with code 1,
        /// and an exception becomes a result built from an empty string with code 3. The caller
        /// ignores the returned string.
        /// </summary>
        public string SetUploadedAudioChunkState(int id)
        {
            var rtn = string.Empty;

            try
            {
                rtn = m_dataAccess.SetUploadedAudioChunkState(id, -1);
                rtn = rtn == DataAccessConstants.UPDATED_DB_TABLE
                        ? m_helperMethods.BuildSuccessfulResult(DataAccessConstants.UPDATED_DB_TABLE) :
                        m_helperMethods.BuildFullReturn(BSuccess.FAILURE, 1);
            }
            catch (Exception e)
            {
                Logger.GetInstance().LogException(e, "CUploadDb.cs - SetUploadedDocumentState",
                    "Exception caught while working on the Database in - SetUploadedDocumentState - ",
                    (int)EErrorCodes.GENERAL_POINT_AT_STATEMENT_ERROR);

                rtn = m_helperMethods.BuildFullReturn(string.Empty, 3);
            }
            return rtn;
        }
        /// <summary>
        /// Looks up the document's central id and, when it is above zero, uses it in place of the
        /// sessionId passed in before marking the document as uploaded. For example, local doc 7
        /// with central id 90 and session 3 is stored with 90. Results map as in
        /// SetUploadedAudioChunkState, except that exceptions return FAILURE with code 3.
        /// </summary>
        private string SetUploadedDocumentStateAndCentralDocId(int localExamId, int localDocId, int sessionId)
        {
            var rtn = "";

            try
            {
                int centralId;
                m_dataAccess.GetDocumentCentralId(localDocId, localExamId, out centralId);
                if (centralId > 0)
                {
                    Logger.GetInstance().LogCriticalError(string.Format(
                                                              "Centralid-0 -SetUploadedDocumentStateAndCentralDocId param localExamid-{0} localDocId-{1} centralDocId-{2} sessionid-{3}",
                                                              localExamId, localDocId, centralId, sessionId),
                                                          "CUploadExamJob.SetUploadedDocumentStateAndCentralDocId", "Exception Handling", 333);
                    sessionId = centralId;
                }
                rtn = m_dataAccess.SetUploadedDocumentState(localExamId, localDocId, sessionId);
                rtn = rtn == DataAccessConstants.UPDATED_DB_TABLE
                        ? m_helperMethods.BuildSuccessfulResult(DataAccessConstants.UPDATED_DB_TABLE)
                        : m_helperMethods.BuildFullReturn(BSuccess.FAILURE, 1);
            }
            catch (Exception e)
            {
                Logger.GetInstance().LogException(e, "CUploadDb.cs - SetUploadedDocumentState",
                                                  "Exception caught while working on the Database in - SetUploadedDocumentState - ",
                                                  334);
                rtn = m_helperMethods.BuildFullReturn(BSuccess.FAILURE, 3);
            }
            return rtn;
        }
        /// <summary>
        /// Reads the item's Attributes child values. itemId, userAttempted, viewingTime, mark and
        /// flagged are required: the first one missing records an error and returns null. version,
        /// mediaPlay, sessionIndex and callIndex are optional and default to an empty string.
        /// </summary>
        private CItemAttributesOfItemNode GetItemAttributeData(XmlNode itemNode)
        {
            var itemAttributeObject = new CItemAttributesOfItemNode();

            // This path starts with .//, so unlike the // lookups it stays inside the given item
            // node.
            var attributeItemId = GetXmlPathNode(itemNode, ".//Attributes/@itemId",
                "No navigation structure - no exam data node available.", (int)EErrorCodes.XML_ERROR_NODE_NOT_FOUND);
            if (attributeItemId == null)
            {
                return null;
            }

            itemAttributeObject.ItemIdString = attributeItemId.Value;

            var attributeUserAttempted = GetXmlPathNode(itemNode, ".//Attributes/@userAttempted", "No user attempted node available.", (int)EErrorCodes.XML_ERROR_NODE_NOT_FOUND);
            if (attributeUserAttempted == null)
            {
                return null;
            }
            itemAttributeObject.UserAttemptedString = attributeUserAttempted.Value;

            var attributeViewingTime = GetXmlPathNode(itemNode, ".//Attributes/@viewingTime", "No viewing time node available.", (int)EErrorCodes.XML_ERROR_NODE_NOT_FOUND);
            if (attributeViewingTime == null)
            {
                return null;
            }
            itemAttributeObject.ViewingTimeString =
                attributeViewingTime.Value;

            var attributeUserMark = GetXmlPathNode(itemNode, ".//Attributes/@mark",
                "No user mark node available.", (int)EErrorCodes.XML_ERROR_NODE_NOT_FOUND);
            if (attributeUserMark == null)
            {
                return null;
            }
            itemAttributeObject.UserMarkString = attributeUserMark.Value;

            var attributeUserFlagged = GetXmlPathNode(itemNode, ".//Attributes/@flagged",
                "No user flagged found.", (int)EErrorCodes.XML_ERROR_NODE_NOT_FOUND);
            if (attributeUserFlagged == null)
            {
                return null;
            }

            itemAttributeObject.FlaggedString = attributeUserFlagged.Value;

            var attributeVersionNumber = itemNode.SelectSingleNode(".//Attributes/@version");
            if (attributeVersionNumber == null)
            {
                itemAttributeObject.ItemVersionString = "";
            }
            else
            {
                itemAttributeObject.ItemVersionString = attributeVersionNumber.Value;
            }

            itemAttributeObject.MediaPlaysString = "";
            var attributeMediaPlay = itemNode.SelectSingleNode(".//Attributes/@mediaPlay");
            if (attributeMediaPlay != null)
            {
                itemAttributeObject.MediaPlaysString = attributeMediaPlay.Value;
            }

            itemAttributeObject.SessionIndexString = "";
            var attributeSessionIndex = itemNode.SelectSingleNode(".//Attributes/@sessionIndex");
            if (attributeSessionIndex != null)
            {
                itemAttributeObject.SessionIndexString = attributeSessionIndex.Value;
            }

            itemAttributeObject.CallIndexString = "";
            var attributeCallIndex = itemNode.SelectSingleNode(".//Attributes/@callIndex");
            if (attributeCallIndex != null)
            {
                itemAttributeObject.CallIndexString = attributeCallIndex.Value;
            }

            return itemAttributeObject;
        }

        /// <summary>
        /// Returns the first node that matches, or records a CSyncError with the given message and
        /// code (850 by default) and returns null, so callers only need a null check.
        /// </summary>
        private XmlNode GetXmlPathNode(XmlNode parentNode, string nodeToFind, string errorMessage, int errorCode = 850)
        {
            var nodeProperty = parentNode.SelectSingleNode(nodeToFind);
            if (nodeProperty != null)
                return nodeProperty;
            var error = new CSyncError(errorCode, errorMessage, KeyCode);
            m_errors.Add(error);
            return null;
        }

        #endregion Then Helper Methods

        #region Documents

        /// <summary>
        /// Runs the document collection and zipping and stores the zip bytes and document XML in
        /// fields for the main upload call.
        /// </summary>
        private void BuildAttachedDocumentsZip()
        {
            byte[] documents = null;
            var structure = SetUploadedDocument(ref documents);
            m_attachedDocuments = documents;
            m_attachedDocumentStructureXml = structure;
        }

        /// <summary>
        /// Keeps the collection's filter for the upload call and for zipping, then builds the zip
        /// and the document XML.
        /// </summary>
        private string SetUploadedDocument(ref byte[] documents)
        {
            // usual documents
            UploadDocumentsCollection col = GetAllDocumentForUploading(ExamInstanceId);
            m_attachedDocumentsFilter = col.Filter;
            documents = null;
            return UploadDocumentsForExamSessionForSecureClient(col, ref documents);
        }

        /// <summary>
        /// Loads the session's documents and data chunks into two data sets and builds the
        /// collection from readers over both. The finally block disposes both data sets whether the
        /// build succeeds or throws.
        /// </summary>
        private UploadDocumentsCollection GetAllDocumentForUploading(int examSessionId)
        {
            #region Usual Documents

            DataSet ds = null;
            DataSet chunksDs = null;
            try
            {
                m_dataAccess.GetAllDocumentsForUploadingAndSetSyncingState(examSessionId, out ds);
                m_dataAccess.GetAllDataChunksForUploadingByExamSessionId(examSessionId, out chunksDs);
                using (DataTableReader r = ds.CreateDataReader())
                {
                    using (DataTableReader chunksReader = chunksDs.CreateDataReader())
                    {
                        return new UploadDocumentsCollection(r, chunksReader);
                    }
                }
            }
            finally
            {
                if (ds != null)
                {
                    ds.Dispose();
                }
                if (chunksDs != null)
                {
                    chunksDs.Dispose();
                }
            }

            #endregion Usual Documents
        }

        /// <summary>
        /// Writes each non-pending document and its chunks as files into a temporary folder, zips
        /// that folder with the collection's filter, reads the zip into attachedDocument and
        /// deletes the temporary files. It returns
        /// &lt;documents&gt;…&lt;/documents&gt;&lt;valid&gt;0&lt;/valid&gt;, where every document,
        /// pending or not, appears in the XML. Exceptions are logged and rethrown.
        /// </summary>
        private string UploadDocumentsForExamSessionForSecureClient(UploadDocumentsCollection collection, ref byte[] attachedDocument)
        {
            var result = string.Empty;
            try
            {
                attachedDocument = null;
                var fastZipObj = new FastZip();
                var documents = collection.UploadedDocuments;
                var filter = collection.Filter;

                var sbox = new StringBuilder();
                sbox.Append("<documents>");
                var tempDirectoryPath = Path.Combine(ConstantsFactory.GetConstants().LOCAL_UPLOADED_DOCUMENTS_CACHE_PATH,
                    DataAccessConstants.LOCAL_UPLOAD_TEMP_DIRECTORY_NAME);

                // The temporary folder sits under the uploaded-documents cache path and is created
                // on demand.
                if (!Directory.Exists(tempDirectoryPath))
                {
                    Directory.CreateDirectory(tempDirectoryPath);
                }

                foreach (var doc in documents)
                {
                    var dbox = CUploadDocumentSerializationHelper.SerializeUploadDocument(doc);
                    sbox.Append(dbox);
                    // Pending documents are listed in the XML but contribute no file to the zip.
                    if (!doc.DocumentState.Equals("pending", StringComparison.OrdinalIgnoreCase))
                    {
                        if (doc.Document != null)
                        {
                            var path = Path.Combine(tempDirectoryPath, doc.FileNameForZip);
                            File.WriteAllBytes(path, doc.Document);
                        }

                        foreach (var chunk in doc.Chunks)
                        {
                            // Each chunk is written as a text file whose name comes from the
                            // document's zip file name and the chunk id.
                            var chunkFilename = CUploadChunkFileNameHelper.GetFilename(doc.FileNameForZip, chunk.ChunkId);
                            File.WriteAllText(Path.Combine(tempDirectoryPath, chunkFilename), chunk.Content);
                        }
                    }
                }
                sbox.Append("</documents>");
                fastZipObj.Password = "";
                {
                    var tempFilePath = Path.Combine(ConstantsFactory.GetConstants().LOCAL_UPLOADED_DOCUMENTS_CACHE_PATH, CUploadDb.TempFileName);
                    // The third argument makes the zip include subfolders; the filter decides
                    // which files in the folder go into it.
                    fastZipObj.CreateZip(tempFilePath, tempDirectoryPath, true, filter);
                    // Only files directly in the temporary folder are deleted; subfolders and
                    // their files are left in place.
                    if (Directory.Exists(tempDirectoryPath))
                    {
                        var di = new DirectoryInfo(tempDirectoryPath);
                        var files = di.GetFiles();
                        foreach (var t in files)
                        {
                            t.Delete();
                        }
                    }

                    // The zip is read into memory before it is deleted, so the bytes outlive the
                    // file.
                    attachedDocument = File.ReadAllBytes(tempFilePath);
                    if (File.Exists(tempFilePath))
                        File.Delete(tempFilePath);

                    sbox.Append("<valid>");
                    sbox.Append("0");
                    sbox.Append("</valid>");
                    result = sbox.ToString();
                }
            }
            catch (Exception e)
            {
                Logger.GetInstance().LogException(e, "CUploadExamJob.cs - UploadDocumentsForExamSessionForSecureClient",
               "Exception caught while UploadDocumentsForExamSessionForSecureClient exam session - ",
               (int)EErrorCodes.ATTACHED_DOCUMENTS_NOT_SYNC);
                result = string.Empty;
                throw;
            }
            return result;
        }

        /// <summary>
        /// Logs each recorded error and decides whether the exam's sync state becomes SYNC_FAILED.
        /// An error with an exception fails the upload unless the exception is a WebException, or a
        /// CCoreException with code DATA_NOT_AVAILABLE or JSON_ERROR_PARSING. An error without an
        /// exception fails it unless its code is CENTRAL_REQUEST_ERROR or CENTRAL_LOGS_NOT_SYNC.
        /// With no errors, or only tolerated ones, the state is left as it is.
        /// </summary>
        private void WorkOutIfFailedUpload()
        {
            var failAll = false;
            foreach (var error in Errors)
            {
                var sent = Logger.GetInstance().LogCriticalError(string.Format("errorObject.KeyCode={0} errorObject.ErrorCode={1} errorObject.Message={2}",
                    error.KeyCode, error.ErrorCode, error.Message),
                    "CUploadExamJob.cs-WorkOutIfFailedUpload", "Error in Sending error to Central");

                if (error.RealException != null)
                {
                    if (!(error.RealException is WebException))
                    {
                        var cCoreException = error.RealException as CCoreException;
                        if (cCoreException != null)
                        {
                            if (cCoreException.ErrorCode != (int)EErrorCodes.DATA_NOT_AVAILABLE &&
                                cCoreException.ErrorCode != (int)EErrorCodes.JSON_ERROR_PARSING)
                            {
                                failAll = true;
                            }
                        }
                        else
                        {
                            failAll = true;
                        }
                    }
                }
                else if (error.ErrorCode != (int)EErrorCodes.CENTRAL_REQUEST_ERROR &&
                         error.ErrorCode != (int)EErrorCodes.CENTRAL_LOGS_NOT_SYNC)
                {
                    failAll = true;
                }
            }

            if (failAll)
            {
                m_dataAccess.SetExamState(KeyCode, SyncConstants.EXAM_STATE_SYNC_FAILED);
            }
        }

        #endregion Documents

        /// <summary>
        /// Sends all dirty anti-cheat log entries with the candidate token. With none, it returns
        /// true without a call. When the reply has an Errors/SyncFailed node, or anything throws,
        /// it records CENTRAL_LOGS_NOT_SYNC and returns false. Otherwise it marks the sent entries
        /// as not dirty and clears them using the id list.
        /// </summary>
        private bool syncSecureClientLogsToCentral()
        {
            var result = false;
            try
            {
                var sb = new StringBuilder();
                var strResults = "@@";
                var dt = m_dataAccess.GetAllEntriesDirty(); //Gets the dirty entries into System.Data.DataTable
                if (dt.Rows.Count == 0)
                {
                    return true;
                }

                strResults = formatSynLogsDataXML(sb, dt, ref strResults); //puts data in Xml structure used by WebService.

                var strValidation = m_assessmentService.SyncSecureClientLogsWithSecureAssessCentral(m_candidateToken, sb.ToString());
                var doc = new XmlDocument();
                // A null reply leaves the document empty, so the SyncFailed check finds nothing
                // and the entries count as synced.
                if (strValidation != null)
                    doc.LoadXml(strValidation);
                if (doc.SelectSingleNode("Errors/SyncFailed") != null)
                {
                    Logger.GetInstance().LogCriticalError(doc.ToString(), "CUploadExamJob.cs - syncSecureClientLogsToCentral", "Sync failed logs to Central - XML Error Handling");
                    var error = new CSyncError((int)EErrorCodes.CENTRAL_LOGS_NOT_SYNC,
                      "Client Logs cannot be syncronised with the Central. Please Check With Administrator", KeyCode);
                    m_errors.Add(error);
                    return false;
                }

                // strResults names exactly the entries that were sent, so entries that became
                // dirty after the read are not marked or cleared.
                m_dataAccess.MarkEntriesAsNotDirty(strResults);
                m_dataAccess.ClearAllNotDirtyEntries(strResults);
                result = true;
            }
            catch (Exception ex)
            {
                Logger.GetInstance().LogCriticalError(ex.Message, "CUploadExamJob.cs - syncSecureClientLogsToCentral", "Sync failed logs to Central - XML Error Handling");
                var error = new CSyncError((int)EErrorCodes.CENTRAL_LOGS_NOT_SYNC,
                    "Client Logs cannot be syncronised with the Central. Please Check With Administrator", KeyCode, ex);
                m_errors.Add(error);
                return false;
            }
            return result;
        }

        private static string formatSynLogsDataXML(StringBuilder sb, DataTable dt, ref string strResults)
        {
            sb.AppendFormat("<syncLogsData><syncLogsEntries>");
            foreach (DataRow row in dt.Rows)
            {
                var entryId = Int32.Parse(row[AntiCheatConstants.ANTI_CHEAT_COLUMN_ID].ToString());
                strResults = strResults + entryId + "@";
                sb.AppendFormat("<syncLogsEntry><msgEventId>{0}</msgEventId>", entryId);
                sb.AppendFormat("<screenStatus>{0}</screenStatus>", Int32.Parse(row[AntiCheatConstants.ANTI_CHEAT_COLUMN_SCREEN_MODE].ToString()));
                sb.AppendFormat("<timeStampUTC>{0}</timeStampUTC>", row[AntiCheatConstants.ANTI_CHEAT_COLUMN_TIMESTAMP_UTC].ToString());
                sb.AppendFormat("<msgEventType>{0}</msgEventType>", Int32.Parse(row[AntiCheatConstants.ANTI_CHEAT_COLUMN_TYPE].ToString()));
                // Only the description is XML-escaped; the other values are numbers or date
                // strings placed as they are.
                sb.AppendFormat("<msgEventDesc>{0}</msgEventDesc>", SecurityElement.Escape(row[AntiCheatConstants.ANTI_CHEAT_COLUMN_DESCRIPTION].ToString()));
                sb.AppendFormat("<timeStampLocal>{0}</timeStampLocal>",
                    Convert.ToDateTime(row[AntiCheatConstants.ANTI_CHEAT_COLUMN_TIMESTAMP_LOCAL].ToString()).ToString("yyyy-MM-dd HH:mm:ss"));
                sb.AppendFormat("</syncLogsEntry>");
            }
            sb.AppendFormat("</syncLogsEntries></syncLogsData>");
            strResults = strResults.Substring(0, strResults.Length - 1) + "@@";
            return strResults;
        }
    }
}
