using Autofac;
using Surpass.Common.Windows.UnmanagedDlls;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using SecureClient.Common;

namespace SecureClientCore.Sync.JobRunner.Jobs
{
    public class CUploadExamJob : CJob
    {
        #region Fields
        private readonly SecureClientCore.Utility.IHelperMethods m_helperMethods;

        private const string ITEM_NAV_STRING_FORMAT = "<item id=\"{0}\" userAttempted=\"{1}\" viewingTime=\"{2}\" userMark=\"{3}\" flagged=\"{4}\" mediaPlays=\"{5}\" sessionIndex=\"{6}\" callIndex=\"{7}\"/>";

        private const string ITEM_RESPONSE_NODE_STRING_FORMAT = "<item><id>{0}</id><version>{1}</version><data>{2}{3}</data></item>";

        private const string USER_NAV_WEB_REQUEST_STRING_FORMAT = "<data>{0}<navigation currentSection=\"{1}\" currentItem=\"{2}\">{3}</navigation><itemResponse>{4}</itemResponse></data>";

        private SecureClientCore.Web.IServiceFactory m_serviceFactory;

        private SecureClientCore.Data.IData m_dataAccess;

        private SecureClientCore.Web.IAssessmentService m_assessmentService;

        private XmlDocument m_structureXml;

        private int ExamInstanceId;

        private StringBuilder m_navigationItemsSb;

        private StringBuilder m_itemsResponseSb;

        private string m_candidateToken;

        private byte[] m_attachedDocuments;

        private string m_attachedDocumentsFilter;

        private string m_attachedDocumentStructureXml;

        private readonly string SALT = "SALT_PLACEHOLDER";

        private readonly Surpass.Common.Encryption.FenreLia.Encryption m_encryptor = new Surpass.Common.Encryption.FenreLia.Encryption();

        public static SecureClientCore.Utility.IConstantsFactory ConstantsFactory = new SecureClientCore.Utility.CConstantsFactory();

        #endregion Fields

        #region Constructor

        public CUploadExamJob() : base()
        {
            var unmanagedDllFactory = new UnmanagedDllFactory();
            m_priority = EJobPriorities.MEDIUM;
            m_helperMethods = new SecureClientCore.Utility.CHelperMethods(unmanagedDllFactory);
        }

        #endregion Constructor

        #region Public Methods

        public override void Run(SecureClientCore.Data.IData myData, SecureClientCore.Web.IServiceFactory myServiceFactory)
        {
            try
            {
                DoRun(myData, myServiceFactory);
            }
            catch (Exception ex)
            {
                SecureClientCore.Logging.Logger.GetInstance().LogException(ex,
                "UploadExamJob encountered a processing error",
                 "SecureClientCore",
                 75);
                var error = new SecureClientCore.Sync.InfoObjects.CSyncError(-1, ex.Message, KeyCode, ex);
                m_errors.Add(error);
            }
            FinaliseUploadingExamDataProcess();
        }
        #endregion Public Methods

        #region Private Methods

        private void DoRun(SecureClientCore.Data.IData myData, SecureClientCore.Web.IServiceFactory myServiceFactory)
        {
            m_dataAccess = myData;
            m_dataAccess.ChangeToPointAtSuffix(KeyCode.Substring(6));
            m_serviceFactory = myServiceFactory;
            if (myData.GetExamDeliveryPlatform(KeyCode) == SecureClientCore.Local.DeliveryModes.HtmlResilience)
            {
                m_assessmentService = m_serviceFactory.GetAssessmentServiceHTML(KeyCode);
            }
            else
            {
                m_assessmentService = m_serviceFactory.GetAssessmentService(KeyCode);
            }
            if (m_assessmentService == null)
            {
                var error = new SecureClientCore.Sync.InfoObjects.CSyncError(3008, "UploadExamJob assessmentService is null", KeyCode);
                m_errors.Add(error);
                return;
            }
            var timer = Stopwatch.StartNew();
            if (!ValidateStructureXml())
            {
                return;
            }
            if (!ValidateCandidateToken())
            {
                return;
            }

            if(!ValidateExamInstanceId())
            {
                return;
            }
            if (!UploadFlowEvents())
            {
                return;
            }
            UpdateUserNavigationAndItemsResponseNodes();
            if (SecureClientCore.Logging.Logger.GetInstance() != null)
            {
                SecureClientCore.Logging.Logger.GetInstance().LogDebugEvent("UploadExamJob completed = " + KeyCode + "  elapsedTime = " + timer.Elapsed.TotalSeconds.ToString() + "  seconds with no exceptions", "UploadExamJob", "SecureClientCore", 366);
            }
        }

