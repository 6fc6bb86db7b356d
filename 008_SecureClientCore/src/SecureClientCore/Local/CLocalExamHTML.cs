/*
 * Extends the local exam with the HTML delivery path: it merges posted candidate responses into
 * the structure XML, marks pages and sections, extracts item packages to disk and prepares
 * file-attachment items. Structure data comes from m_data as a decrypted string and is edited as
 * an XDocument or XmlDocument. It is then re-encrypted with the local data password and stored
 * again through UpdateStructureXml. Item content is reached through GetItemContentPath, which
 * keeps one extracted package at a time under a static lock, copies HTML package folders aside for
 * GetHtmlPackageFilePath, and serves GetDecryptedPageXML and the cached decrypted item XML.
 * MarkHtmlExam sets m_ItemsRoot and the keycode paths that item lookups rely on, and
 * GetResultForExam calls it before building the result; the section methods mark from the
 * in-memory m_StructureXml instead.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security;
using System.Text;
using System.Web.UI;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;
using IxviVex;
using SecureClientCore.CDNResources;
using SecureClientCore.CommandLineArgs;
using Surpass.Common.DesktopManagement;
using SecureClientCore.Data;
using SecureClientCore.Model.ExamStructure;
using SecureClientCore.Utility;
using SecureClientCore.Utility.ExecutionWithRetries;
using SecureClientCore.Web;
using SecureClientCore.StyleProfile;
using Surpass.BusinessLogic.Marking.PageMarking;
using Surpass.BusinessLogic.Marking.PageMarking.Rescoring;
using Surpass.BusinessLogic.Marking.SectionMarking.Interfaces;
using Surpass.Common.Error;
using Surpass.Common.Model;
using Surpass.Common.Utility.Exceptions;
using TelreVik;
using SecureClientCore.Attachments;
using SecureClientCore.Data.Services.Documents;
using SecureClientCore.Local.Enums;
using SecureClientCore.Local.Models;
using SecureClientCore.Local.Storages;
using Surpass.Common.Encryption;

namespace SecureClientCore.Local
{
    /// <summary>
    /// This class handles HTML exam functionality, mainly marking
    /// </summary>
    public class CLocalExamHTML : CLocalExam
    {
        public const string ATTRIBUTE_SECTION_FEEDBACK_VIEWED = "sectionFeedbackViewed";

        /// <summary>
        /// Static, so one lock guards the item path cache across every instance of this class, not
        /// just one exam. C# locks are reentrant, so the nested lock and the recursive refresh call
        /// inside GetItemContentPath re-enter it without blocking.
        /// </summary>
        private static readonly object m_lock = new object();

        /// <summary>
        /// When true, an item response without userMark is accepted and UserMarkIndex is used in
        /// its place, and user-navigation responses are not written to the interaction logs. It is
        /// set only through the constructor; PrepareFileAttachItems reads the command-line flag
        /// instead.
        /// </summary>
        private readonly bool m_isHtmlResilience;

        /// <summary>
        /// Dictionary representation of unpackaged items
        /// key: itemId
        /// value: path to the html file of the item
        /// </summary>
        private readonly Dictionary<string, string> m_unpackagedItemPaths;

        /// <summary>
        /// Dictionary representation of the item folders in HTML packages
        /// key: itemId + version
        /// Value: path to the html file of the item
        /// </summary>
        private readonly Dictionary<string, string> _htmlPackageItemPaths;

        /// <summary>
        /// Dictionary representation of the decrypted item XMLs,
        /// to avoid redundant decryption attempts during search algorithms
        /// </summary>
        private readonly Dictionary<string, byte[]> _decryptedItemXmls;

        /// <summary>
        /// Supplies the per-item workspace folder that file-attachment files are copied into.
        /// </summary>
        private readonly IItemWorkspaceManager m_itemWorkspaceManager;
        /// <summary>
        /// Source of the file-attachment item list; only items flagged IsManualMode are prepared
        /// from it.
        /// </summary>
        private readonly IExamStructureStorage m_examStructureStorage;

        private readonly string htmlPackagePath;

        /// <summary>
        /// Folder name placed between the item root's parent and the itemId_version folder when
        /// HTML package folders are copied out, giving paths such as ...\htmlpackage\123_4.
        /// </summary>
        private const string htmlPackage = "htmlpackage";

        /// <summary>
        /// Every service except the workspace manager and the structure storage goes to the base
        /// constructor, and shouldResisterExitEvent is passed through unchanged; isHtmlResilience
        /// defaults to false, so the strict userMark check applies unless a caller opts in.
        /// </summary>
        public CLocalExamHTML(IConstants constants,
                              IAssessmentService anAssessmentService,
                              IAssessmentServiceResolver anAssessmentServiceResolver,
                              IData aDataRef,
                              IStyleProfileController styleProfile,
                              ICDNResourceController cdnResourceController,
                              IExamMarkerController examMarkerController,
                              IHelperMethods helperMethods,
                              IQuestionPickerAdapterFactory questionPickerAdapterFactory,
                              IDesktopProcessManager desktopProcessManager,
                              ICommandLineArgs commandLineArgs,
                              IInvigilateService invigilateService,
                              ILockDownClass lockDownClass,
                              IItemWorkspaceManager itemWorkspaceManager,
                              IAttachmentController attachmentController,

                              IExamStructureStorage examStructureStorage,
                              IDocumentsService documentsService,
                              ICandidateTokenStorage candidateTokenStorage,
                              IExecutionWithRetriesService executionWithRetriesService,
                              IAdvancedEncryptionKeyProvider advancedEncryptionKeyProvider,
                              IEncryptionConstants encryptionConstants,
                              bool isHtmlResilience = false, bool shouldResisterExitEvent = true)
            : base(constants,
                   anAssessmentService,
                   anAssessmentServiceResolver,
                   aDataRef,
                   styleProfile,
                   cdnResourceController,
                   examMarkerController,
                   helperMethods,
                   questionPickerAdapterFactory,
                   desktopProcessManager,
                   commandLineArgs,
                   invigilateService,
                   lockDownClass,
                   attachmentController,
                   documentsService,
                   candidateTokenStorage,
                   executionWithRetriesService,
                   advancedEncryptionKeyProvider,
                   encryptionConstants, shouldResisterExitEvent: shouldResisterExitEvent)
        {
            m_isHtmlResilience = isHtmlResilience;


            // The three caches belong to this instance and start empty. They are filled lazily by
            // GetItemContentPath, ProcessHtmlPackageFiles and GetDecryptedItemXmlFromFileSystem,
            // and only the first of these ever clears its cache.
            m_unpackagedItemPaths = new Dictionary<string, string>();
            _htmlPackageItemPaths = new Dictionary<string, string>();
            _decryptedItemXmls = new Dictionary<string, byte[]>();

            m_itemWorkspaceManager = itemWorkspaceManager;
            m_examStructureStorage = examStructureStorage;
        }

        /// <summary>
        /// Reads the decrypted structure for the current keycode and returns it after
        /// setCurrentItemForBranching has processed it; the keycode parameter is not consulted.
        /// </summary>
        public override string GetExamScript(BatteryKeycode currentKeycodeParams)
        {
            string myScript = m_data.GetDecryptedStructureXml(m_keycode);

            return setCurrentItemForBranching(myScript);
        }

        /// <summary>
        /// Marks every non-dummy section of the stored structure and writes each page mark into
        /// that section's candidate percentage attribute, then re-encrypts and saves the whole
        /// structure. It also sets ClientCode, m_keycodeRoot, m_ItemsRoot and, when it is not yet
        /// loaded, m_StructureXml; later item path lookups depend on these.
        /// </summary>
        public override void MarkHtmlExam(string keyCode)
        {
            // The client code is everything after the first six characters, so "ABCDEF12" gives
            // "12" and a six-character keycode gives "". A shorter keycode throws here, before the
            // try block, so it is not reported as a marking failure.
            CHelperMethods.ClientCode = keyCode.Substring(6);
            string myStructureString = m_data.GetDecryptedStructureXml(keyCode);
            // The keycode is joined straight onto the local storage path with no separator added;
            // m_ItemsRoot below is built on this value.
            m_keycodeRoot = bmf.GetLocalStoragePath() + keyCode;
            XDocument myResultsDoc = XDocument.Parse(myStructureString);
            XElement mySectionsElem =
                myResultsDoc.XPathSelectElement(
                    string.Format("q:{0}", XMLSchemaConstants.KEY_CLIENT_SECTIONS));

            //Relative path to items - make absolute for large item base
            if (m_StructureXml == null)
            {
                // The structure is loaded only once: a document already in memory is kept, so the
                // section methods that read m_StructureXml do not see the copy just decrypted
                // here.
                m_StructureXml = new XmlDocument();
                m_StructureXml.LoadXml(myStructureString);
            }
            // This must be set before marking starts. GetDecryptedPageXML goes through
            // GetItemContentPath, and GetItemRootPath uses this prefix to decide which extracted
            // folder to delete.
            m_ItemsRoot = m_keycodeRoot
                            + @"\"
                            + m_constants.LOCAL_FILESTORAGE_PATH_FOR_ITEMS;

            try
            {
                // Times the marking loop and the save together; the elapsed value only goes to the
                // debug log.
                var markingStopWatch = new Stopwatch();
                markingStopWatch.Start();
                foreach (var section in mySectionsElem.Descendants(
                         XMLSchemaConstants.KEY_CLIENT_SECTION))
                {
                    // sectionIDCode and sectionIDAttrib read the same attribute. The string
                    // locates the page, and the attribute object itself is handed to the page
                    // marker.
                    var sectionIDCode = section.Attribute(XMLSchemaConstants.KEY_CLIENT_SECTION_ID).Value;
                    XAttribute sectionIDAttrib = section.Attribute(XMLSchemaConstants.KEY_CLIENT_SECTION_ID);
                    // int.Parse throws on a missing or non-numeric length; the catch below turns
                    // that into a marking failure.
                    int sectionIDNumCode =
                        int.Parse(
                            section.Attribute(XMLSchemaConstants.KEY_CLIENT_SECTION_LENGTH)
                                   .Value);
                    if (sectionIDNumCode > 0) //Not a dummy section
                    {
                        // The section id is passed as the item id and the parsed length as the
                        // version, so a section with id 55 and length 3 loads item 55, version 3,
                        // from its extracted package.
                        var newPage =
                            XElement.Parse(
                                GetDecryptedPageXML(sectionIDCode, sectionIDNumCode
                                                                        .ToString()));

                        // The section's rescoring rule from the base class goes to the marker with
                        // annotateMarkedPage set, and only the resulting Mark is used here.
                        var sectionRescoredPageRule = getSectionRescoredPageRule(section);
                        var pageMarkResult = new PageMarker().MarkPage(
                                                                       newPage,
                                                                       sectionIDAttrib,
                                                                       annotateMarkedPage: true,
                                                                       rescoredPageRule: sectionRescoredPageRule);

                        // Overwrites the candidate percentage with the page mark. The attribute
                        // must already exist on the section; if it does not, the resulting
                        // exception surfaces as a marking failure.
                        section.Attribute(XMLSchemaConstants.KEY_CLIENT_SECTION_CANDIDATEPERCENTAGE)
                               .Value = pageMarkResult
                                        .Mark.ToString();
                    }
                }
                // Formatting is disabled so the structure is saved as one compact string,
                // encrypted with the local data password before it replaces the stored copy.
                var myReturnDataString = myResultsDoc.ToString(SaveOptions.DisableFormatting);
                m_data.UpdateStructureXml(keyCode, m_Encryptor.Encrypt(myReturnDataString, this.m_EncryptionPasswordForLocalData));

                markingStopWatch.Stop();
                var elapsedTime = markingStopWatch.Elapsed;
                var message = string.Format(
                                            "Exam Keycode : {0} Time taken to mark the exam as seen below\r\n{1}",
                                            keyCode, elapsedTime);
                m_logger.LogDebugEvent(message,
                                       "CLocalExamHTML",
                                       "MarkHtmlExam",
                                       781);
            }
            catch (Exception e)
            {
                // Any failure, including parse errors and a missing page file, is logged by
                // message only and rethrown as EXAM_MARKING_FAILURE without the original exception
                // attached.
                m_logger.LogCriticalError(e.Message, "CLocalExamHTML", "MarkHtmlExam", 782);
                throw new CCoreException(EErrorCodes.EXAM_MARKING_FAILURE);
            }
        }

        /// <summary>
        /// Merges one response document into the structure document. Section-level marks and
        /// accessibility data go onto the matching SectionID node, and each posted Item's
        /// attributes and interaction response go onto the structure's Item node. myStructureDoc is
        /// changed in place and is not saved here.
        /// </summary>
        protected override void setItemAndResponseData(XmlDocument myNavDoc, XmlDocument myStructureDoc)
        {
            try
            {
                XmlNode sectionIdAttribNode = null;
                // The CandidateInteraction element carries the section id and the section-level
                // values. The response is rejected when that element is missing or its sectionId
                // is empty.
                sectionIdAttribNode = myNavDoc.SelectSingleNode("Response/CandidateInteraction");
                var commandResponseNode = myNavDoc.SelectSingleNode("Response/CommandResponse");

                if (null == sectionIdAttribNode || string.IsNullOrEmpty(sectionIdAttribNode.Attributes["sectionId"].Value))
                {
                    throw new CCoreException(EErrorCodes.FLASH_NAV_BAD_RESPONSE_DATA);
                }

                var sectionIdValue = sectionIdAttribNode.Attributes["sectionId"].Value;

                // Rejected only when the interaction has no itemSequenceNumber and no
                // CandidateInteraction matches the section id through the XPath lookup.
                if (sectionIdAttribNode.Attributes["itemSequenceNumber"] == null
                    && myNavDoc.SelectSingleNode("Response/CandidateInteraction[@sectionId = " + sectionIdValue + "]") == null)
                {
                    throw new CCoreException(EErrorCodes.FLASH_NAV_BAD_RESPONSE_DATA);
                }

                // Without the client sections list the stored structure cannot take any data, so
                // processing stops with LOCALEXAM_BAD_STRUCTURE.
                var myRawStructureStringNode = myStructureDoc.SelectSingleNode("//q:Client/q:Structure/q:Sections");
                if (myRawStructureStringNode == null)
                {
                    throw new CCoreException(EErrorCodes.LOCALEXAM_BAD_STRUCTURE);
                }

                // Section-level attributes the response omits stay null, and the matching
                // structure values below are then left unchanged.
                var userMarkString = sectionIdAttribNode.Attributes["userMark"] != null ? sectionIdAttribNode.Attributes["userMark"].Value : null;
                var userMarkMaxString = sectionIdAttribNode.Attributes["userMarkMax"] != null ? sectionIdAttribNode.Attributes["userMarkMax"].Value : null;
                var userAttemptedString = sectionIdAttribNode.Attributes["userAttempted"] != null ? sectionIdAttribNode.Attributes["userAttempted"].Value : null;
                var timeSpentString = sectionIdAttribNode.Attributes["timeSpent"] != null ? sectionIdAttribNode.Attributes["timeSpent"].Value : null;
                var mediaPlaysString = sectionIdAttribNode.Attributes["mediaPlays"] != null ? sectionIdAttribNode.Attributes["mediaPlays"].Value : null;
                var commandResponseUserMarked = commandResponseNode.SelectSingleNode("UserMarked") != null ? commandResponseNode.SelectSingleNode("UserMarked").InnerText : null;
                // Decides whether section-level values are written. It turns false when the
                // response names a call index the structure lacks, or when the chosen Call in the
                // structure does not list this section.
                var responseDataResilient = true;
                var responseSectionCall = myNavDoc.SelectSingleNode("//Call");
                // With a callIndex in the response, that call must exist in the structure and list
                // the section; callIndex 2 and section 7 require //q:Call[@index = 2] to contain
                // q:SectionID[@id = 7].
                if (responseSectionCall != null
                   && responseSectionCall.Attributes["callIndex"] != null)
                {
                    var call = responseSectionCall.Attributes["callIndex"].Value;
                    if (!(myStructureDoc.SelectSingleNode(@"//q:Call[@index = " + call + "]") == null))
                    {
                        var callTag = myStructureDoc.SelectSingleNode(@"//q:Call[@index = " + call + "]");
                        if (callTag.SelectSingleNode("q:SectionID[@id =  " + sectionIdValue + "]") == null)
                        {
                            responseDataResilient = false;
                        }
                    }
                    else
                    {
                        responseDataResilient = false;
                    }
                }
                else if (!(myStructureDoc.SelectSingleNode("//q:Call[@index = 1]") == null))
                {
                    var callTag = myStructureDoc.SelectSingleNode("//q:Call[@index = 1]");
                    if (callTag.SelectSingleNode("q:SectionID[@id =  " + sectionIdValue + "]") == null)
                    {
                        responseDataResilient = false;
                    }
                }
                if (responseDataResilient)
                {
                    // A false result from checkCurrentSectionID ends the method here, before any
                    // item data is merged.
                    if (!checkCurrentSectionID(sectionIdValue))
                    {
                        return;
                    }

                    var sectionIdNode = myStructureDoc.SelectSingleNode("//q:SectionID[@id = " +
                                                                        sectionIdValue + "]");
                    // If the structure has no node for this section, the response is accepted only
                    // when its own CandidateInteraction matches the id. No section-level value is
                    // written then, but item merging below still runs.
                    if (sectionIdNode == null)
                    {
                        if (null == myNavDoc.SelectSingleNode("Response/CandidateInteraction[@sectionId = " + sectionIdValue + "]"))
                        {
                            // Data is being saved for a different section to that which should be expected, this is very bad - somebody has probably been tampering with saved data!
                            throw new CCoreException(EErrorCodes.FLASH_NAV_NO_ITEM_ID_FOR_SECTION);
                        }
                    }
                    else
                    {
                        // Each section-level value is written only when the response supplied it.
                        // An existing attribute is overwritten; otherwise a new one is created and
                        // appended.
                        if (userMarkString != null)
                        {
                            var userMarkAttrib = sectionIdNode.SelectSingleNode("@userMark");
                            if (null != userMarkAttrib)
                            {
                                sectionIdNode.Attributes["userMark"].Value = userMarkString;
                            }
                            else
                            {
                                var userMarkAttribNew = myStructureDoc.CreateAttribute("userMark");
                                userMarkAttribNew.Value = userMarkString;
                                sectionIdNode.Attributes.Append(userMarkAttribNew);
                            }
                        }

                        if (userMarkMaxString != null)
                        {
                            var userMarkMaxAttrib = sectionIdNode.SelectSingleNode("@userMarkMax");
                            if (null != userMarkMaxAttrib)
                            {
                                sectionIdNode.Attributes["userMarkMax"].Value = userMarkMaxString;
                            }
                            else
                            {
                                var userMarkMaxAttribNew = myStructureDoc.CreateAttribute("userMarkMax");
                                userMarkMaxAttribNew.Value = userMarkMaxString;
                                sectionIdNode.Attributes.Append(userMarkMaxAttribNew);
                            }
                        }

                        if (userAttemptedString != null)
                        {
                            var userAttemptedAttrib = sectionIdNode.SelectSingleNode(string.Format("@{0}", XMLSchemaConstants.KEY_CLIENT_SECTION_ITEM_USER_ATTEMPTED));
                            if (null != userAttemptedAttrib)
                            {
                                sectionIdNode.Attributes[XMLSchemaConstants.KEY_CLIENT_SECTION_ITEM_USER_ATTEMPTED].Value = userAttemptedString;
                            }
                            else
                            {
                                var userAttemptedAttribNew = myStructureDoc.CreateAttribute(XMLSchemaConstants.KEY_CLIENT_SECTION_ITEM_USER_ATTEMPTED);
                                userAttemptedAttribNew.Value = userAttemptedString;
                                sectionIdNode.Attributes.Append(userAttemptedAttribNew);
                            }
                        }

                        // Time spent and media plays are written as element text, and only when
                        // the target element already exists; a missing element is skipped.
                        if (timeSpentString != null)
                        {
                            var contentNode = myStructureDoc.SelectSingleNode("q:ClientData");
                            if (contentNode != null)
                            {
                                contentNode.InnerText = timeSpentString;
                            }
                        }

                        if (mediaPlaysString != null)
                        {
                            var contentNode = myStructureDoc.SelectSingleNode("q:MediaPlays");
                            if (contentNode != null)
                            {
                                contentNode.InnerText = mediaPlaysString;
                            }
                        }

                        // Unlike the values above, UserMarked is created under AccessibilityData
                        // when it is missing, so that parent element has to be present.
                        if (commandResponseUserMarked != null)
                        {
                            var contentNode = myStructureDoc.SelectSingleNode(@"q:AccessibilityData/q:UserMarked");
                            if (contentNode == null)
                            {
                                var accessibilityparentNode = myStructureDoc.SelectSingleNode(@"q:AccessibilityData");
                                contentNode = accessibilityparentNode.AppendChild(myStructureDoc.CreateElement("q:UserMarked"));
                            }
                            contentNode.InnerText = commandResponseUserMarked;
                        }
                    }
                }

                // Every posted Item is merged, even when responseDataResilient skipped the
                // section-level block above.
                foreach (XmlElement itemNodeIndex in myNavDoc.SelectNodes(@"Response/CandidateInteraction/Item"))
                {
                    // Items without attributes are skipped; GetItemAttributeData would otherwise
                    // throw because the item id is missing.
                    if (itemNodeIndex.Attributes.Count > 0 || myNavDoc.SelectNodes(@"Response/CandidateInteraction/Item") == null)
                    {
                        string itemIdString;
                        string itemUserAttemptedString;
                        string viewingTimeString;
                        string itemUserMarkString;
                        string flaggedString;
                        string itemVersionString;
                        string userCompletedString;
                        string itemMediaPlaysString;
                        string sessionIndexString;
                        string callIndexString;
                        GetItemAttributeData(itemNodeIndex, out itemIdString, out itemUserAttemptedString, out viewingTimeString, out itemUserMarkString, out flaggedString, out itemVersionString, out userCompletedString, out itemMediaPlaysString, out sessionIndexString, out callIndexString);

                        // The item id is matched anywhere in the structure. An unknown id aborts
                        // with CLOCALEXAM_ITEM_ID_NOT_FOUND, and items merged before it stay
                        // updated in the in-memory document.
                        XmlNode itemNodeFound = myStructureDoc.SelectSingleNode(@"//q:Item[@id=" + itemIdString + "]");
                        if (itemNodeFound == null)
                        {
                            throw new CCoreException(EErrorCodes.CLOCALEXAM_ITEM_ID_NOT_FOUND);
                        }
                        XmlNode attribToCheck = null;
                        // Each attribute below uses the same upsert: it is created on the first
                        // response and overwritten afterwards. Values come from
                        // GetItemAttributeData, so optional ones such as itemVersion are written
                        // as empty strings when absent.
                        attribToCheck = itemNodeFound.SelectSingleNode("@userMark");
                        if (null == attribToCheck)
                        {
                            var userMarkAttrib = myStructureDoc.CreateAttribute("userMark");
                            userMarkAttrib.Value = itemUserMarkString;
                            itemNodeFound.Attributes.Append(userMarkAttrib);
                        }
                        else
                        {
                            attribToCheck.Value = itemUserMarkString;
                        }

                        XmlNode attribToCheck2 = null;
                        attribToCheck2 = itemNodeFound.SelectSingleNode("@itemVersion");
                        if (null == attribToCheck2)
                        {
                            var itemVersionAttrib = myStructureDoc.CreateAttribute("itemVersion");
                            itemVersionAttrib.Value = itemVersionString;
                            itemNodeFound.Attributes.Append(itemVersionAttrib);
                        }
                        else
                        {
                            attribToCheck2.Value = itemVersionString;
                        }

                        XmlNode attribToCheck3 = null;
                        attribToCheck3 = itemNodeFound.SelectSingleNode("@Flagged");
                        if (null == attribToCheck3)
                        {
                            var flaggedAttrib = myStructureDoc.CreateAttribute("Flagged");
                            flaggedAttrib.Value = flaggedString;
                            itemNodeFound.Attributes.Append(flaggedAttrib);
                        }
                        else
                        {
                            attribToCheck3.Value = flaggedString;
                        }

                        XmlNode attribToCheck4 = null;
                        attribToCheck4 = itemNodeFound.SelectSingleNode("@Attempted");
                        if (null == attribToCheck4)
                        {
                            var userAttemptedAttrib = myStructureDoc.CreateAttribute("Attempted");
                            userAttemptedAttrib.Value = itemUserAttemptedString;
                            itemNodeFound.Attributes.Append(userAttemptedAttrib);
                        }
                        else
                        {
                            attribToCheck4.Value = itemUserAttemptedString;
                        }

                        XmlNode attribToCheck5 = null;
                        attribToCheck5 = itemNodeFound.SelectSingleNode("@ViewingTime");
                        if (null == attribToCheck5)
                        {
                            var viewingTimeAttrib = myStructureDoc.CreateAttribute("ViewingTime");
                            viewingTimeAttrib.Value = viewingTimeString;
                            itemNodeFound.Attributes.Append(viewingTimeAttrib);
                        }
                        else
                        {
                            attribToCheck5.Value = viewingTimeString;
                        }

                        XmlNode attribToCheck6 = null;
                        attribToCheck6 = itemNodeFound.SelectSingleNode("@Completed");
                        if (null == attribToCheck6)
                        {
                            var userCompletedAttrib = myStructureDoc.CreateAttribute("Completed");
                            userCompletedAttrib.Value = userCompletedString;
                            itemNodeFound.Attributes.Append(userCompletedAttrib);
                        }
                        else
                        {
                            attribToCheck6.Value = userCompletedString;
                        }

                        XmlNode attribToCheck7 = null;
                        attribToCheck7 = itemNodeFound.SelectSingleNode("@mediaPlays");
                        if (null == attribToCheck7)
                        {
                            var mediaPlaysAttrib = myStructureDoc.CreateAttribute("mediaPlays");
                            mediaPlaysAttrib.Value = itemMediaPlaysString;
                            itemNodeFound.Attributes.Append(mediaPlaysAttrib);
                        }
                        else
                        {
                            attribToCheck7.Value = itemMediaPlaysString;
                        }

                        XmlNode attribToCheck8 = null;
                        // lastCallIndex is created as "2" the first time and then incremented on
                        // each save, so "3" becomes "4". A value that does not parse counts as 0
                        // and becomes "1".
                        attribToCheck8 = itemNodeFound.SelectSingleNode("@lastCallIndex");
                        if (null == attribToCheck8)
                        {
                            var lastCallIndexAttrib = myStructureDoc.CreateAttribute("lastCallIndex");
                            lastCallIndexAttrib.Value = "2";
                            itemNodeFound.Attributes.Append(lastCallIndexAttrib);
                        }
                        else
                        {
                            int index;
                            int.TryParse(attribToCheck8.Value, out index);
                            index = index + 1;
                            attribToCheck8.Value = index.ToString();
                        }
                        // FlashItem holds the latest stored interaction for the item and is
                        // created empty under the item node on the first save.
                        XmlNode flashItemNodeFound = itemNodeFound.SelectSingleNode("FlashItem");
                        if (null == flashItemNodeFound)
                        {
                            XmlNode newElementFlashItem = myStructureDoc.CreateNode(XmlNodeType.Element, "FlashItem", @"");
                            itemNodeFound.AppendChild(newElementFlashItem);
                            flashItemNodeFound = itemNodeFound.SelectSingleNode("FlashItem");
                        }

                        XmlNode getNode = null;
                        // The Item element is found again by its itemId attribute so that its
                        // child elements can be read.
                        getNode = myNavDoc.SelectSingleNode(string.Format(@"Response/CandidateInteraction/Item[@itemId = {0}]", itemIdString));


                        if (null != getNode)
                        {
                            var interactionResponseNode = getNode.SelectSingleNode("InteractionResponse");
                            // Stored content is replaced only when the response includes
                            // InteractionResponse; otherwise the earlier FlashItem children
                            // remain.
                            if (null != interactionResponseNode)
                            {
                                // The nodes must be imported, because nodes owned by myNavDoc
                                // cannot be appended to myStructureDoc directly.
                                var newInteractionResponseNode = myStructureDoc.ImportNode(interactionResponseNode, true);

                                var stateNode = getNode.SelectSingleNode("State");
                                XmlNode newStateNode = null;
                                if (stateNode != null)
                                {
                                    newStateNode = myStructureDoc.ImportNode(stateNode, true);
                                }

                                // RemoveAll clears FlashItem's previous children and attributes,
                                // so it ends up holding exactly the latest InteractionResponse,
                                // plus State when the response had one.
                                flashItemNodeFound.RemoveAll();
                                flashItemNodeFound.AppendChild(newInteractionResponseNode);
                                if (newStateNode != null)
                                {
                                    flashItemNodeFound.AppendChild(newStateNode);
                                }
                            }
                        }
                    }
                }
            }
            catch (XmlException e)
            {
                // Only XmlException is caught and rewrapped as LOCALEXAM_SETITEM_FAILURE; the
                // CCoreExceptions thrown above pass through unchanged.
                m_logger.LogCriticalError(e.Message, "CLocalExamHTML", "setItemAndResponseData", 657);
                throw new CCoreException(e.InnerException,
                                         EErrorCodes.LOCALEXAM_SETITEM_FAILURE);
            }
        }

        /// <summary>
        /// Reads one posted Item element's attributes into the out strings. Each out starts as an
        /// empty string, so any optional value that is missing comes back as "". The item id,
        /// attempted, viewing time, flagged and completed values are required; the first one
        /// missing is logged and throws LOCALEXAM_ITEM_DATA_OUTPUT_MISSING.
        /// </summary>
        public override void GetItemAttributeData(XmlNode myItemNode, out string myItemIdString, out string myUserAttemptedString,
            out string myViewingTimeString, out string myUserMarkString, out string myFlaggedString,
            out string myItemVersionString, out string myUserCompletedString, out string myMediaPlaysString, out string sessionIndexString, out string callIndexString)
        {
            myItemIdString = "";
            myUserAttemptedString = "";
            myViewingTimeString = "";
            myUserMarkString = "";
            myFlaggedString = "";
            myItemVersionString = "";
            myUserCompletedString = "";
            myMediaPlaysString = "";
            sessionIndexString = "";
            callIndexString = "";

            XmlNode item = myItemNode.SelectSingleNode(XMLSchemaConstants.KEY_ITEM_ATTRIBUTE_ITEMID);
            if (item == null)
            {
                m_logger.LogCriticalError(
                                          "GetItemAttributeData - Cant Find XPath " + XMLSchemaConstants.KEY_ITEM_ATTRIBUTE_ITEMID,
                                          "CLocalExamHTML",
                                          "GetItemAttributeData",
                                          123);
                throw new CCoreException(EErrorCodes.LOCALEXAM_ITEM_DATA_OUTPUT_MISSING);
            }

            myItemIdString = item.Value;


            XmlNode userAttempted = myItemNode.SelectSingleNode(XMLSchemaConstants.KEY_ITEM_ATTRIBUTE_ATTEMPTED);
            if (userAttempted == null)
            {
                m_logger.LogCriticalError(
                                          "GetItemAttributeData - Cant Find XPath " + XMLSchemaConstants.KEY_ITEM_ATTRIBUTE_ATTEMPTED,
                                          "CLocalExamHTML",
                                          "GetItemAttributeData",
                                          668);
                throw new CCoreException(EErrorCodes.LOCALEXAM_ITEM_DATA_OUTPUT_MISSING);
            }

            myUserAttemptedString = userAttempted.Value;


            XmlNode viewingTime = myItemNode.SelectSingleNode(XMLSchemaConstants.KEY_ITEM_ATTRIBUTE_VIEWINGTIME);
            if (viewingTime == null)
            {
                m_logger.LogCriticalError(
                                          "GetItemAttributeData - Cant Find XPath " + XMLSchemaConstants.KEY_ITEM_ATTRIBUTE_VIEWINGTIME,
                                          "CLocalExamHTML",
                                          "GetItemAttributeData",
                                          668);
                throw new CCoreException(EErrorCodes.LOCALEXAM_ITEM_DATA_OUTPUT_MISSING);
            }

            myViewingTimeString = viewingTime.Value;

            // userMark is required unless the instance was built in HTML resilience mode. In that
            // mode the base class's UserMarkIndex stands in for it.
            XmlNode userMark = myItemNode.SelectSingleNode(XMLSchemaConstants.KEY_ITEM_ATTRIBUTE_USERMARK);
            if (userMark == null)
            {
                if (!m_isHtmlResilience)
                {
                    m_logger.LogCriticalError(
                                              "GetItemAttributeData - Cant Find XPath " + XMLSchemaConstants.KEY_ITEM_ATTRIBUTE_USERMARK,
                                              "CLocalExamHTML",
                                              "GetItemAttributeData",
                                              672);
                    throw new CCoreException(EErrorCodes.LOCALEXAM_ITEM_DATA_OUTPUT_MISSING);
                }
                else
                {
                    myUserMarkString = UserMarkIndex;
                }

            }
            else
            {

                myUserMarkString = userMark.Value;

            }
            XmlNode flagged = myItemNode.SelectSingleNode(XMLSchemaConstants.KEY_ITEM_ATTRIBUTE_FLAGGED);
            if (flagged == null)
            {
                m_logger.LogCriticalError(
                                          "GetItemAttributeData - Cant Find XPath " + XMLSchemaConstants.KEY_ITEM_ATTRIBUTE_FLAGGED,
                                          "CLocalExamHTML",
                                          "GetItemAttributeData",
                                          677);
                throw new CCoreException(EErrorCodes.LOCALEXAM_ITEM_DATA_OUTPUT_MISSING);
            }

            myFlaggedString = flagged.Value;


            // Item version, media plays, call index and session index are optional and stay empty
            // when absent.
            XmlNode itemVersion = myItemNode.SelectSingleNode(XMLSchemaConstants.KEY_ITEM_ATTRIBUTE_ITEMVERSION);
            if (itemVersion != null)
            {
                myItemVersionString = itemVersion.Value;
            }


            XmlNode userCompleted = myItemNode.SelectSingleNode(XMLSchemaConstants.KEY_ITEM_ATTRIBUTE_COMPLETED);
            if (userCompleted == null)
            {
                m_logger.LogCriticalError(
                                          "GetItemAttributeData - Cant Find XPath " + XMLSchemaConstants.KEY_ITEM_ATTRIBUTE_COMPLETED,
                                          "CLocalExamHTML",
                                          "GetItemAttributeData",
                                          678);
                throw new CCoreException(EErrorCodes.LOCALEXAM_ITEM_DATA_OUTPUT_MISSING);
            }


            myUserCompletedString = userCompleted.Value;


            XmlNode mediaPlays = myItemNode.SelectSingleNode(XMLSchemaConstants.KEY_ITEM_ATTRIBUTE_MEDIAPLAYS);
            if (mediaPlays != null)
            {
                myMediaPlaysString = mediaPlays.Value;
            }

            XmlNode callIndex = myItemNode.SelectSingleNode(XMLSchemaConstants.KEY_ITEM_ATTRIBUTE_CALLENDEXINDEX);
            if (callIndex != null)
            {
                callIndexString = callIndex.Value;
            }

            XmlNode sessionIndex = myItemNode.SelectSingleNode("@sessionIndex");
            if (sessionIndex != null)
            {
                sessionIndexString = sessionIndex.Value;
            }
        }

        // the function expects the filepath in format - htmlpackage/{random}/img/learningResource.jpg
        public override byte[] GetBytesFileAttach(string fileId)
        {
            // Returns null when the listing response contains "404" or when the first listed
            // document's UniqueID is not an integer. Otherwise the download fills imageBytes
            // through the ref argument.
            byte[] imageBytes = null;
            string getUploadedDocument = _documentsService.GetDocumentListForItem(fileId, ExamInstanceId);
            // The 404 test is a substring match anywhere in the listing response, made before the
            // response is parsed as XML.
            if (getUploadedDocument.Contains("404"))
            {
                return imageBytes;
            }

            XmlDocument doc = new XmlDocument();
            doc.LoadXml(getUploadedDocument);

            int documentId;
            // Only the first Document in the listing is fetched.
            if (int.TryParse(doc.SelectSingleNode(@"DocResponse/Documents/Document/UniqueID").InnerText, out documentId))
            {
                _documentsService.GetUploadedDocument(fileId, ExamInstanceId, documentId, ref imageBytes);
            }
            return imageBytes;
        }

        /// <inheritdoc />
        public override string GetItemContentPath(string itemId, string itemVersion, bool forceNewPath = false)
        {
            // items may be listed without the keycode attached to them if the item is from another test
            var actualKeycode = m_keycode ?? string.Empty;
            // The key combines keycode, item id and version: keycode "K1", item "123" and version
            // "4" give "K1\123_4". With no keycode set, the key starts with a backslash.
            var unpackagedItemsKey = $@"{actualKeycode}\{itemId}_{itemVersion}";
            lock (m_lock)
            {
            // A cache miss or forceNewPath extracts the item again; the same test is repeated
            // under the nested lock.
            if (!m_unpackagedItemPaths.ContainsKey(unpackagedItemsKey) || forceNewPath)
            {
                lock (m_lock)
                {
                    if (!m_unpackagedItemPaths.ContainsKey(unpackagedItemsKey) || forceNewPath)
                    {
                        // Int32.Parse throws on a non-numeric version. The XML returned by
                        // PrepareItem names the extraction folder in its document element's first
                        // child.
                        var itemPackage = PrepareItem(itemId, Int32.Parse(itemVersion));
                        var itemXml = new XmlDocument();
                        itemXml.LoadXml(itemPackage);
                        string tempFolder = itemXml.DocumentElement.FirstChild.InnerText;

                        // Only process for packages containing files
                        // Null or empty could be packages that contain no files e.g. choice item
                        ProcessHtmlPackageFiles(tempFolder, itemId, itemVersion);

                        // Before the new entry is added, the folder of the item cached so far is
                        // removed and the cache emptied. If GetItemRootPath yields null, nothing
                        // is deleted but the cache is still cleared, and a failed delete is only
                        // logged. On a forced refresh of the same key, the clear also makes room
                        // for the Add below.
                        if (m_unpackagedItemPaths.Any())
                        {
                            // Workspace can contain a lot of item packages (over 100) thus a lot of folders that can slow down a search algorithm that looks for files.
                            // So, to optimize search algorithms, only one package is extracted at a time and previously extracted folders are deleted
                            var firstItem = m_unpackagedItemPaths.First();
                            var itemRootPath = GetItemRootPath(firstItem.Value);
                            if (!string.IsNullOrWhiteSpace(itemRootPath))
                            {
                                try
                                {
                                    if (Directory.Exists(itemRootPath))
                                    {
                                        Directory.Delete(itemRootPath, true);
                                    }
                                }
                                catch (IOException ex)
                                {
                                    m_logger.LogError(ex.ToString(), "HTMLPackagePathUtility", nameof(CLocalExamHTML.GetItemContentPath), 866);
                                }
                            }
                            m_unpackagedItemPaths.Clear();
                        }
                        // The folder is stored even when it holds no files; the else branch
                        // re-extracts such entries on the next lookup.
                        m_unpackagedItemPaths.Add(unpackagedItemsKey, tempFolder);
                    }
                }
            }
            else
            {
                // if the item has no files to be extracted, it shall not be cached
                m_unpackagedItemPaths.TryGetValue(unpackagedItemsKey, out var cachedTempFolder);

                // Directory.GetFiles is not recursive, so a folder holding only subfolders also
                // counts as empty and triggers a forced re-extraction that re-enters the same
                // lock.
                if (cachedTempFolder != null && Directory.GetFiles(cachedTempFolder).Length == 0)
                {
                    GetItemContentPath(itemId, itemVersion, forceNewPath: true);
                }
            }
            // After a forced refresh from the else branch the entry has been replaced, so the new
            // folder is returned.
            return m_unpackagedItemPaths[unpackagedItemsKey];
            }
        }

        /// <summary>
        /// Copies an item's HTML package folder into a shared htmlpackage folder and records the
        /// destination for GetHtmlPackageFilePath. The destination lies outside the item's own root
        /// folder, which GetItemContentPath deletes when the next item is extracted.
        /// </summary>
        private void ProcessHtmlPackageFiles(string tempFolder, string itemId, string itemVersion)
        {
            string tempFolderForHtmlPackage = null;
            try
            {
                string itemHtmlFolderPath = Path.Combine(tempFolder, $@"{itemId}{FileExtension.HtmlPackage}");

                // Items without an {itemId} plus HtmlPackage-extension folder in their extraction
                // folder are left alone.
                if (!Directory.Exists(itemHtmlFolderPath))
                {
                    return;
                }

                // Only items whose decrypted XML has an element with templateIdentifier "EXT001"
                // are copied.
                if (!IsHtmlAnimation(tempFolder, itemId, itemVersion))
                {
                    return;
                }

                tempFolderForHtmlPackage = $@"{itemId}_{itemVersion}";
                // The destination sits beside the item root folders: root C:\k\items\ab12 with
                // item 123, version 4 gives C:\k\items\htmlpackage\123_4.
                string htmlPackageDestinationPath = Path.Combine(
                  Directory.GetParent(GetItemRootPath(tempFolder)).FullName,
                  htmlPackage,
                  tempFolderForHtmlPackage);

                if (!Directory.Exists(htmlPackageDestinationPath))
                {
                    Directory.CreateDirectory(htmlPackageDestinationPath);
                }

                // The copy runs on every call, even when the destination already exists.
                HtmlPackagePathUtility.CopyDirectory(itemHtmlFolderPath, htmlPackageDestinationPath, true, true);

                // The first registration wins; later copies for the same key keep the recorded
                // path.
                if (!_htmlPackageItemPaths.ContainsKey(tempFolderForHtmlPackage))
                {
                    if (Directory.Exists(htmlPackageDestinationPath))
                    {
                        _htmlPackageItemPaths.Add(tempFolderForHtmlPackage, htmlPackageDestinationPath);
                    }
                }
            }
            catch (IOException ex)
            {
                // IO failures are logged with the inner exception's message appended and rethrown
                // as PROCESS_ITEM_FILES_FAILURE; other exception types pass through.
                var exception = ex.Message;
                if (ex.InnerException != null)
                    exception += ex.InnerException.Message;

                m_logger.LogCriticalError($"Failed to process files for Item Id: {itemId}: {exception}", nameof(CLocalExamHTML), nameof(CLocalExamHTML.ProcessHtmlPackageFiles), 867);
                throw new CCoreException(EErrorCodes.PROCESS_ITEM_FILES_FAILURE);
            }
        }

        /// <summary>
        /// Takes the item XML from the decryption cache or decrypts it, decodes it as UTF-8, strips
        /// the declaration and tests every element for templateIdentifier "EXT001".
        /// </summary>
        private bool IsHtmlAnimation(string tempFolder, string itemId, string itemVersion)
        {
            var bytes = GetDecryptedItemXmlFromFileSystem(itemId, itemVersion, tempFolder);
            var itemXml = Encoding.UTF8.GetString(bytes, 0, bytes.Length);
            return XDocument.Parse(GetXmlWithoutDeclaration(itemXml))
                            .Descendants()
                            .Any(s => (string)s.Attribute("templateIdentifier") == "EXT001");
        }

        private string GetXmlWithoutDeclaration(string xmlString)
        {
            // A fixed count is removed from the start of the input. The 21-character template puts
            // '<' at index 0 and '>' at index 20, so Remove(0, 24) drops the first 24 characters.
            // The input is therefore expected to begin with a declaration of this shape.
            var xml = "<?xml version=\"1.0\"?>";
            var firstOccurance = xml.IndexOf('<');
            var lastOccurance = xml.LastIndexOf('>');
            return xmlString.Remove(firstOccurance, lastOccurance + 4);

        }

        /// <summary>
        /// Returns the folder recorded by ProcessHtmlPackageFiles under itemId_version, such as
        /// "123_4". On a miss TryGetValue sets folderPath to null, so unknown items return null
        /// rather than an empty string.
        /// </summary>
        public override string GetHtmlPackageFilePath(string itemId, int itemVersion)
        {
            string itemFilename = $"{itemId}_{itemVersion.ToString()}";
            string folderPath = string.Empty;
            _htmlPackageItemPaths.TryGetValue(itemFilename, out folderPath);
            return folderPath;
        }

        /// <summary>
        /// Returns the first folder below m_ItemsRoot that contains the path, or null when the path
        /// does not start with m_ItemsRoot. With root C:\k\items and path C:\k\items\ab12\x, the
        /// remainder splits into ab12 and x, and the result is C:\k\items\ab12.
        /// </summary>
        private string GetItemRootPath(string fullItemPath)
        {
            int indexStart = fullItemPath.IndexOf(m_ItemsRoot, StringComparison.Ordinal);

            if (indexStart != 0)
            {
                return null;
            }

            var itemFolderPath = string.IsNullOrEmpty(m_ItemsRoot) ? fullItemPath : fullItemPath.Replace(m_ItemsRoot, "");
            var items = itemFolderPath.Split(new[] { '\\' }, StringSplitOptions.RemoveEmptyEntries);

            return Path.Combine(m_ItemsRoot, items[0]);
        }

        /// <summary>
        /// The version must parse, but the cache key uses the version text exactly as given, so "4"
        /// and "04" are separate entries; entries are never removed.
        /// </summary>
        public override byte[] GetDecryptedItemXmlFromFileSystem(string itemId, string versionNumber, string itemPath)
        {
            int version;
            if (!int.TryParse(versionNumber, out version))
            {
                throw new CCoreException(EErrorCodes.VERSION_INVALID);
            }

            var key = $"{itemId}_{versionNumber}";
            if (!_decryptedItemXmls.ContainsKey(key))
            {
                // The item XML is looked for at itemPath\{itemId} plus the ItemXml extension. If
                // it is absent, the item is re-extracted with forceNewPath and the file is taken
                // from the new folder.
                string itemCdnPath = Path.Combine(itemPath, string.Concat(itemId, FileExtension.ItemXml));
                if (!File.Exists(itemCdnPath))
                {
                    itemCdnPath = Path.Combine(GetItemContentPath(itemId, versionNumber, true),
                        string.Concat(itemId, FileExtension.ItemXml));
                }
                var decryptedItemXml =
                    new ExamItemPackager(m_storage, m_logger, m_standardEncryption, m_Encryptor, m_constants, m_encryptionConstants, m_commandLineArgs.ByodEnabled).DecryptXmlDataForFlash(itemCdnPath);
                _decryptedItemXmls.Add(key, decryptedItemXml);
            }

            return _decryptedItemXmls[key];
        }

        /// <summary>
        /// Decrypts the HTML file at itemPath with the per-item key that GetItemEncryptionKey
        /// returns for the parsed version; nothing is cached.
        /// </summary>
        public override byte[] GetDecryptedItemHtmlFromFileSystem(string itemId, string versionNumber, string itemPath)
        {
            int version;
            if (!int.TryParse(versionNumber, out version))
            {
                throw new CCoreException(EErrorCodes.VERSION_INVALID);
            }

            var itemEncryptionKey = GetItemEncryptionKey(itemId, version);
            var packager = new ExamItemPackager(m_storage, m_logger, m_standardEncryption, m_Encryptor, m_constants, m_encryptionConstants, m_commandLineArgs.ByodEnabled);
            return packager.DecryptHtml(itemPath, itemEncryptionKey);
        }

        /// <summary>
        /// Only the version is validated; the file at itemPath is returned as raw bytes without
        /// decryption.
        /// </summary>
        public override byte[] GetDecryptedItemContentFromFileSystem(string itemId, string versionNumber, string itemPath)
        {
            int version;
            if (!int.TryParse(versionNumber, out version))
            {
                throw new CCoreException(EErrorCodes.VERSION_INVALID);
            }
            return File.ReadAllBytes(itemPath);
        }

        /// <summary>
        /// The mode comes from the command-line flag, not from m_isHtmlResilience set in the
        /// constructor.
        /// </summary>
        public override void PrepareFileAttachItems(string keycode)
        {
            if (m_commandLineArgs.IsHtmlResilence)
            {
                PrepareFileAttachItemsResilienceMode();
            }
            else
            {
                PrepareFileAttachItemsWebDeliveryMode(keycode);
            }
        }

        /// <summary>
        /// Nothing runs unless a Filepath argument is set, and only manual-mode file-attach items
        /// are handled. Files come from the package already extracted through GetItemContentPath.
        /// </summary>
        private void PrepareFileAttachItemsResilienceMode()
        {
            if (!string.IsNullOrEmpty(m_commandLineArgs.Filepath))
            {
                var fileAttachItems = m_examStructureStorage.FileAttachItems.Where(a => a.IsManualMode);
                foreach (var fileAttachItem in fileAttachItems)
                {
                    var itemWorkspacePath = m_itemWorkspaceManager.GetItemWorkspacePath(fileAttachItem.Id);
                    Directory.CreateDirectory(itemWorkspacePath);
                    // GetItemContentPath keeps one extracted item at a time, so each call here can
                    // delete the previous item's folder; that item's files have already been
                    // copied by then.
                    var itemPackage = GetItemContentPath(fileAttachItem.Id, fileAttachItem.Version.ToString(), false);
                    foreach (var file in fileAttachItem.Files)
                    {
                        var sourceFilePath = Path.Combine(itemPackage, file.InternalName);
                        var destinationFilePath = Path.Combine(itemWorkspacePath, file.Name);
                        // Files already present in the workspace are not overwritten, so repeated
                        // preparation keeps the existing copies.
                        if (!File.Exists(destinationFilePath))
                        {
                            File.Copy(sourceFilePath, destinationFilePath);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same selection as resilience mode, but each package is downloaded with the
        /// candidate token and the keycode's last two characters. It is unpacked into a fresh
        /// random folder, its files are copied out, and the folder is deleted.
        /// </summary>
        private void PrepareFileAttachItemsWebDeliveryMode(string keycode)
        {
            if (!string.IsNullOrEmpty(m_commandLineArgs.Filepath))
            {
                var packager = new ExamItemPackager(m_storage, m_logger, m_standardEncryption, m_Encryptor, m_constants, m_encryptionConstants, m_commandLineArgs.ByodEnabled);

                var fileAttachItems = m_examStructureStorage.FileAttachItems.Where(a => a.IsManualMode);
                foreach (var fileAttachItem in fileAttachItems)
                {
                    byte[] itemPackage = m_assessmentServiceWeb.DownloadItemPackage(_candidateTokenStorage.Token,
                                                                                    fileAttachItem.Id,
                                                                                    fileAttachItem.Version, keycode.GetLastTwoChars());
                    var itemWorkspacePath = m_itemWorkspaceManager.GetItemWorkspacePath(fileAttachItem.Id);
                    Directory.CreateDirectory(itemWorkspacePath);

                    // Built like m_ItemsRoot, with the random suffix from GenerateRandomPath
                    // appended directly to the items path constant.
                    var temp = bmf.GetLocalStoragePath() + keycode + @"\" +
                                             m_constants.LOCAL_FILESTORAGE_PATH_FOR_ITEMS + GenerateRandomPath();
                    m_storage.CreateDirectoryWithLogging(temp);

                    packager.Unpackage(fileAttachItem.Id,
                                       fileAttachItem.Version,
                                       itemPackage,
                                       m_ItemsRoot,
                                       temp,
                                       false,
                                       false,
                                       true,
                                       true,
                                       null);

                    foreach (var file in fileAttachItem.Files)
                    {
                        var sourceFilePath = Path.Combine(temp, file.InternalName);
                        var destinationFilePath = Path.Combine(itemWorkspacePath, file.Name);
                        if (!File.Exists(destinationFilePath))
                        {
                            File.Copy(sourceFilePath, destinationFilePath);
                        }
                    }
                    // The temp folder is deleted recursively after each item. If a download,
                    // unpack or copy throws, the exception propagates and this folder remains.
                    m_storage.DeleteDirectory(temp, true);
                }
            }
        }
        /// <summary>
        /// MarkHtmlExam runs first so that the stored section percentages are current. The freshly
        /// saved structure is then marked by getMarkedExamResult, and each summary section is
        /// re-marked by the marker controller and swapped into the result.
        /// </summary>
        public override string GetResultForExam(bool ignoreHumanMarked)
        {
            MarkHtmlExam(m_keycode);

            XDocument fileToMark = XDocument.Parse(m_data.GetDecryptedStructureXml(m_keycode));
            var markingResult = getMarkedExamResult(fileToMark, ignoreHumanMarked);
            XDocument exammarked = XDocument.Parse(markingResult.ResultData.ToString());

            // ToList takes a snapshot of the sections, so ReplaceWith inside the loop does not
            // disturb the enumeration.
            var summarySections = exammarked.Descendants(XMLSchemaConstants.KEY_CLIENT_SUMMARY_SECTION).ToList();
            foreach (var summarySection in summarySections)
            {
                //Handle human marked exams
                XAttribute sectionId = summarySection.Attribute(XMLSchemaConstants.KEY_CLIENT_SUMMARY_SECTION_ID);

                // The cast throws if the section id is not an integer. In the replacement lookup,
                // XAttribute equality is by reference, and sectionId comes from this same
                // document, so the match is the exact element the loop is on.
                var reMarkedSection = this.m_examMarkerController.MarkSection(fileToMark, (int)sectionId, this);
                // Replace the marked node
                exammarked.Elements(XMLSchemaConstants.KEY_CLIENT_SUMMARY_SECTIONS)
                          .Elements(XMLSchemaConstants.KEY_CLIENT_SUMMARY_SECTION)
                          .SingleOrDefault(a => a.Attribute(XMLSchemaConstants.KEY_CLIENT_SUMMARY_SECTION_ID) == sectionId)
                          .ReplaceWith(reMarkedSection);
            }
            return bmf.BuildFullReturn(exammarked.ToString(), 0);
        }

        /// <summary>
        /// Marks from the in-memory m_StructureXml, copied into an XDocument through a navigator,
        /// rather than re-reading the stored structure.
        /// </summary>
        public override string GetResultForSection(int sectionId)
        {
            XDocument fileToMark = XDocument.Load(m_StructureXml.CreateNavigator().ReadSubtree());
            var sectionMarkingResult = m_examMarkerController.MarkSection(fileToMark, sectionId, this);

            return bmf.BuildFullReturn(sectionMarkingResult.ToString(), 0);
        }

        /// <summary>
        /// Returns a lone section element whose candidate percentage attribute holds
        /// UserPercentage, or 0 when the marker gives no percentage.
        /// </summary>
        public override string GetSectionPercentage(string sectionId)
        {
            XDocument fileToMark = XDocument.Load(m_StructureXml.CreateNavigator().ReadSubtree());
            SectionMarkResult markResult = m_examMarkerController.GetSectionPercentage(fileToMark, sectionId, this);

            var xDocument = new XDocument(new XElement(XMLSchemaConstants.KEY_CLIENT_SECTION,
                new XAttribute(XMLSchemaConstants.KEY_CLIENT_SECTION_CANDIDATEPERCENTAGE,
                    markResult.UserPercentage.HasValue ?
                     (markResult.UserPercentage) : 0)));
            return bmf.BuildFullReturn(xDocument.ToString(), 0);
        }

        /// <summary>
        /// Computes the outcome from the in-memory structure and writes it as an integer onto the
        /// first section with that id and a positive length. The whole structure is then saved
        /// encrypted under Keycode. Errors from GetSectionOutcome are not wrapped; only a failed
        /// update or save, including no matching non-dummy section, becomes EXAM_MARKING_FAILURE.
        /// </summary>
        public override SectionMarkResult GetMarkedSectionOutcome(int sectionId)
        {

            XDocument myStructureXml = XDocument.Load(m_StructureXml.CreateNavigator().ReadSubtree());

            XElement sectionsElements = myStructureXml.XPathSelectElement(XMLSchemaConstants.KEY_CLIENT_SECTIONS);

            var sectionMarkResult = this.m_examMarkerController.GetSectionOutcome(myStructureXml, sectionId.ToString(), this);
            try
            {
                sectionsElements.Descendants(XMLSchemaConstants.KEY_CLIENT_SECTION)
                                .First(
                                        a =>
                                        a.Attribute(XMLSchemaConstants.KEY_CLIENT_SECTION_ID).Value ==
                                        sectionId.ToString() && (int)a.Attribute(XMLSchemaConstants.KEY_CLIENT_SECTION_LENGTH) > 0)
                                .SetAttributeValue(XMLSchemaConstants.KEY_CLIENT_SECTION_OUTCOME, (int)sectionMarkResult.Outcome);
                var newStructureString = myStructureXml.ToString(SaveOptions.DisableFormatting);
                m_data.UpdateStructureXml(Keycode,
                                          m_Encryptor.Encrypt(newStructureString, m_EncryptionPasswordForLocalData));
            }
            catch (Exception e)
            {
                m_logger.LogCriticalError(e.Message,
                                            "CLocalExamHTML",
                                            "GetMarkedSectionOutcome",
                                            864);
                throw new CCoreException(
                                            EErrorCodes.EXAM_MARKING_FAILURE);
            }

            return sectionMarkResult;
        }

        /// <summary>
        /// Loads the item XML from the extracted package folder and decrypts it in one of two
        /// formats. A missing file throws FileNotFoundException carrying the path.
        /// </summary>
        public override string GetDecryptedPageXML(string itemId, string versionNumber)
        {
            string returnValue = null;

            var file = System.IO.Path.Combine(GetItemContentPath(itemId, versionNumber), string.Concat(itemId, FileExtension.ItemXml));
            if (!System.IO.File.Exists(file))
            {
                throw new System.IO.FileNotFoundException("Unable to find the item file to decrypt.", file);
            }

            var xml = System.IO.File.ReadAllText(file);

            // length is the index where the seven-character closing tag would start, so a
            // 30-character text gives 23. Texts under 7 characters fail the first test, which
            // keeps every index in range.
            int length = xml.Length - 7;
            //The file is encrypted!
            if (length > -1 &&
                xml[0] == '<' &&
                xml[1] == 'd' &&
                xml[2] == 'a' &&
                xml[3] == 't' &&
                xml[4] == 'a' &&
                xml[5] == '>' &&
                xml[length] == '<' &&
                xml[length + 1] == '/' &&
                xml[length + 2] == 'd' &&
                xml[length + 3] == 'a' &&
                xml[length + 4] == 't' &&
                xml[length + 5] == 'a' &&
                xml[length + 6] == '>')
            {
                // In the envelope form, the encrypted payload is the WebLocation child's text,
                // decrypted with the standard encryption.
                string encryptedString = XElement.Parse(xml).Element("WebLocation").Value;

                returnValue = this.m_standardEncryption.Decrypt(encryptedString);

            }
            else
            {
                // Otherwise the file's raw bytes are decrypted with the advanced key and decoded
                // as UTF-16 through Encoding.Unicode.
                byte[] bytes = AdvancedEncryption.Decrypt(System.IO.File.ReadAllBytes(file),
                    m_encryptionConstants.GetAdvancedEncryptionKey());
                returnValue = new string(System.Text.Encoding.Unicode.GetChars(bytes));
            }
            return returnValue;
        }

        public override void SetCandidateInteractionResponseInLogs(string responseArgs, EFlashCommunicationTypes communicationType, bool isUserNavigation=false)
        {
            // In resilience mode, user-navigation responses are not logged. Every other response
            // is wrapped with the exam instance id and passed to the base overload.
            if (m_isHtmlResilience && isUserNavigation) return;
            SetCandidateInteractionResponseInLogs(new CandidateInteractionLogs(ExamInstanceId, responseArgs, communicationType));
        }

        public override int GetAwaitingUploadExamCount()
        {
            DataTable AwaitingUploadCandidates;
            int AwaitingUploadExamsCount = 0;
            int i = 0;
            // Counts across every local database suffix, and leaves m_data pointing at the last
            // suffix in the list.
            List<string> suffix = m_data.GetListOfDatabasesSuffixes();
            foreach(string s in suffix)
            {
                m_data.ChangeToPointAtSuffix(s);
                AwaitingUploadCandidates = m_data.GetExamsOfState(2); //Values(2,3) Awaiting upload
                i = 0;
                while (i < AwaitingUploadCandidates.Rows.Count)
                {
                    var candidateRow = AwaitingUploadCandidates.Rows[i];
                    // Only rows whose LastAttempt converts to an empty string are counted, and
                    // DBNull converts to "". Rows with DBNull, "" and a filled timestamp give a
                    // count of 2.
                    if (candidateRow["LastAttempt"].ToString() != "")
                    {
                        if(!string.IsNullOrEmpty(candidateRow["LastAttempt"].ToString()))
                        {
                            i++;
                            continue;
                        }
                    }
                    AwaitingUploadExamsCount++;
                    i++;
                }
            }
            return AwaitingUploadExamsCount;
        }
    }
}
