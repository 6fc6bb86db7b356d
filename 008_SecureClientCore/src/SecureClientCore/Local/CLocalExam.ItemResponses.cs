/*
 * Reads and updates a candidate's item responses for a locally run exam, using the structure XML
 * that m_data stores encrypted under m_keycode. SetExamUserNavigationAndItemResponses parses
 * incoming response arguments and merges navigation, item response and volume timing data into a
 * fresh copy of the structure. It can also append a process monitor record, and it then
 * re-encrypts and stores the structure under StructureLock before logging the sync. The read paths
 * reload the decrypted structure into the cached StructureXDocument and pass it to the section
 * parser or to a UserResponseModel. GetItemResponse finds an item hook by id and version and
 * returns its title and message XML, encrypted when configured. GetItemAttributeData copies
 * per-item presentation values from an item node into out strings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;
using SecureClientCore.Data.FileStorage;
using SecureClientCore.Local.Enums;
using SecureClientCore.Local.ExternalAdaptiveRoom;
using SecureClientCore.Local.VdtdHelperToolXml;
using Surpass.BusinessLogic.QuestionPicker.Framework.Interfaces;
using Surpass.Common.Errors;
using Surpass.Common.Hashing;
using SecureClientCore.Core.Local.Mock;
using SecureClientCore.Service;
using SecureClientCore.Utility;
using Surpass.Common.Model.Exams.Results.Interfaces;
using Surpass.Common.Model.UserResponses;
using Surpass.Common.Model.UserResponses.Interfaces;
using Surpass.Common.Utility.Xml;
using ZALNOLIA.USB.Detector;

namespace SecureClientCore.Local
{

    using Enums;

    /// <summary>
    ///   Implementation of local exam
    /// </summary>
    public partial class CLocalExam : CLocalExamBase, ILocalExam, IDisposable
    {
        /// <summary>
        ///  Retrieves the flexcall response
        /// </summary>
        /// <param name="itemId">The id of the item that is represented by the anchor</param>
        /// <param name="itemVersion">The version of the item that is represented by the anchor</param>
        /// <param name="hash">The hash of the flexcall data</param>
        /// <returns></returns>
        public string GetItemResponse(string itemId, int itemVersion, string hash)
        {
            // Failures leave as CCoreException: XML parse errors and unexpected exceptions become
            // TEST_STRUCTURE_MALFORMED, while CCoreExceptions raised inside keep their own code
            // after logging.
            try
            {
                // The structure is decrypted and parsed again on every call instead of using
                // StructureXDocument, so it reflects whatever was last stored.
                var storedStructureXml = m_data.GetDecryptedStructureXml(m_keycode);
                var structureDoc = new XmlDocument();
                structureDoc.LoadXml(storedStructureXml);
                var structureNode = structureDoc.SelectSingleNode("teststructure");
                if (structureNode == null)
                {
                    throw new CCoreException(EErrorCodes.STRUCTURE_MALFORMED);
                }

                // The version is matched as text, so 3 becomes "3" and matches only
                // itemversion="3", not "03". A null itemId becomes an empty string and can match
                // only a hook whose itemid attribute is empty.
                var itemRef = findItemHook(structureNode, itemId ?? string.Empty, itemVersion.ToString());
                if (itemRef == null)
                {
                    // No hook with this id and version is reported as ITEM_HASH_INVALID.
                    throw new CCoreException(EErrorCodes.ITEM_HASH_INVALID); 
                }

                var titleNode = itemRef.SelectSingleNode("title");
                var messageNode = itemRef.SelectSingleNode("message");

                // A message is only returned alongside a title; it is dropped when the hook has no
                // title.
                var messageXml = messageNode == null ? string.Empty : messageNode.OuterXml;

                var returnXml = string.Empty;

                // The title's outer XML keeps its own element and is wrapped again, so the result
                // looks like <title><title>…</title><message>…</message></title>. A hook without a
                // title yields an empty string.
                returnXml = titleNode == null ? string.Empty : "<title>" + titleNode.OuterXml + messageXml + "</title>";

                // When ENCRYPT_FLEX_CALLS is set, the empty result for a hook without a title is
                // encrypted too.
                if (m_constants.ENCRYPT_FLEX_CALLS)
                {
                    returnXml = m_standardEncryption.Encrypt(returnXml);
                }

                return returnXml;
            }
            catch (XmlException mue)
            {
                m_logger.LogCriticalError(mue.Message, LogConstants.CATEGORY_SECURE_CORE_LOCAL_EXAM, LogConstants.SUB_CATEGORY_GET_ITEM_RESPONSE, 739);
                throw new CCoreException(EErrorCodes.TEST_STRUCTURE_MALFORMED);
            }
            catch (CCoreException ex)
            {
                // CCoreExceptions such as STRUCTURE_MALFORMED or ITEM_HASH_INVALID reach this
                // handler before the general one, so their codes are not replaced.
                m_logger.LogException(ex, LogConstants.CATEGORY_SECURE_CORE_LOCAL_EXAM, LogConstants.SUB_CATEGORY_GET_ITEM_RESPONSE, 973);
                throw ex;
            }
            catch (Exception ex)
            {
                m_logger.LogCriticalError(ex.Message, LogConstants.CATEGORY_SECURE_CORE_LOCAL_EXAM, LogConstants.SUB_CATEGORY_GET_ITEM_RESPONSE, 974);
                throw new CCoreException(EErrorCodes.TEST_STRUCTURE_MALFORMED);
            }
        }

        /// <summary>
        /// Searches with an absolute path, so only item hooks directly under a top-level sectionref
        /// are examined and structureNode serves only to reach its document. It returns the first
        /// hook whose itemid and itemversion attributes both match with a case-sensitive ordinal
        /// comparison, or null. Hooks that lack either attribute are skipped.
        /// </summary>
        private static XmlNode findItemHook(XmlNode structureNode, string itemId, string itemVersion)
        {
            foreach (XmlNode hook in structureNode.SelectNodes("/teststructure/sectionref/itemhook"))
            {
                var idAttribute = hook.Attributes == null ? null : hook.Attributes["itemid"];
                var versionAttribute = hook.Attributes == null ? null : hook.Attributes["itemversion"];
                if (idAttribute != null && versionAttribute != null
                    && string.Equals(idAttribute.Value, itemId, StringComparison.Ordinal)
                    && string.Equals(versionAttribute.Value, itemVersion, StringComparison.Ordinal))
                {
                    return hook;
                }
            }
            return null;
        }

        /// <summary>
        ///  Method is called when the Candidate Closes an Item/Section with the next
        ///  candidate navigation data for the exam and item/section responses.
        /// </summary>
        /// <param name="responseArgs"> The response, sessionIndex, and callIndex arguments that describe the candidates bubbles marked, item responses, and navigation data. </param>
        /// <param name="processMonitorXml">  The process monitor xml </param>
        public void SetExamUserNavigationAndItemResponses(string responseArgs, string processMonitorXml)
        {
            // Despite its name, this holds the decrypted structure XML that the responses are
            // merged into. Because this check runs first, a missing structure fails even when
            // responseArgs is empty.
            var userNavigationLogMessage = m_data.GetDecryptedStructureXml(m_keycode);
            if (string.IsNullOrEmpty(userNavigationLogMessage))
            {
                throw new CCoreException(EErrorCodes.UNKNOWN_EXCEPTION);
            }

            if (string.IsNullOrEmpty(responseArgs))
            {
                return; // ignore empty responses which are valids (ie no item change) and may occur after a fetch exam.
            }

            // Malformed XML in responseArgs or in the stored structure throws XmlException
            // straight out of this method.
            var m_ResponseArgs = new XmlDocument();

            m_ResponseArgs.LoadXml(responseArgs);

            var m_UserNavigationXml = new XmlDocument();
            m_UserNavigationXml.LoadXml(userNavigationLogMessage);
                
            // These three steps modify m_UserNavigationXml in place and in this order. If
            // setVolumeData throws, nothing is stored, even though the earlier steps already
            // changed the in-memory document.
            setNavigationData(m_ResponseArgs, m_UserNavigationXml);
            setItemAndResponseData(m_ResponseArgs, m_UserNavigationXml);

            //Set VolumeData
            setVolumeData(m_ResponseArgs, m_UserNavigationXml);

            // The process monitor document is stored apart from the structure under the same
            // keycode. It is only updated when the check is forced and a non-empty record arrives,
            // and appendProcessMonitorNode merges the record in.
            if (m_constants.FORCE_RUNNING_PROCESSES_CHECK)
            {

                if (processMonitorXml != string.Empty)
                {
                    string getProcessMonitorXml;
                    m_data.GetProcessMonitorXml(m_keycode, out getProcessMonitorXml);
                    string pmxml = appendProcessMonitorNode(getProcessMonitorXml, processMonitorXml);
                    m_data.UpdateProcessMonitorXml(m_keycode, pmxml);
                }
            }

            // The merged document becomes the in-memory structure and is then saved encrypted with
            // the local-data password, holding StructureLock so the write does not interleave with
            // others using that lock. The cached StructureXDocument is not updated here; the
            // response getters reload it from storage.
            m_StructureXml = m_UserNavigationXml;
            lock (m_data.StructureLock)
            {
                m_data.UpdateStructureXml(m_keycode, m_Encryptor.Encrypt(m_UserNavigationXml.OuterXml, m_EncryptionPasswordForLocalData, true));
            }

            SetCandidateInteractionResponseInLogs(responseArgs, EFlashCommunicationTypes.Socket_comm, true);
            // The log event records whether the server was connected at this moment, meaning the
            // sync completed, or not, meaning it was queued.
            SetupServerMessageLogsEvent(CConnection.GetInstance().IsConnected ? LogConstants.FLASH_SYNC_COMPLETED_AND_SERVER_CONNECTED : LogConstants.FLASH_SYNC_ADDED_TO_QUEUE_AND_SERVER_NOT_CONNECTED, EExamLogEventTypeArgs.NEXT_ITEM_AUTO);
        }

        /// <summary>
        /// Evaluates the marking specification to determine the marking to be used.
        /// </summary>
        /// <param name="myStructureDoc">Complete structure xml document</param>
        /// <param name="ignoreHumanMarked"> </param>
        protected IExamResult getMarkedExamResult(XDocument myStructureDoc, bool ignoreHumanMarked)
        {
            // XPathSelectElement returns only the first top-level sectionref, so only that element
            // is passed on for marking.
            XElement xelement = myStructureDoc.XPathSelectElement("/teststructure/sectionref");

            // Unless human marking is ignored, the exam is rejected with CANNOT_SET_MARK_TYPE when
            // the first markingspecification anywhere in the document reads "examscore".
            if (!ignoreHumanMarked)
            {
                XElement markingSpecificationElement = myStructureDoc.Descendants("markingspecification").FirstOrDefault();
                if (markingSpecificationElement != null && markingSpecificationElement.Value == "examscore")
                {
                    throw new CCoreException(EErrorCodes.CANNOT_SET_MARK_TYPE);
                }
            }
            // The marking specification is read from a new document built around the sectionref.
            // MarkExam then receives the sectionref itself, with null for its two middle
            // arguments.
            var markingSpecification = m_ExamReader.GetMarkingSpecification(new XDocument(xelement));
            return m_examMarkerController.MarkExam(xelement, null, null, markingSpecification);
        }

        /// <summary>
        /// Anchors on Volume items still require volumeData is update so that Volume scores could be displayed
        /// when generating a scroes report for exam fails
        /// </summary>
        private void setVolumeData(XmlDocument oResponseArgs, XmlDocument c)
        {
            // Copies the current item's volume viewing times from the response into the volumedata
            // element that contains the volumesection. Responses without a current ITEMRESPONSE
            // leave the structure unchanged.
            try
            {
                XmlNode itemHook = null;

                itemHook = oResponseArgs.SelectSingleNode("RESPONSEARGS/CURRENTITEMRESPONSE/ITEMRESPONSE");

                if (itemHook == null)
                {
                    return;
                }

                // Any response carrying an ITEMRESPONSE fails unless the structure has this
                // volumesection path. Timings are written into its parent, not into the
                // volumesection itself.
                XmlNode dataNode = c.SelectSingleNode("teststructure/uscData/userItemRefData/teststructure/volumesection");

                if (dataNode == null)
                {
                    throw new CCoreException(EErrorCodes.STRUCTURE_MALFORMED);
                }
                var parentEssayVolumeDataNode = dataNode.ParentNode;
                var itemHookVolumeData = itemHook.SelectSingleNode("volumedata");

                // For example, volumeitemviewingtime text "45" becomes 45 and is written as "45"
                // into the stored child element. Blank text gives null and leaves the stored value
                // as it was. If volumedata or either child element is missing from the response,
                // an exception is thrown and handled by the catch below.
                var currentUserVolumeItemViewingTimeValue = GetVolumeElementValue(itemHookVolumeData.SelectSingleNode("volumeitemviewingtime").InnerText);
                SetVolumeElementValue(parentEssayVolumeDataNode, "volumeitemviewingtime", currentUserVolumeItemViewingTimeValue);


                var currentUserVolumeSectionViewingTimeValue = GetVolumeElementValue(itemHookVolumeData.SelectSingleNode("volumesectionviewingtime").InnerText);
                SetVolumeElementValue(parentEssayVolumeDataNode, "volumesectionviewingtime", currentUserVolumeSectionViewingTimeValue);
            }
            catch (Exception ex)
            {
                // Every failure in this method, including STRUCTURE_MALFORMED, is logged and then
                // surfaces as FAILED_WHILE_UPDATING_VOLUMEDATA.
                m_logger.LogCriticalError(ex.Message, CString.SETTING_VALUE_OF_VOLUMEDATA, CString.CATEGORY_FOR_SCORE_REPORTS, 977);
                throw new CCoreException(ex.InnerException, EErrorCodes.FAILED_WHILE_UPDATING_VOLUMEDATA);
            }
        }

        /// <summary>
        /// Null, empty or whitespace text returns null, which callers treat as "leave unchanged".
        /// Any other text goes through int.Parse, so text such as "4.5" or "abc" throws
        /// FormatException.
        /// </summary>
        private static int? GetVolumeElementValue(string volumeItemData)
        {
            if(string.IsNullOrWhiteSpace(volumeItemData)) {
                return null;
            }
            return int.Parse(volumeItemData);
        }

        /// <summary>
        /// Only overwrites an existing direct child with the given name and never creates one. A
        /// null value does nothing, and a value of 45 is written as "45".
        /// </summary>
        private static void SetVolumeElementValue(XmlNode volumeDataNode, string nodeName, decimal? value)
        {
            if (value != null)
            {
                XmlNode node = volumeDataNode.SelectSingleNode("./" + nodeName);
                if (node != null)
                {
                    node.InnerText = value.ToString();
                }
            }
        }

        /// <summary>
        /// If the section was not already retrieved, fetches the section from Structure.xml
        /// </summary>
        /// <param name="sectionId"> </param>
        public IExamSection GetExamSection(int sectionId)
        {
            // Parsed sections are cached by id for the lifetime of this object, so later calls
            // return the cached section even after the stored structure changes. The cache is
            // keyed by the parsed SectionId, so the final lookup depends on it equalling the
            // requested sectionId.
            if (!m_examSections.ContainsKey(sectionId))
            {
                if (StructureXDocument == null)
                    RefreshStructureXDocument();

                IExamSection examSection = m_examSectionParser.Parse(sectionId, StructureXDocument);
                m_examSections.Add(examSection.SectionId, examSection);
            }
            return m_examSections[sectionId];
        }

        /// <summary>
        /// Get all the candidate's responses regardless of section.
        /// </summary>
        /// <returns> A string populated with the serialized string containing all the candidate's responses </returns>
        public IItemResponse GetAllCandidateResponses()
        {
            // Reloads from storage so the model includes the responses that
            // SetExamUserNavigationAndItemResponses saved most recently.
            RefreshStructureXDocument();
            var userResponseModel = new UserResponseModel();
            ((IUserResponse)userResponseModel).ParseUserResponse(StructureXDocument);
            return userResponseModel;
        }
        
        private void RefreshStructureXDocument()
        {
            StructureXDocument = XDocument.Parse(m_data.GetDecryptedStructureXml(m_keycode));
        }

        /// <summary>
        /// Get a list of user responses from a section in the exam
        /// </summary>
        /// <param name="sectionId"> The unique id of the section that should be retieved. </param>
        /// <returns> A string populated with the serialized string containing a list of user responses based on values configured in the method signature. </returns>
        public IItemResponse GetCandidateResponses(int sectionId)
        {
            // Reloads the structure, then makes sure the section is parsed and cached; the
            // returned section itself is not used here.
            RefreshStructureXDocument();
            GetExamSection(sectionId);
            // The XDocument copy constructor makes a deep copy, so removing elements below does
            // not change the cached StructureXDocument.
            var myStructureDoc = new XDocument(StructureXDocument);
            // Keeps only item refs whose parentitem/sectionref sectionid equals sectionId; for
            // sectionId 2, sectionid="2" stays and every other item ref is removed. ToList
            // collects the matches before removal so the live Descendants query is not changed
            // while it is being enumerated. An item ref that lacks these elements or the attribute
            // throws.
            foreach (var element in myStructureDoc.Descendants("useritemrefdata").Elements("itemref").Where(e => (int)e.Element("parentitem").Element("sectionref").Attribute("sectionid") != sectionId).ToList())
            {
                element.Remove();
            }
            var userResponseModel = new UserResponseModel();
            ((IUserResponse)userResponseModel).ParseUserResponse(myStructureDoc);

            return userResponseModel;
        }

        #region Private Properties

        /// <summary>
        /// Encapsulates the _structureXDocument field. Contains the XDocument containing the structure xml and user 
        /// responses
        /// </summary>
        private XDocument StructureXDocument
        {
            // Loads the structure lazily on first read and keeps it until
            // RefreshStructureXDocument or the setter replaces it. An empty stored structure
            // throws a CCoreException instead of caching anything.
            get
            {
                if (m_structureXDocument != null)
                {
                    return m_structureXDocument;
                }

                var decryptedStructureXml = m_data.GetDecryptedStructureXml(m_keycode);

                if (!string.IsNullOrEmpty(decryptedStructureXml))
                {
                    m_structureXDocument = XDocument.Parse(decryptedStructureXml);
                }
                else
                {
                    throw new CCoreException("The structure xml has not been set");
                }

                return m_structureXDocument;
            }
            set { m_structureXDocument = value; }
        }

        #endregion

        /// <summary>
        /// Appends a non existing process monitor node to the current existing process monitor document.
        /// </summary>
        private string appendProcessMonitorNode(string a, string c)
        {
            XmlNode xmlNode;

            // Here a is the stored process monitor document and c is the new record. When nothing
            // is stored yet, a skeleton root with an empty processrecord element is used.
            if (a == string.Empty)
            {
                a = @"<xml xmlns='http://www.surpass.com/secureclient/processmonitor' 
xmlns:xs='http://www.w3.org/2001/XMLSchema'
xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance'
xsi:schemaLocation='http://www.surpass.com/secureclient/processmonitor procmonitorupdateressage.xsd'>
<processrecord xmlns='http://www.surpass.com/secureclient/processmonitor/exam'
xmlns:xs='http://www.w3.org/2001/XMLSchema'
xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance'
xsi:schemaLocation='http://www.surpass.com/secureclient/processmonitor/exam PsRecord.xsd'></processrecord>
</xml>";
            }

            var structureDoc = new XmlDocument();

            structureDoc.LoadXml(a);

            // An empty record leaves the document unchanged apart from re-serialisation, which
            // still returns the skeleton the first time.
            if (c != string.Empty)
            {

                var messageDoc = new XmlDocument();

                messageDoc.LoadXml(c);

                // local-name() is used so the match works despite the default namespaces declared
                // on both elements.
                var messageNode = structureDoc.SelectSingleNode("*[local-name()='xml']/*[local-name()='processrecord']");
                xmlNode = messageNode.LastChild;

                // Records are de-duplicated by timestamp against the last record only. If the last
                // record is stamped T1 and the incoming one is T1, its contents are overwritten;
                // if the incoming one is T2, it is appended. An older record with the same
                // timestamp still gets a new sibling, and a last record without a timestamp
                // attribute throws.
                if (xmlNode == null || xmlNode.Attributes["timestamp"].Value != messageDoc.DocumentElement.Attributes["timestamp"].Value)
                {
                    xmlNode = messageNode.AppendChild(structureDoc.ImportNode(messageDoc.DocumentElement, true));
                }
                else
                {
                    // Only the inner XML is replaced, so the existing element keeps its own
                    // attributes, including its timestamp.
                    xmlNode.InnerXml = messageDoc.DocumentElement.InnerXml;
                }
            }

            return structureDoc.OuterXml;
        }

        /// <summary>
        /// Attempted, viewingtime, usermark and flagged under useritempresentationdata, together
        /// with the itemid attribute, are required; any missing one is logged and throws
        /// INVALID_ITEMS_IN_GET_RESPONSE. Itemversion, mediaplays, sessionindex and callindex are
        /// optional. myUserCompletedString is set to "0" and is never read from the node.
        /// </summary>
        public virtual void GetItemAttributeData(XmlNode myItemNode, out string myItemIdString, out string myUserAttemptedString, out string myViewingTimeString, out string myUserMarkString, out string myFlaggedString, out string myItemVersionString, out string myUserCompletedString, out string myMediaPlaysString, out string sessionIndexString, out string callIndexString)
        {
            // These defaults are what the optional values return when their elements are absent.
            myItemIdString = "";
            myUserAttemptedString = "";
            myViewingTimeString = "";
            myUserMarkString = "";
            myFlaggedString = "";
            myItemVersionString = "";
            myUserCompletedString = "0";
            myMediaPlaysString = "";
            sessionIndexString = "";
            callIndexString = "";
            // All paths here are relative to the item node, so an item node taken from another
            // document layout still works as long as these children are present.
            XmlNode itemIdNode = myItemNode.SelectSingleNode("@itemid");
            if (itemIdNode == null)
            {
                m_logger.LogCriticalError("Item Id not found.", CLocalNativeGeneral.CATEGORY_FOR_LOCAL_EXAM_CORE, CLocalNativeGeneral.SUB_CATEGORY_FOR_GETTING_ITEM_ATTRIBUTES, 385);
                throw new CCoreException(EErrorCodes.INVALID_ITEMS_IN_GET_RESPONSE);
            }
            myItemIdString = itemIdNode.Value;

            XmlNode myUserAttemptedNode = myItemNode.SelectSingleNode("useritempresentationdata/attempted");
            if (myUserAttemptedNode == null)
            {
                m_logger.LogCriticalError("Item Node Attempted find.", CLocalNativeGeneral.CATEGORY_FOR_LOCAL_EXAM_CORE, CLocalNativeGeneral.SUB_CATEGORY_FOR_GETTING_ITEM_ATTRIBUTES, 979);
                throw new CCoreException(EErrorCodes.INVALID_ITEMS_IN_GET_RESPONSE);
            }
            myUserAttemptedString = myUserAttemptedNode.InnerText;

            XmlNode myViewingTimeNode = myItemNode.SelectSingleNode("useritempresentationdata/viewingtime");
            if (myViewingTimeNode == null)
            {
                m_logger.LogCriticalError("Item Node viewing time find.", CLocalNativeGeneral.CATEGORY_FOR_LOCAL_EXAM_CORE, CLocalNativeGeneral.SUB_CATEGORY_FOR_GETTING_ITEM_ATTRIBUTES, 980);
                throw new CCoreException(EErrorCodes.INVALID_ITEMS_IN_GET_RESPONSE);
            }
            myViewingTimeString = myViewingTimeNode.InnerText;

            XmlNode myUserMarkNode = myItemNode.SelectSingleNode("useritempresentationdata/usermark");
            if (myUserMarkNode == null)
            {
                m_logger.LogCriticalError("Item Node User Mark find.", CLocalNativeGeneral.CATEGORY_FOR_LOCAL_EXAM_CORE, CLocalNativeGeneral.SUB_CATEGORY_FOR_GETTING_ITEM_ATTRIBUTES, 981);
                throw new CCoreException(EErrorCodes.INVALID_ITEMS_IN_GET_RESPONSE);               
            }
            myUserMarkString = myUserMarkNode.InnerText;

            XmlNode myFlaggedNode = myItemNode.SelectSingleNode("useritempresentationdata/flagged");
            if (myFlaggedNode == null)
            {
                m_logger.LogCriticalError("Item Node Flagged find.", CLocalNativeGeneral.CATEGORY_FOR_LOCAL_EXAM_CORE, CLocalNativeGeneral.SUB_CATEGORY_FOR_GETTING_ITEM_ATTRIBUTES, 982);
                throw new CCoreException(EErrorCodes.INVALID_ITEMS_IN_GET_RESPONSE);
            }
            myFlaggedString = myFlaggedNode.InnerText;

            // An itemversion element that is present but empty gives the same empty string as a
            // missing one.
            XmlNode myItemVersionNode = myItemNode.SelectSingleNode("useritempresentationdata/itemversion");
            if (myItemVersionNode != null)
            {
                myItemVersionString = myItemVersionNode.InnerText;
            }

            XmlNode myMediaPlaysNode = myItemNode.SelectSingleNode("useritempresentationdata/mediaplays");
            if (myMediaPlaysNode != null)
            {
                myMediaPlaysString = myMediaPlaysNode.InnerText;
            }

            XmlNode mySessionIndexNode = myItemNode.SelectSingleNode("useritempresentationdata/sessionindex");
            if (mySessionIndexNode != null)
            {
                sessionIndexString = mySessionIndexNode.InnerText;
            }

            XmlNode myCallIndexNode = myItemNode.SelectSingleNode("useritempresentationdata/callindex");
            if (myCallIndexNode != null)
            {
                callIndexString = myCallIndexNode.InnerText;
            }
        }
    }
}