        private bool ValidateStructureXml()
        {
            var validateResult = new CResult(m_assessmentService.ValidateKeycodeUnified(KeyCode, "", false));
            if (validateResult.ErrorCode != (int)EErrorCodes.NO_ERROR)
            {
                var error = new SecureClientCore.Sync.InfoObjects.CSyncError(validateResult.ErrorCode, validateResult.ErrorMessage, KeyCode);
                m_errors.Add(error);
                return false;
            }

            var stateNode = validateResult.Result.SelectSingleNode(@"//state");
            if (stateNode == null)
            {
                var error = new SecureClientCore.Sync.InfoObjects.CSyncError(-1, "UploadExamJob::ValidateStructureXml: Value of the state node was not found", KeyCode);
                m_errors.Add(error);
                return false;
            }
            m_candidateToken = stateNode.InnerText;
            return true;
        }

        private bool ValidateCandidateToken()
        {
            var validateCandidateTokenResult = m_dataAccess.ValidateKeyCode(KeyCode);
            if (validateCandidateTokenResult.Rows.Count == 0)
            {
                var error = new SecureClientCore.Sync.InfoObjects.CSyncError(-1, "UploadExamJob::ValidateCandidateToken: No local data was found for the keycode", KeyCode);
                m_errors.Add(error);
                return false;
            }

            var tokenValue = validateCandidateTokenResult.Rows[0]["ReturnData"].ToString();
            var dataRow = validateCandidateTokenResult.Rows[0]["StructureData"].ToString();
            m_structureXml = new XmlDocument();
            m_structureXml.LoadXml(m_encryptor.Decrypt(tokenValue, ENCRYPTION_PASSWORD_FOR_LOCAL_DATA, true));
            var examInstanceIdXmlDocument = new XmlDocument();
            examInstanceIdXmlDocument.LoadXml(dataRow);
            int.TryParse(examInstanceIdXmlDocument.SelectSingleNode(@"/details/ExamInstanceID").InnerText, out ExamInstanceId);
            return true;
        }

        private bool ValidateExamInstanceId()
        {
            try
            {
                var examInstanceIdNodeList = m_structureXml.SelectSingleNode("data/examInstanceId");
                var examInstanceId = -1;
                int.TryParse(examInstanceIdNodeList.InnerText, out examInstanceId);
                var examInstanceIdNode = m_structureXml.SelectSingleNode("data/identity/state/examInstanceId");
                if (examInstanceIdNode == null)
                {
                    var error = new SecureClientCore.Sync.InfoObjects.CSyncError((int)EErrorCodes.NOT_APPLICABLE, "UploadExamJob::ValidateStructureXml: Value of exam instance id node was not found", KeyCode);
                    m_errors.Add(error);
                    return false;
                }

                var nullAtrribute = examInstanceIdNode.Attributes["nil"];
                if (nullAtrribute == null)
                {
                    return true;
                }
                if (nullAtrribute.Value == "false")
                {
                    return true;
                }

                int examDurationInMinutes;
                int.TryParse(m_structureXml.SelectSingleNode("data/identity/state/examDurationInMinutes").InnerText, out examDurationInMinutes);

                if (examDurationInMinutes == -1)
                {
                    var minutesError = new SecureClientCore.Sync.InfoObjects.CSyncError((int)EErrorCodes.ERROR_NO_EXAM_DURATION_WITH_EXPECTED_EXAM_END_TIME, "ERROR_NO_EXAM_DURATION_WITH_EXPECTED_EXAM_END_TIME", KeyCode);
                    m_errors.Add(minutesError);
                }
                var minutesProperty = m_structureXml.SelectSingleNode("data/identity/state/timing/maxsessionTime").InnerText;
                var result = new CResult(m_serviceFactory.GetInvigilateService(KeyCode).ModifyDurationForExamInstance(m_candidateToken, ExamInstanceId, examDurationInMinutes, minutesProperty, examInstanceId));
                if (result.ErrorCode != (int)EErrorCodes.NO_ERROR)
                {
                    var resultError = new SecureClientCore.Sync.InfoObjects.CSyncError(result.ErrorCode, result.ErrorMessage, KeyCode);
                    m_errors.Add(resultError);
                    return false;
                }

                nullAtrribute.Value = "false";
                lock (m_dataAccess.StructureLock)
                {
                    m_dataAccess.UpdateStructureXml(KeyCode, m_encryptor.Encrypt(m_structureXml.OuterXml, ENCRYPTION_PASSWORD_FOR_LOCAL_DATA, true));
                }
                return true;
            }
            catch (Exception exception)
            {
                SecureClientCore.Logging.Logger.GetInstance().LogException(exception, "UploadExamJob::ValidateStructureXml: The exam instance ID is not available", "SecureClientCore", 239);

                var updateExamInstanceIdError = new SecureClientCore.Sync.InfoObjects.CSyncError((int)EErrorCodes.METHOD_FAIL_ERROR, exception.Message, KeyCode, exception);
                m_errors.Add(updateExamInstanceIdError);
            }

            return false;
        }

