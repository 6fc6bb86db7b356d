/*
 * Reads and updates the candidate responses, navigation data and process-monitor settings held in
 * the exam's encrypted structure XML, and exposes them to marking and response parsing. Each
 * operation starts from the decrypted structure returned by m_data for m_keycode.
 * SetExamUserNavigationAndItemResponses applies a client update to an XmlDocument copy, then
 * re-encrypts and stores it. The reading methods use a lazily parsed XDocument held in
 * m_structureXDocument. GetCandidateResponses and GetAllCandidateResponses re-parse it first, so
 * they see the latest stored responses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;
using Surpass.BusinessLogic.Marking.ExamMarking;
using Surpass.BusinessLogic.QuestionPicker.Framework.Interfaces;
using Surpass.Common.Model.UserResponses.Interfaces;

using Surpass.Common.Model.Exams.Results.Interfaces;

using SecureClientCore.Local.Enums;
using SecureClientCore.Sync;
using SecureClientCore.Utility;

using SecureClientCore.Sync.InfoObjects;
using SecureClientCore.Sync.JobRunner;
using Surpass.BusinessLogic.QuestionPicker.Branching.Utility;
using Surpass.Common.Model;
using Surpass.Common.Model.UserResponses;
using Surpass.ExternalAdaptive.ApiSdk.DataContracts.Simulation;

namespace SecureClientCore.Local
{
    public partial class CLocalExam : CLocalExamBase, ILocalExam, IDisposable
    {
        public string GetItemResponse(string itemId, int itemVersion, string hash)
        {
            try
            {
                // The structure is decrypted on every call rather than taken from a cache, so the
                // result reflects the most recently stored responses.
                string myStructureXml = m_data.GetDecryptedStructureXml(m_keycode);

                XmlDocument doc = new XmlDocument();
                doc.LoadXml(myStructureXml);
                XmlNode sections = doc.SelectSingleNode(CConstants.STRUCTURE_SECTIONS_XPATH);
                if (sections == null)
                    throw new CCoreException(EErrorCodes.DECRYPTED_STRUCTURE_XML_REQUIRED);

                // The item must match both id and version; a known id with another version is
                // reported the same way as an unknown id.
                XmlNode myItemNode = sections.SelectSingleNode(CConstants.STRUCTURE_SECTIONS_XPATH + @"/item" +
                                                               @"[@id='" + itemId +
                                                               @"' and @version='" + itemVersion.ToString() + @"']");
                if (myItemNode == null)
                    throw new CCoreException(EErrorCodes.INVALID_ITEMID_OR_INVALID_ITEMVERSION_FOR_SIMULATION);

                XmlNode candidateResponse = myItemNode.SelectSingleNode(@"CandidateResponse");
                XmlNode interimCandidateResponse = myItemNode.SelectSingleNode(@"InterimCandidateResponse");
                string interimCandidateResponseXml = (interimCandidateResponse == null) ?
                    string.Empty : interimCandidateResponse.OuterXml;

                // Example: with a CandidateResponse and no InterimCandidateResponse the result is
                // InterimInputResource wrapping only the CandidateResponse outer XML. With no
                // CandidateResponse at all, a fixed placeholder InputResource is returned, even if
                // an interim response exists.
                string interimResponseXML = (candidateResponse == null) ?
                    @"<InputResource response='_InterimCandidateResponse_no_data' />" :
                    @"<InterimInputResource>" + candidateResponse.OuterXml + interimCandidateResponseXml + @"</InterimInputResource>";

                // When the flag is set, the caller receives only the encrypted form of the XML.
                if (m_constants.ENCRYPT_FLEX_CALLS)
                    interimResponseXML = m_standardEncryption.Encrypt(interimResponseXML);

                return interimResponseXML;
            }
            catch (XmlException xmlException)
            {
                // The catch order matters: XML parse failures and unexpected errors are logged and
                // mapped to one CCoreException code, while a CCoreException raised above is caught
                // before the general handler so its own error code reaches the caller.
                m_logger.LogCriticalError(xmlException.Message, "CLocalExam", ">GetItemResponse",
                    (int)EErrorCodes.ERROR_WHILE_RETRIEVING_ITEM_RESPONSE);
                throw new CCoreException(EErrorCodes.INVALID_XML_INPUT_PLEASE_CONTACT_ADMITTASTER);
            }
            catch (CCoreException myException)
            {
                m_logger.LogException(myException, "CLocalExam", ">GetItemResponse",
                    (int) EErrorCodes.CCORE_EXCEPTION_FOUND_ON_GET_ITEM_RESPONSE);
                throw myException;
            }
            catch (System.Exception exception)
            {
                m_logger.LogCriticalError(exception.Message, "CLocalExam", ">GetItemResponse",
                    (int) EErrorCodes.EXCEPTION_ERROR_OCCURED_ON_GETITEM);
                throw new CCoreException(EErrorCodes.INVALID_XML_INPUT_PLEASE_CONTACT_ADMITTASTER);
            }
        }

        public void SetExamUserNavigationAndItemResponses(string responseArgs,
            string processMonitorXml)
        {
            // An empty stored structure is an error even when there is nothing to apply, because
            // this check runs before the responseArgs check.
            string myStructureXml = m_data.GetDecryptedStructureXml(m_keycode);
            if (string.IsNullOrEmpty(myStructureXml))
                throw new CCoreException(EErrorCodes.ERROR_WHILE_UPDATING_ITEM_RESPONSE_INVALID_STRUCTURE);

            // An empty update leaves the stored structure, the logs and the process monitor
            // untouched.
            if (string.IsNullOrEmpty(responseArgs))
                return;

            XmlDocument updateResponseDoc = new XmlDocument();
            updateResponseDoc.LoadXml(responseArgs);

            XmlDocument modifiedStructureDocument = new XmlDocument();
            modifiedStructureDocument.LoadXml(myStructureXml);

            // All three updaters mutate the same in-memory document; nothing is persisted until
            // they have all succeeded, so an exception from any of them leaves the stored
            // structure unchanged.
            setUserNavigationData(updateResponseDoc, modifiedStructureDocument);
            setItemAndResponseData(updateResponseDoc, modifiedStructureDocument);
            SetPermittedProcesses(updateResponseDoc, modifiedStructureDocument);

            if (m_constants.FORCE_RUNNING_PROCESSES_CHECK)
            {
                // An empty processMonitorXml skips the merge, so the stored process monitor keeps
                // its previous content.
                if (processMonitorXml != string.Empty)
                {
                    string myProcessMonitorXml = string.Empty;
                    m_data.GetProcessMonitorXml(m_keycode, out myProcessMonitorXml);
                    string xmlDescribingProcessOnBlackList = findProcessOnBlackList(myProcessMonitorXml, processMonitorXml);
                    m_data.UpdateProcessMonitorXml(m_keycode, xmlDescribingProcessOnBlackList);
                }
            }
            // m_StructureXml is replaced before the encrypted write, and the lock serialises that
            // write with other users of StructureLock.
            m_StructureXml = modifiedStructureDocument;

            lock (m_data.StructureLock)
            {
                m_data.UpdateStructureXml(m_keycode,
                    m_Encryptor.Encrypt(modifiedStructureDocument.OuterXml, m_EncryptionPasswordForLocalData, true));
            }

            // Logging happens only after the structure has been stored, so a failed update
            // produces no interaction log entry.
            SetCandidateInteractionResponseInLogs(responseArgs, EFlashCommunicationTypes.FCT_AJAX, true);

            SetupServerMessageLogsEvent(CConnection.GetInstance().IsConnected ? 
            "Network available" : "Network unavailable", EExamLogEventTypeArgs.EELET_SIMULATION);
        }

        /// <summary>
        /// Marks the exam from its Exam root element. Unless ignoreHumanMarked is true, the first
        /// ExportSimulation element with value "1" blocks marking with an error. The marking
        /// specification is read from a new XDocument built around that element, not from the full
        /// structure document.
        /// </summary>
        protected IExamResult getMarkedExamResult(XDocument myStructureDoc, bool ignoreHumanMarked)
        {
            XElement examNode = myStructureDoc.XPathSelectElement(@"Exam");
            if (!ignoreHumanMarked)
            {
                XElement exportSimulationFlag = myStructureDoc.Descendants(@"ExportSimulation").FirstOrDefault();
                if (exportSimulationFlag?.Value == @"1")
                    throw new CCoreException(EErrorCodes.CANT_SUBMIT_EXAM_HAS_HUMAN_MARKED_ITEMS_AND_NOT_IGNORE);
            }

            var markingSpecification = m_ExamReader.GetMarkingSpecification(new XDocument(examNode));

            return m_examMarkerController.MarkExam(examNode, null, null, markingSpecification);
        }

        /// <summary>
        /// Copies the process limits from the update's PermittedProcesses element onto attributes
        /// of the parent of the structure's sections node. Any failure, including a missing
        /// ExamNode or NotExamNode child or a non-numeric value, is logged and reported as
        /// SETTING_PERMITTED_PROCESSES_FAIL.
        /// </summary>
        private void SetPermittedProcesses(XmlDocument updateResponseDoc, XmlDocument modifiedStructureDocument)
        {
            try
            {
                XmlNode setPermittedProcesses = updateResponseDoc.SelectSingleNode(@"//PermittedProcesses");
                if (setPermittedProcesses == null)
                    return;

                XmlNode sections = modifiedStructureDocument.SelectSingleNode(CConstants.STRUCTURE_SECTIONS_XPATH);
                if (sections == null)
                    throw new CCoreException(EErrorCodes.DECRYPTED_STRUCTURE_XML_REQUIRED);

                XmlNode setNotPermittedProcesses = sections.ParentNode;
                // The ExamNode value is written to the CommandsToKillMaxProcesses attribute, while
                // the NotExamNode value goes to an attribute with the same name.
                int? maxPermittedProcesses = getIntFromProcessField(setPermittedProcesses.SelectSingleNode(@"ExamNode").InnerText);
                UpdateProcessNode(setNotPermittedProcesses, @"CommandsToKillMaxProcesses", maxPermittedProcesses);
                int? maxNotPermittedProcesses = getIntFromProcessField(setPermittedProcesses.SelectSingleNode(@"NotExamNode").InnerText);
                UpdateProcessNode(setNotPermittedProcesses, @"NotExamNode", maxNotPermittedProcesses);
            }
            catch (System.Exception exception)
            {
                m_logger.LogCriticalError(exception.Message, "CLocalExam", ">SetExamUserNavigationAndItemResponses", (int)EErrorCodes.ERROR_WHILE_SETTING_PERMITTED_PROCESSES);
                throw new CCoreException(exception.InnerException, EErrorCodes.SETTING_PERMITTED_PROCESSES_FAIL);
            }
        }

        /// <summary>
        /// A blank or whitespace field yields null, which tells UpdateProcessNode to leave the
        /// attribute alone. Otherwise int.Parse applies, so "7" gives 7 and "abc" throws a
        /// FormatException.
        /// </summary>
        private static int? getIntFromProcessField(string processDescriptionString)
        {
            if (string.IsNullOrWhiteSpace(processDescriptionString))
                return null;

            return int.Parse(processDescriptionString);
        }

        /// <summary>
        /// The int? limits convert implicitly to decimal?, so 7 is written as "7". Only an
        /// attribute that already exists is updated; a missing attribute is not created.
        /// </summary>
        private static void UpdateProcessNode(XmlNode processSpecifiedNode, string attributeXpath, decimal? value)
        {
            if (value == null) return;
#pragma warning disable CA1307 // Specify StringComparison
            var newMaxProcesses = processSpecifiedNode.SelectSingleNode(@"@" + attributeXpath);
            if (newMaxProcesses != null)
                newMaxProcesses.InnerText = value.ToString();
#pragma warning restore CA1307 // Specify StringComparison
        }

        /// <summary>
        /// Sections are parsed once and cached in m_examSections. The final lookup relies on the
        /// parser returning a section whose SectionId equals the requested sectionId.
        /// </summary>
        public IExamSection GetExamSection(int sectionId)
        {
            if (!m_examSections.ContainsKey(sectionId))
            {
                if (StructureXDocument == null)
                {
                    EnsureStructureXDocumentIsSet();
                }
                var section = m_examSectionParser.Parse(sectionId, StructureXDocument);
                m_examSections.Add(section.SectionId, section);
            }
            return m_examSections[sectionId];
        }

        public IItemResponse GetAllCandidateResponses()
        {
            // The structure is re-parsed so responses saved since the last read are included.
            EnsureStructureXDocumentIsSet();
            var userResponseModel = new UserResponseModel();
            ((IUserResponse)userResponseModel).ParseUserResponse(StructureXDocument);
            return userResponseModel;
        }

        public IItemResponse GetCandidateResponses(int sectionId)
        {
            EnsureStructureXDocumentIsSet();
            // Called only so the section is parsed and cached; its return value is not needed
            // here.
            GetExamSection(sectionId);
            // Items are removed from a deep copy, so the cached StructureXDocument keeps every
            // section's items.
            var tempStructureXDocument = new XDocument(StructureXDocument);
            // Keeps only the items whose parent element's id matches the section. For example,
            // with sectionId 2, an item under a section with id "1" is removed. The parent of
            // every item must carry an id attribute.
            var nodesToRemove = tempStructureXDocument.Descendants(CConstants.STRUCTURE_ITEM_NODE)
                .Where(
                    element => element.Parent.Attribute("id").Value != sectionId.ToString());
            // ToList materialises the matches first, because removing elements while lazily
            // enumerating Descendants would disturb the enumeration.
            foreach (var nodeToRemove in nodesToRemove.ToList())
            {
                nodeToRemove.Remove();
            }
            var userResponseModel = new UserResponseModel();
            ((IUserResponse)userResponseModel).ParseUserResponse(tempStructureXDocument);
            return userResponseModel;
        }

        /// <summary>
        /// Always replaces the cached document with a fresh parse of the stored structure,
        /// discarding any earlier copy.
        /// </summary>
        private void EnsureStructureXDocumentIsSet()
        {
            StructureXDocument = XDocument.Parse(m_data.GetDecryptedStructureXml(m_keycode));
        }

        /// <summary>
        /// Parses the stored structure on first use and caches it. An empty stored structure raises
        /// "Invalid structure xml" instead of returning null.
        /// </summary>
        private XDocument StructureXDocument
        {
            get
            {
                if (m_structureXDocument != null) return m_structureXDocument;
                var structureXDocument = m_data.GetDecryptedStructureXml(m_keycode);
                if (string.IsNullOrEmpty(structureXDocument) == false)
                {
                    m_structureXDocument = XDocument.Parse(structureXDocument);
                    return m_structureXDocument;
                }
                throw new CCoreException("Invalid structure xml");
            }
            set { m_structureXDocument = value; }
        }

        /// <summary>
        /// Merges the reported blacklisted-process XML into the stored process monitor and returns
        /// the result serialised. An empty stored monitor starts from a skeleton with empty
        /// LastToClose and ProcessWindows elements. An empty report returns the stored or skeleton
        /// XML unchanged.
        /// </summary>
        private string findProcessOnBlackList(string processMonitorXml, string xmlDescribingProcessMatchingLastToCloseOnBlackList)
        {
            if (processMonitorXml == string.Empty)
                processMonitorXml = @"<ProcessMonitor><LastToClose></LastToClose><ProcessWindows></ProcessWindows></ProcessMonitor>";

            var detailOfBlackListedProcessDoc = new XmlDocument();
            var processMonitorDoc = new XmlDocument();

            processMonitorDoc.LoadXml(processMonitorXml);

            if (xmlDescribingProcessMatchingLastToCloseOnBlackList != string.Empty)
            {
                detailOfBlackListedProcessDoc.LoadXml(xmlDescribingProcessMatchingLastToCloseOnBlackList);
                XmlNode lastToCloseNode = processMonitorDoc.SelectSingleNode(@"//ProcessMonitor/LastToClose").LastChild;
                // Only the last LastToClose entry is compared. For example, given entries with ids
                // "a" and "b", a report with id "b" replaces the inner XML of "b", while a report
                // with id "a" is appended as a new entry. The last entry needs an id attribute.
                if (lastToCloseNode != null && lastToCloseNode.Attributes["id"].Value == detailOfBlackListedProcessDoc.DocumentElement.Attributes["id"].Value)
                    lastToCloseNode.InnerXml = detailOfBlackListedProcessDoc.DocumentElement.InnerXml;
                else lastToCloseNode = processMonitorDoc.SelectSingleNode(@"//ProcessMonitor/LastToClose").AppendChild(processMonitorDoc.ImportNode(detailOfBlackListedProcessDoc.DocumentElement, true));
            }

            return processMonitorDoc.OuterXml;
        }

        public virtual void GetItemAttributeData(XmlNode myItemNode,
            out string myItemIdString, out string myUserAttemptedString, out string myViewingTimeString,
            out string myUserMarkString, out string myFlaggedString, out string myItemVersionString, out string myUserCompletedString, out string myMediaPlaysString, out string sessionIndexString, out string callIndexString)
        {
            // Every out value starts empty, so the optional fields read below stay "" when their
            // nodes are absent. UserCompleted is always "Completed" because no node is read for
            // it.
            myItemIdString = "";
            myViewingTimeString = "";
            myUserAttemptedString = "";
            myFlaggedString = "";
            myUserMarkString = "";
            myItemVersionString = "";
            myUserCompletedString = "Completed";
            myMediaPlaysString = "";
            sessionIndexString = "";
            callIndexString = "";

            // The id, UserAttempted, AccruedFormViewingTime, Review/Score and Review/Flagged are
            // required. If any one is missing, the error is logged and an INVALID_STRUCTURE_XML
            // exception aborts the caller.
            XmlNode ItemId = myItemNode.SelectSingleNode(@"@id");
            if (ItemId == null)
            {
                m_logger.LogCriticalError("GetItemAttributeData> Aborting exam submission - No ItemId found in exam XML",
                    "CLocalExam", ">GetItemAttributeData",
                    (int)EErrorCodes.ERROR_WHILE_RETRIEVING_ITEM_ATTRIBUTES);
                throw new CCoreException(EErrorCodes.INVALID_STRUCTURE_XML);
            }

            myItemIdString = ItemId.Value;


            XmlNode myUserAttemptedNode = myItemNode.SelectSingleNode(@"UserAttempted");
            if (myUserAttemptedNode == null)
            {
                m_logger.LogCriticalError("GetItemAttributeData> Aborting exam submission - No myUserAttemptedNode found in exam XML",
                    "CLocalExam", ">GetItemAttributeData",
                    (int)EErrorCodes.ERROR_WHILE_RETRIEVING_ITEM_USER_ATTEMPTED);
                throw new CCoreException(EErrorCodes.INVALID_STRUCTURE_XML);
            }
            myUserAttemptedString = myUserAttemptedNode.InnerText;

            XmlNode myViewingTimeNode = myItemNode.SelectSingleNode(@"AccruedFormViewingTime");
            if (myViewingTimeNode == null)
            {
                m_logger.LogCriticalError("GetItemAttributeData> Aborting exam submission - No myViewingTimeNode found in exam XML",
                    "CLocalExam", ">GetItemAttributeData",
                    (int)EErrorCodes.ERROR_WHILE_RETRIEVING_ITEM_VIEWING_TIME);
                throw new CCoreException(EErrorCodes.INVALID_STRUCTURE_XML);
            }
            myViewingTimeString = myViewingTimeNode.InnerText;

            XmlNode myUserMarkNode = myItemNode.SelectSingleNode(@"Review/Score");
            if (myUserMarkNode == null)
            {
                m_logger.LogCriticalError("GetItemAttributeData> Aborting exam submission - No myUserMarkNode found in exam XML",
                    "CLocalExam", ">GetItemAttributeData",
                    (int)EErrorCodes.ERROR_WHILE_RETRIEVING_ITEM_USER_MARK);
                throw new CCoreException(EErrorCodes.INVALID_STRUCTURE_XML);
            }
            myUserMarkString = myUserMarkNode.InnerText;

            XmlNode myFlaggedNode = myItemNode.SelectSingleNode(@"Review/Flagged");
            if (myFlaggedNode == null)
            {
                m_logger.LogCriticalError("GetItemAttributeData> Aborting exam submission - No myFlaggedNode found in exam XML",
                    "CLocalExam", ">GetItemAttributeData",
                    (int)EErrorCodes.ERROR_WHILE_RETRIEVING_ITEM_FLAGGED);
                throw new CCoreException(EErrorCodes.INVALID_STRUCTURE_XML);
            }
            myFlaggedString = myFlaggedNode.InnerText;
            // Version, MediaPlays, SessionIndex and CallIndex are optional and are passed through
            // as raw text without validation.
            XmlNode myVersionNode = myItemNode.SelectSingleNode(@"@version");
            if (myVersionNode != null)
                myItemVersionString = myVersionNode.Value;

            XmlNode myMediaPlaysNode = myItemNode.SelectSingleNode(@"MediaPlays");
            if (myMediaPlaysNode != null)
                myMediaPlaysString = myMediaPlaysNode.InnerText;

            XmlNode mySessionIndexNode = myItemNode.SelectSingleNode(@"SessionIndex");
            if (mySessionIndexNode != null)
                sessionIndexString = mySessionIndexNode.InnerText;

            XmlNode myCallIndexNode = myItemNode.SelectSingleNode(@"CallIndex");
            if (myCallIndexNode != null)
                callIndexString = myCallIndexNode.InnerText;
        }
    }
}