        private void UpdateUserNavigationAndItemsResponseNodes()
        {
            var xmlDoc = XDocument.Parse(m_structureXml.OuterXml);
            var navigationItems = m_structureXml.SelectNodes(@"//item")
                .Cast<XmlNode>().Where(x => x.ParentNode.Name != "section");
            var navigationItemsList = navigationItems.ToList();

            m_navigationItemsSb = new StringBuilder();
            m_itemsResponseSb = new StringBuilder();
            ProcessNavigationItems(navigationItemsList);

            var mediaNode = GetExamNode(m_structureXml, "data/streamedContent/media",
                "UploadExamJob::UpdateUserNavigationAndItemsResponseNodes media node was not found", 850);
            if (mediaNode == null)
            {
                //error raised inside GetExamNode
                return;
            }
            var sectionIndex = GetExamNode(mediaNode, @"attribute::currentSection",
                "UploadExamJob::UpdateUserNavigationAndItemsResponseNodes current section attribute was not found", 850).Value;
            if (sectionIndex == null)
            {
                return;
            }
            var sectionNode = GetExamNode(mediaNode, $"//sections/section[position() = {sectionIndex} + 1]",
                "UploadExamJob::UpdateUserNavigationAndItemsResponseNodes section node was not found", 850);
            if (sectionNode == null)
            {
                //error raised inside GetExamNode
                return;
            }
            var itemIndex = GetExamNode(sectionNode, @"attribute::currentItem",
                "UploadExamJob::UpdateUserNavigationAndItemsResponseNodes current item attribute was not found", 850).Value;
            if (itemIndex == null)
            {
                return;
            }
            var streamedContentNode = GetExamNode(mediaNode, @"streamedContent",
                "UploadExamJob::UpdateUserNavigationAndItemsResponseNodes streamed content node was not found", 850);
            if (streamedContentNode == null)
            {
                //error raised inside GetExamNode
                return;
            }

            var userNavWebRequestSb = new StringBuilder();
            userNavWebRequestSb.AppendFormat(USER_NAV_WEB_REQUEST_STRING_FORMAT, streamedContentNode.OuterXml, sectionIndex, itemIndex, this.m_navigationItemsSb, this.m_itemsResponseSb);
            var encryptedPayload = m_encryptor.Encrypt(userNavWebRequestSb.ToString(),ENCRYPTION_PASSWORD_FOR_LOCAL_DATA, true);

            UploadExamJobState();
            var saltedString = ExamInstanceId.ToString() + encryptedPayload;
            var uploadSalt = m_helperMethods.HashStringUTF8(saltedString, SALT);

            var platformInformationRetriever = new SecureClientCore.Utility.CClientInformation();
            var platformInformation = platformInformationRetriever.ClientInformation;


            var sectionStates = xmlDoc.Descendants("item").Where(x => x.Attribute("state") != null && x.Attribute("state").Value != string.Empty);
            foreach (var sectionState in sectionStates)
            {
                var sectionStateXml = sectionState.Attribute("state").Value;
                var sectionIndexOrdinal = int.Parse(sectionState.Attribute("resultIndex").Value);
                var sectionEncryptedStateXml = m_encryptor.Encrypt(sectionStateXml,ENCRYPTION_PASSWORD_FOR_LOCAL_DATA, true);
                m_assessmentService.SubmitSectionOutcome(m_candidateToken, ExamInstanceId, sectionIndexOrdinal, sectionEncryptedStateXml, uploadSalt);
            }

            var attachedDocuments = string.Empty;

            var result = new CResult(m_assessmentService.SetExamUserNavigationAndItemResponsesForSecureClientAdmin(m_candidateToken, m_candidateToken, ExamInstanceId, encryptedPayload, uploadSalt, platformInformation, m_attachedDocumentStructureXml, m_attachedDocuments, m_attachedDocumentsFilter, ref attachedDocuments));
            if (result.ErrorCode != (int)EErrorCodes.NO_ERROR)
            {
                var error = new SecureClientCore.Sync.InfoObjects.CSyncError(result.ErrorCode, result.ErrorMessage, KeyCode);
                m_errors.Add(error);
                return;
            }

            try
            {
                var attachedDocumentsXml = new XmlDocument();
                attachedDocumentsXml.LoadXml(attachedDocuments);
                foreach (XmlNode xmlNode in attachedDocumentsXml.SelectNodes(@"/details/DocumentDetails/details"))
                {
                    var fileID = int.Parse(xmlNode.InnerText);
                    var documentCentralID = int.Parse(xmlNode.Attributes["CentralId"].Value);
                    SetUploadedDocumentState(ExamInstanceId, fileID, documentCentralID);
                    if (xmlNode.Attributes["filePartsIds"] != null)
                    {
                        // this document was chunked, accordingly we have to mark all the chunks as uploaded
                        if (!string.IsNullOrWhiteSpace(xmlNode.Attributes["filePartsIds"].Value))
                        {
                            var fileChunkdIdsString = xmlNode.Attributes["filePartsIds"].Value;
                            var chunkStringsArray = fileChunkdIdsString.Split(';');
                            for (int fileChunkIds = 0; fileChunkIds < chunkStringsArray.Length; fileChunkIds++)
                            {
                                var fileChunkString = chunkStringsArray[fileChunkIds];
                                var chunkId = 0;
                                if (int.TryParse(fileChunkString, out chunkId))
                                {
                                    var setChunkUiploadStateResult = SetUploadedAudioChunkState(chunkId);
                                }
                            }
                        }
                    }
                }

                m_dataAccess.RemoveAudioChunksByKeycode(KeyCode);
            }
            catch (Exception e)
            {
                SecureClientCore.Logging.Logger.GetInstance().LogException(e, "Marking uploaded chunks failed", "", 957);
            }


            var byodEnabled = ByodEnabled;
            if (byodEnabled)
            {
                m_dataAccess.DeleteExamItems(KeyCode, new string[0]);
            }
            m_dataAccess.SetExamDeletionDate(KeyCode);
        }

        private void UploadExamJobState()
        {
            byte[] attachedDocuments = null;
            var attachedDocumentStructureXml = CheckAttachedDocuments(ref attachedDocuments);
            m_attachedDocumentStructureXml = attachedDocumentStructureXml;
            m_attachedDocuments = attachedDocuments;
        }

        private void ProcessNavigationItems(List<XmlNode> navigationItemsList)
        {
            foreach (var navigationItemNode in navigationItemsList)
            {
                var itemAttributesOfItemNode = FillNavigationItemAttributesOfItemNode(navigationItemNode);
                if (itemAttributesOfItemNode == null)
                {
                    return;
                }

                var navigationStringBuilder = new StringBuilder();
                var navigationStringFormat = ITEM_NAV_STRING_FORMAT;

                navigationStringBuilder.AppendFormat(navigationStringFormat, 
                    itemAttributesOfItemNode.ItemIdString, 
                    itemAttributesOfItemNode.UserAttemptedString, 
                    itemAttributesOfItemNode.ViewingTimeString, 
                    itemAttributesOfItemNode.UserMarkString, 
                    itemAttributesOfItemNode.FlaggedString, 
                    itemAttributesOfItemNode.MediaPlaysString, 
                    itemAttributesOfItemNode.SessionIndexString, 
                    itemAttributesOfItemNode.CallIndexString);
                m_navigationItemsSb.AppendFormat(navigationStringBuilder.ToString(), new object[0]);

                var navigationData = navigationItemNode.SelectSingleNode("./data");
                if (navigationData == null)
                {
                    var error = new SecureClientCore.Sync.InfoObjects.CSyncError((int)EErrorCodes.EXAM_PROCESSING_ERROR, "Unable to find item data node for one of the exam items", KeyCode);
                    SecureClientCore.Logging.Logger.GetInstance().LogCriticalError($"Error code: {EErrorCodes.EXAM_PROCESSING_ERROR} for {KeyCode}\nFor structure:\n{navigationItemNode.OuterXml}", "UploadExamJob::UpdateUserNavigationAndItemsResponseNodes", "SecureClientCore", 958);
                    m_errors.Add(error);
                    break;
                }

                var responseNode = navigationItemNode.SelectSingleNode("./response");
                var responseXml = string.Empty;
                if (responseNode != null)
                {
                    responseXml = responseNode.OuterXml;
                }

                var responseStringBuilder = new StringBuilder();
                responseStringBuilder.AppendFormat(ITEM_RESPONSE_NODE_STRING_FORMAT,
                    itemAttributesOfItemNode.ItemIdString,
                    itemAttributesOfItemNode.ItemVersionString,
                    navigationData.OuterXml,
                    responseXml);
                m_itemsResponseSb.Append(responseStringBuilder);
            }
        }

        private CItemAttributesOfItemNode FillNavigationItemAttributesOfItemNode(XmlNode navigationNode)
        {
            var returnValue = new CItemAttributesOfItemNode();

            var itemIdNode = GetExamNode(navigationNode, @"attribute::id", "Line 539");
            if (itemIdNode == null)
            {
                return null;
            }
            returnValue.ItemIdString = itemIdNode.Value;

            var userAttemptedNode = GetExamNode(navigationNode, @"attribute::userAttempted", "Line 546");
            if (userAttemptedNode == null)
            {
                return null;
            }
            returnValue.UserAttemptedString = userAttemptedNode.Value;

            var viewingTimeNode = GetExamNode(navigationNode, @"attribute::viewingTime", "Line 553");
            if (viewingTimeNode == null)
            {
                return null;
            }
            returnValue.ViewingTimeString = viewingTimeNode.Value;

            var userMarkNode = GetExamNode(navigationNode, @"attribute::userMark", "Line 560");
            if (userMarkNode == null)
            {
                return null;
            }
            returnValue.UserMarkString = userMarkNode.Value;

            var flaggedNode = GetExamNode(navigationNode, @"attribute::flagged", "Line 567");
            if (flaggedNode == null)
            {
                return null;
            }
            returnValue.FlaggedString = flaggedNode.Value;

            var versionNode = navigationNode.SelectSingleNode(@"attribute::version");

            returnValue.ItemVersionString = "";
            if (versionNode != null)
            {
                returnValue.ItemVersionString = versionNode.Value;
            }

            returnValue.MediaPlaysString = "";
            var mediaPlaysNode = navigationNode.SelectSingleNode(@"attribute::mediaPlays");
            if (mediaPlaysNode != null)
            {
                returnValue.MediaPlaysString = mediaPlaysNode.Value;
            }

            returnValue.SessionIndexString = "";
            var sessionIndexNode = navigationNode.SelectSingleNode(@"attribute::sessionIndex");
            if (sessionIndexNode != null)
            {
                returnValue.SessionIndexString = sessionIndexNode.Value;
            }

            returnValue.CallIndexString = "";
            var callIndexNode = navigationNode.SelectSingleNode(@"attribute::callIndex");
            if (callIndexNode != null)
            {
                returnValue.CallIndexString = callIndexNode.Value;
            }
            
            return returnValue;
        }

        private XmlNode GetExamNode(XmlNode xmlNode, string xpath, string errorString, int errorCode = 850)
        {
            var returnNode = xmlNode.SelectSingleNode(xpath);
            if (returnNode != null)
            {
                return returnNode;
            }

            var error = new SecureClientCore.Sync.InfoObjects.CSyncError(errorCode, errorString, KeyCode);
            m_errors.Add(error);
            return null;
        } 

        private string SetUploadedDocumentState(int examInstanceId, int id, int centralDocumentId)
        {
            var returnValueAsXml = "";
            try
            {
                int value;
                m_dataAccess.GetDocumentCentralId(id, examInstanceId, out value);
                
                if (value > 0)
                {
                    SecureClientCore.Logging.Logger.GetInstance().LogCriticalError(string.Format("SetUploadedDocumentState: ExamInstanceId = {0}, Id = {1}, local CentralDocumentId = {2}, CentralDocumentId = {3}.", examInstanceId, id, value, centralDocumentId), "SetUploadedDocumentState", "SecureClientCore", 481);
                    centralDocumentId = value;
                }

                returnValueAsXml = m_dataAccess.SetUploadedDocumentState(examInstanceId, id, centralDocumentId);
                returnValueAsXml = (returnValueAsXml == "0") 
                    ? m_helperMethods.BuildSuccessfulResult("<systemErrorData/>") 
                    : m_helperMethods.BuildFullReturn("<systemErrorData/>", 1);
            }
            catch (Exception e)
            {
                SecureClientCore.Logging.Logger.GetInstance().LogException(e, "SetUploadedDocumentState", "SecureClientCore", 959);
                returnValueAsXml = m_helperMethods.BuildFullReturn("<systemErrorData/>", 3);
            }
            return returnValueAsXml;
        }

        public string SetUploadedAudioChunkState(int id)
        {
            var returnValueAsXml = string.Empty;
            try
            {
                returnValueAsXml = m_dataAccess.SetUploadedAudioChunkState(id, -1);
                returnValueAsXml = (returnValueAsXml == "0") ? m_helperMethods.BuildSuccessfulResult("<systemErrorData/>") : m_helperMethods.BuildFullReturn("<systemErrorData/>", 1);

            }
            catch (Exception exception)
            {
                SecureClientCore.Logging.Logger.GetInstance().LogException(exception, "SetUploadedAudioChunkState failed", "SetUploadedAudioChunkState", 960);
                returnValueAsXml = m_helperMethods.BuildFullReturn("<systemErrorData/>", 3);
            }
            return returnValueAsXml;
        }

        private string CheckAttachedDocuments(ref byte[] attachedDocuments)
        {
            SecureClientCore.Model.UploadDocument.UploadDocumentsCollection uploadDocumentsCollection = GetAttachedDocuments(ExamInstanceId);
            m_attachedDocumentsFilter = uploadDocumentsCollection.Filter;
            attachedDocuments = null;
            return ZipAttachedDocuments(uploadDocumentsCollection, ref attachedDocuments);
        }

        private SecureClientCore.Model.UploadDocument.UploadDocumentsCollection GetAttachedDocuments(int examInstanceId)
        {
            System.Data.DataSet ds1 = null;
            System.Data.DataSet ds2 = null;

            try
            {
                m_dataAccess.GetAllDocumentsForUploadingAndSetSyncingState(examInstanceId, out ds1);
                m_dataAccess.GetAllDataChunksForUploadingByExamSessionId(examInstanceId, out ds2);
                var structureReader = ds1.CreateDataReader();
                try
                {
                    var chunkReader = ds2.CreateDataReader();
                    try
                    {
                        return new SecureClientCore.Model.UploadDocument.UploadDocumentsCollection(structureReader, chunkReader);
                    }
                    finally
                    {
                        chunkReader?.Dispose();
                    }
                }
                finally
                {
                    structureReader?.Dispose();
                }
            }
            finally
            {
                ds1?.Dispose();
                ds2?.Dispose();
            }
        }

        private string ZipAttachedDocuments(SecureClientCore.Model.UploadDocument.UploadDocumentsCollection uploadDocumentsCollection, ref byte[] fileStreamBuffer)
        {
            var xml = string.Empty;
            try
            {
                fileStreamBuffer = null;

                var fastZip = new ICSharpCode.SharpZipLib.Zip.FastZip();

                var uploadDocuments = uploadDocumentsCollection.UploadedDocuments;
                var filter = uploadDocumentsCollection.Filter;

                var documentAttachmentXmlSb = new StringBuilder();
                documentAttachmentXmlSb.Append("<attachedDocuments>");
                documentAttachmentXmlSb.Append("<documents>");

                var folderToZip = System.IO.Path.Combine(ConstantsFactory.GetConstants().LOCAL_UPLOADED_DOCUMENTS_CACHE_PATH, @"Secure");
                if (!System.IO.Directory.Exists(folderToZip))
                {
                    System.IO.Directory.CreateDirectory(folderToZip);
                }
                foreach (var uploadDocument in uploadDocuments)
                {
                    documentAttachmentXmlSb.Append("<document state=\"active\">");

                    if (uploadDocument.DocumentState.Equals("NotSynced", StringComparison.OrdinalIgnoreCase))
                    {
                        var documentDetailsXml = SecureClientCore.Utility.UploadDocument.CUploadDocumentSerializationHelper.SerializeUploadDocument(uploadDocument);
                        documentAttachmentXmlSb.Append(documentDetailsXml);
                        if (uploadDocument.Document != null)
                        {
                            System.IO.File.WriteAllBytes(System.IO.Path.Combine(folderToZip, uploadDocument.FileNameForZip), uploadDocument.Document);
                        }
                        var uploadChunks = uploadDocument.Chunks;
                        for (var i = 0; i < uploadChunks.Length; i++)
                        {
                            var chunkFile = uploadChunks[i];
                            var chunkFileName = SecureClientCore.Utility.UploadDocument.CUploadChunkFileNameHelper.GetFilename(uploadDocument.FileNameForZip, chunkFile.ChunkId);
                            var contentBytes = chunkFile.Content;
                            System.IO.File.WriteAllText(System.IO.Path.Combine(folderToZip, chunkFileName), contentBytes);
                        }
                    }
                    documentAttachmentXmlSb.Append("</document>");
                }
                documentAttachmentXmlSb.Append("</documents>");
                fastZip.Password = ENCRYPTION_PASSWORD_FOR_LOCAL_DATA;

                var tempFileNameToZip = System.IO.Path.Combine(ConstantsFactory.GetConstants().LOCAL_UPLOADED_DOCUMENTS_CACHE_PATH,
                "securefiles.nfz");
                fastZip.CreateZip(tempFileNameToZip, folderToZip, true, filter);

                if (System.IO.Directory.Exists(folderToZip))
                {
                    var currentFolder = new System.IO.DirectoryInfo(folderToZip);
                    var fileInfos = currentFolder.GetFiles();
                    for (var i = 0; i < fileInfos.Length; i++)
                    {
                        fileInfos[i].Delete();
                    }
                }

                fileStreamBuffer = System.IO.File.ReadAllBytes(tempFileNameToZip);

                if (System.IO.File.Exists(tempFileNameToZip))
                {
                    System.IO.File.Delete(tempFileNameToZip);
                }

                documentAttachmentXmlSb.Append("</attachedDocuments>");
                xml = documentAttachmentXmlSb.ToString();
            }

            catch (Exception e)
            {
                SecureClientCore.Logging.Logger.GetInstance().LogException(e, "ZipAttachedDocuments is having an erroe", "ZipAttachedDocuments", 961);
                xml = string.Empty;
                throw;
            }
            return xml;
        }

        private void FinaliseUploadingExamDataProcess()
        {
            var resetExamState = false;
            foreach (var syncError in Errors)
            {
                SecureClientCore.Logging.Logger.GetInstance().LogCriticalError(string.Format("Sync error for keycode {0}: error code {1}, message {2}", syncError.KeyCode, syncError.ErrorCode, syncError.Message), "FinaliseUploadingExamDataProcess", "SecureClientCore", 822);
                if (syncError.RealException != null)
                {
                    if (syncError.RealException is System.Net.WebException)
                    {
                        continue;
                    }
                    var coreException = syncError.RealException as CCoreException;
                    if (coreException != null &&
                        (coreException.ErrorCode == (int)EErrorCodes.SERVICE_UNAVAILABLE ||
                        coreException.ErrorCode == (int)EErrorCodes.REQUEST_TIMED_OUT))
                    {
                        continue;
                    }
                    resetExamState = true;
                    continue;
                }
                if (syncError.ErrorCode == (int)EErrorCodes.NO_INTERNET_CONNECTION ||
                    syncError.ErrorCode == (int)EErrorCodes.NO_CONNECTION)
                {
                    continue;
                }
                resetExamState = true;
            }
            if (resetExamState)
            {
                m_dataAccess.SetExamState(KeyCode, (int)SecureClientCore.Utility.EExamStates.Exam_Ready);
            }
        }

        private bool UploadFlowEvents()
        {
            string xmlFragmentResult = string.Empty;
            var result = false;
            try
            {
                var secureClientLogsXml = new StringBuilder();
                var logsTable = m_dataAccess.GetAllEntriesDirty();
                var entriesCount = logsTable.Rows.Count;
                if (entriesCount == 0)
                {
                    result = true;
                    return result;
                }
                xmlFragmentResult = MapLogsTableToSecureClientXml(secureClientLogsXml, logsTable, ref xmlFragmentResult);
                var uploadedLogsResultXml = m_assessmentService.SyncSecureClientLogsWithSecureAssessCentral(m_candidateToken, secureClientLogsXml.ToString());
                XmlDocument resultXmlDoc = new XmlDocument();
                if (uploadedLogsResultXml != null)
                {
                    resultXmlDoc.LoadXml(uploadedLogsResultXml);
                }

                if (resultXmlDoc.SelectSingleNode("//SecureClientLogs") == null)
                {
                    SecureClientCore.Logging.Logger.GetInstance().LogCriticalError(resultXmlDoc.ToString(), "UploadFlowEvents failed", "SecureClientCore", 828);
                    var error = new SecureClientCore.Sync.InfoObjects.CSyncError((int)EErrorCodes.NO_CONNECTION, "UploadFlowEvents failed", KeyCode);
                    m_errors.Add(error);
                    result = false;
                    return result;
                }
                m_dataAccess.MarkEntriesAsNotDirty(xmlFragmentResult);
                m_dataAccess.ClearAllNotDirtyEntries(xmlFragmentResult);
                result = true;
                return result;
            }
            catch (Exception exception)
            {
                SecureClientCore.Logging.Logger.GetInstance().LogCriticalError(exception.Message, "UploadFlowEvents failed", "SecureClientCore", 262);
                var error = new SecureClientCore.Sync.InfoObjects.CSyncError((int)EErrorCodes.NO_CONNECTION, "UploadFlowEvents failed", KeyCode, exception);
                m_errors.Add(error);
            }
            return false;
        }

        private static string MapLogsTableToSecureClientXml(StringBuilder secureClientLogsXml, System.Data.DataTable logsTable, ref string xmlFragmentResult)
        {
            int entryId = 0;
            secureClientLogsXml.AppendFormat(@"<workFlow>");
            foreach (System.Data.DataRow entryRow in logsTable.Rows)
            {
                entryId = int.Parse(entryRow["ID"].ToString());
                xmlFragmentResult = xmlFragmentResult + entryId.ToString() + ",";
                secureClientLogsXml.AppendFormat(@"<event id=""{0}""", entryId);
                secureClientLogsXml.AppendFormat(@" sessionIndex=""{0}""", int.Parse(entryRow["SessionIndex"].ToString()));
                secureClientLogsXml.AppendFormat(@" type=""{0}""", entryRow["FlowEventType"].ToString());
                secureClientLogsXml.AppendFormat(@" taskNumber=""{0}""", int.Parse(entryRow["TaskNumber"].ToString()));
                secureClientLogsXml.AppendFormat(@" version=""{0}""", entryRow["Version"].ToString());
                var flowEventTimeLocalUTCString = Convert.ToDateTime(entryRow["FlowEventTimeLocalUTC"].ToString()).ToString("o");
                secureClientLogsXml.AppendFormat(@" timeStampLocalUTC=""{0}""", flowEventTimeLocalUTCString);
                secureClientLogsXml.AppendFormat(@"/>");
            }
            secureClientLogsXml.AppendFormat(@"</workFlow>");
            xmlFragmentResult = xmlFragmentResult.Substring(0, xmlFragmentResult.Length - 1) + @"</workFlow>";
            return xmlFragmentResult;
        }
        #endregion Private Methods
    }
}
