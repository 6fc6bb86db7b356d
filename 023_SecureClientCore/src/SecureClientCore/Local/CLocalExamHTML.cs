/*
 * Runs a locally stored HTML exam. It merges each candidate navigation response into the encrypted
 * exam structure, marks the items that were attempted, and builds exam, section and percentage
 * results from that structure. MarkHtmlExam sets m_keycode, m_keycodeRoot and m_ItemsRoot, which
 * the item path helpers compare against. GetItemContentPath unpacks items on demand and evicts the
 * item that was unpacked before it, and it feeds the decryption of item XML, page XML and HTML
 * package copies. setItemAndResponseData must run before MarkHtmlExam, because the marker reads
 * the ItemViewed values and saved responses that it writes. Before reading, GetResultForExam calls
 * MarkHtmlExam, which re-saves the structure.
 */
using TelreVik;
using CefSharp;
using SecureClientCore.Attachments;
using SecureClientCore.CDNResources;
using SecureClientCore.CommandLineArgs;
using SecureClientCore.Data;
using SecureClientCore.Data.Services.Documents;
using SecureClientCore.Local.Enums;
using SecureClientCore.Local.Models;
using SecureClientCore.Local.Storages;
using SecureClientCore.Model.ExamStructure;
using SecureClientCore.StyleProfile;
using SecureClientCore.Utility;
using SecureClientCore.Utility.ExecutionWithRetries;
using SecureClientCore.Web;
using Surpass.BusinessLogic.Marking.PageMarking;
using Surpass.BusinessLogic.Marking.PageMarking.Interfaces;
using Surpass.BusinessLogic.Marking.SectionMarking;
using Surpass.BusinessLogic.Marking.SectionMarking.Interfaces;
using Surpass.Common.DesktopManagement;
using Surpass.Common.Encryption;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Resources;
using System.Security;
using System.Text;
using System.Threading;
using System.Timers;
using System.Web;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;

namespace SecureClientCore.Local
{
    /// <summary>
    /// Specialises CLocalExam for HTML exams by overriding structure merging, marking, item content
    /// resolution and result building. Persistent state lives in the encrypted structure XML held
    /// by m_data. The dictionaries below are in-memory caches that last as long as this instance.
    /// </summary>
    public class CLocalExamHTML : CLocalExam
    {
        public const string ATTRIBUTE_SECTION_FEEDBACK_VIEWED = "sectionFeedbackViewed";

        /// <summary>
        /// Set from the constructor flag. When true, a missing UserMark attribute reads as "0.00"
        /// instead of failing, and user-navigation interaction logs are dropped.
        /// </summary>
        private readonly bool m_isHtmlResilience;
        /// <summary>
        /// Maps "keycode-itemId-version" to an unpacked item folder. GetItemContentPath clears it
        /// before every add, so after the first add it holds exactly one entry.
        /// </summary>
        private readonly Dictionary<string, string> m_unpackagedItemPaths = new Dictionary<string, string>();
        /// <summary>
        /// Static, so every instance of this class shares one lock, even though the caches it
        /// guards belong to each instance.
        /// </summary>
        private static readonly object m_lock = new object();
        /// <summary>
        /// Maps "itemId_version" to the folder an HTML package was copied into.
        /// extractItemFilesToItemFolder records each key once, GetHtmlPackageFilePath reads it, and
        /// nothing here removes entries.
        /// </summary>
        private readonly Dictionary<string, string> _htmlPackageItemPaths = new Dictionary<string, string>();
        /// <summary>
        /// Holds decrypted item XML bytes keyed by "itemId-version" without the keycode. Each pair
        /// is decrypted once and then served from memory.
        /// </summary>
        private readonly Dictionary<string, byte[]> _decryptedItemXmls = new Dictionary<string, byte[]>();
        private readonly IItemWorkspaceManager m_itemWorkspaceManager;
        private readonly IExamStructureStorage m_examStructureStorage;
        private readonly string htmlPackagePath;
        private const string htmlPackage = "htmlpackage";

        public CLocalExamHTML(
            IConstants constants, IAssessmentService anAssessmentService,
            IAssessmentServiceResolver anAssessmentServiceResolver, IData aDataRef,
            IStyleProfileController styleProfile, ICDNResourceController cdnResourceController,
            IExamMarkerController examMarkerController, IHelperMethods helperMethods,
            IQuestionPickerAdapterFactory questionPickerAdapterFactory, IDesktopProcessManager desktopProcessManager,
            ICommandLineArgs commandLineArgs, IInvigilateService invigilateService, ILockDownClass lockDownClass,
            IItemWorkspaceManager itemWorkspaceManager, IAttachmentController attachmentController,
            IExamStructureStorage examStructureStorage, IDocumentsService documentsService,
            ICandidateTokenStorage candidateTokenStorage, IExecutionWithRetriesService executionWithRetriesService,
            IAdvancedEncryptionKeyProvider advancedEncryptionKeyProvider, IEncryptionConstants encryptionConstants, bool isHtmlResilience = false, bool shouldResisterExitEvent = true) :
            base(
                constants, anAssessmentService, anAssessmentServiceResolver, aDataRef,
                styleProfile, cdnResourceController, examMarkerController, helperMethods, questionPickerAdapterFactory,
                desktopProcessManager, commandLineArgs, invigilateService, lockDownClass, attachmentController,
                documentsService, candidateTokenStorage, executionWithRetriesService,
                advancedEncryptionKeyProvider, encryptionConstants, shouldResisterExitEvent: shouldResisterExitEvent)
        {
            // These three values stay in this class. The base constructor receives every other
            // dependency.
            m_isHtmlResilience = isHtmlResilience;
            m_itemWorkspaceManager = itemWorkspaceManager;
            m_examStructureStorage = examStructureStorage;
        }

        #region Methods

        /// <summary>
        /// Reads the decrypted structure for the stored m_keycode, not for the argument, and
        /// returns it after setCurrentItemForBranching has adjusted it.
        /// </summary>
        public override string GetExamScript(BatteryKeycode currentKeycodeParams)
        {
            var result = m_data.GetDecryptedStructureXml(m_keycode);
            result = setCurrentItemForBranching(result);

            return result;
        }

        #region MarkHtmlExam

        /// <summary>
        /// keyCode must have more than 11 characters. Everything after the first 11 becomes the
        /// static client code, and Substring throws for a shorter key.
        /// </summary>
        public override void MarkHtmlExam(string keyCode)
        {
            m_keycode = keyCode;
            CHelperMethods.ClientCode = keyCode.Substring(11);
            // GetItemContentPath and GetItemWorkspacePath compare paths against these roots, so
            // they are set before any item content is resolved in the loop below.
            m_keycodeRoot = m_helperMethods.GetLocalStoragePath()+keyCode;
            m_ItemsRoot = m_keycodeRoot + @"\" + m_constants.LOCAL_FILESTORAGE_PATH_FOR_ITEMS;
            // The structure is read and parsed outside the try, so a failure here escapes as its
            // own exception instead of being turned into CouldNotDecrypt.
            var examStructure = m_data.GetDecryptedStructureXml(keyCode);
            var examStructureXml = XDocument.Parse(examStructure);
            var itemsXml = examStructureXml.XPathSelectElement("Exam/Itemsxml");
            
            // The in-memory copy is built only the first time, from the structure as it stands
            // before the marks below. GetResultForSection and GetSectionPercentage later mark from
            // it.
            if (m_StructureXml == null)
            {
                m_StructureXml = new XmlDocument();
                m_StructureXml.LoadXml(examStructure);
            }
            try
            {
                var watch = new Stopwatch();
                watch.Start();

                // setItemAndResponseData copies the response's ItemAttempted value into
                // ItemViewed, so only attempted items are marked. A missing attribute counts as 0,
                // and a non-integer value throws into the catch.
                foreach (var itemXml in itemsXml.Descendants("Item"))
                {
                    var itemId = itemXml.Attribute("ID").Value;
                    var itemVersion = itemXml.Attribute("Version").Value;
                    var itemAttempted = (int?)itemXml.Attribute("ItemViewed") ?? 0;

                    if (itemAttempted == 0)
                    {
                        continue;
                    }

                    // Decrypting the page can unpack this item through GetItemContentPath, which
                    // replaces whichever item was unpacked before it.
                    var itemResponseXml = XElement.Parse(GetDecryptedPageXML(itemId, itemVersion));

                    // Each attempted item must already hold SavedResponses/ResponseXml/Response,
                    // as written by setItemAndResponseData. PageMarker scores that response
                    // against the item's decrypted page definition.
                    var responseXml = itemXml.Element("SavedResponses").Element("ResponseXml").Element("Response");
                    IMarkedPage markedPage = new PageMarker().MarkPage(itemResponseXml, responseXml);

                    // The UserMark attribute must already exist on the item. The mark is also
                    // mirrored as userMark onto the matching lower-case item in the sections
                    // structure, when one is found.
                    var attr = itemXml.Attribute("UserMark");
                    attr.Value = markedPage.Mark.ToString();
                    examStructureXml.XPathSelectElement($"{CConstants.STRUCTURE_SECTIONS_XPATH}/item[@id='{itemId}']")?.SetAttributeValue("userMark", attr.Value);
                }

                // All marks are encrypted and saved in one write after the loop, so a failure on
                // any item leaves the stored structure as it was.
                var newXml = examStructureXml.ToString(SaveOptions.DisableFormatting);

                var encryptedXml2 = m_Encryptor.Encrypt(newXml, m_EncryptionPasswordForLocalData, true);
                m_data.UpdateStructureXml(keyCode, encryptedXml2);

                // Elapsed is read before Stop. The logged duration covers marking every item plus
                // encrypting and saving the structure.
                var time = watch.Elapsed;
                watch.Stop();

                var message = $"{keyCode} is marked for {time}";
                m_logger.LogDebugEvent(message, "CLocalExamHTML", "MarkHtmlExam");
            }
            catch (Exception exception)
            {
                // Every failure inside the try, whatever its cause, is logged by message only and
                // rethrown as CouldNotDecrypt. The original exception is not attached.
                m_logger.LogCriticalError(exception.Message, "CLocalExamHTML", "MarkHtmlExam");
                throw new CCoreException(EErrorCodes.CouldNotDecrypt);
            }
        }

        #endregion

        #region private read only methods

        /// <summary>
        /// Copies one navigation response document into myStructureDoc in place. Section-level
        /// values come first, then per-item attributes, saved responses and marking data. The
        /// caller is responsible for saving the structure document afterwards.
        /// </summary>
        protected override void setItemAndResponseData(XmlDocument myNavDoc, XmlDocument myStructureDoc)
        {
            try
            {
                XmlNode sectionNode = null;
                sectionNode = myNavDoc.SelectSingleNode("/Exam/Response/Section");
                XmlNode examFeedback = myNavDoc.SelectSingleNode("/Exam/Response/ExamFeedBack");

                // A navigation document without an Exam/Response/Section carrying a non-empty ID
                // is rejected as undecryptable before anything is written.
                if (sectionNode == null || string.IsNullOrEmpty(sectionNode.Attributes["ID"].Value))
                {
                    throw new CCoreException(EErrorCodes.CouldNotDecrypt);
                }

                var sectionid = sectionNode.Attributes["ID"].Value;
                if (sectionNode.Attributes["sectionDefaultNav"] == null &&
                    myNavDoc.SelectSingleNode($"/Exam/Response/Section[@ID='{sectionid}']") == null)
                {
                    throw new CCoreException(EErrorCodes.CouldNotDecrypt);
                }

                // Everything written below goes under Exam/Itemsxml. A structure without it is
                // reported as corrupt rather than undecryptable.
                XmlNode structureExamNode = myStructureDoc.SelectSingleNode("/Exam/Itemsxml");
                if (structureExamNode == null)
                {
                    throw new CCoreException(EErrorCodes.LocalExamStructureCorrupt);
                }

                // save data;
                var feedBackHTML = sectionNode.Attributes["feedBackHTML"] != null
                                       ? sectionNode.Attributes["feedBackHTML"].Value
                                       : null;
                var totalTimeString = sectionNode.Attributes["totaltime"] != null
                                          ? sectionNode.Attributes["totaltime"].Value
                                          : null;
                var currentTimerString = sectionNode.Attributes["currentTimer"] != null
                                             ? sectionNode.Attributes["currentTimer"].Value
                                             : null;
                var showRemainingTime = sectionNode.Attributes["showRemainingTime"] != null
                                            ? sectionNode.Attributes["showRemainingTime"].Value
                                            : null;
                var progressBar = sectionNode.Attributes["progressBar"] != null
                                      ? sectionNode.Attributes["progressBar"].Value
                                      : null;
                // examFeedback is dereferenced directly, so the navigation document must contain
                // Exam/Response/ExamFeedBack, even when that element has no feedBackHTML child.
                var examsFeedBackHTML = examFeedback.SelectSingleNode("./feedBackHTML") != null
                                            ? examFeedback.SelectSingleNode("./feedBackHTML").InnerText
                                            : null;

                // updaet the section viewed status
                var sectionViewedUpdated = false;
                // The marking response may name a current section that exists in the structure,
                // either as an item's Section attribute or as a Section element. In that case the
                // section-level copy below is skipped and only item data is merged.
                var markingResponseNode = myNavDoc.SelectSingleNode("/Exam/Response/MarkingResponse/SectionOutcomes");

                if (markingResponseNode != null && markingResponseNode.Attributes["currentSectionID"] != null)
                {
                    var currentsectionOutcome = markingResponseNode.Attributes["currentSectionID"].Value;
                    if (structureExamNode.SelectSingleNode($"Item[@Section='{currentsectionOutcome}']") != null)
                    {
                        sectionViewedUpdated = true;
                    }
                    else
                    {
                        if (structureExamNode.SelectSingleNode($"Section[@ID='{currentsectionOutcome}']") != null)
                        {
                            sectionViewedUpdated = true;
                        }
                    }
                }

                if (!sectionViewedUpdated)
                {
                    // With no applicable marking outcome, checkCurrentSectionID decides whether
                    // this navigation section is current. If it is not, the method returns before
                    // any item response is merged.
                    if (!checkCurrentSectionID(sectionid))
                    {
                        return;
                    }

                    // A section missing from the structure passes only if the navigation document
                    // holds it. Otherwise the timer and feedback values read above are copied onto
                    // the structure's Section element.
                    var navSection = structureExamNode.SelectSingleNode($"Section[@ID='{sectionid}']");

                    if (navSection == null)
                    {
                        if (myNavDoc.SelectSingleNode($"/Exam/Response/Section[@ID='{sectionid}']") == null)
                        {
                            throw new CCoreException(EErrorCodes.CouldNotDecrypt);
                        }
                    }

                    else
                    {
                        if (feedBackHTML != null)
                        {
                            if (navSection.SelectSingleNode("./feedBackHTML") != null)
                            {
                                navSection.Attributes["feedBackHTML"].Value = feedBackHTML;
                            }
                            else
                            {
                                var attr = myStructureDoc.CreateAttribute("feedBackHTML");
                                attr.Value = feedBackHTML;
                                navSection.Attributes.Append(attr);
                            }
                        }

                        if (totalTimeString != null)
                        {
                            if (navSection.SelectSingleNode("./totalTimeString") != null)
                            {
                                navSection.Attributes["totalTimeString"].Value = totalTimeString;
                            }
                            else
                            {
                                var attr = myStructureDoc.CreateAttribute("totalTimeString");
                                attr.Value = totalTimeString;
                                navSection.Attributes.Append(attr);
                            }
                        }

                        if (currentTimerString != null)
                        {
                            if (navSection.SelectSingleNode(string.Format("./{0}", "currentTimer")) != null)
                            {
                                navSection.Attributes["currentTimer"].Value = currentTimerString;
                            }
                            else
                            {
                                var attr = myStructureDoc.CreateAttribute("currentTimer");
                                attr.Value = currentTimerString;
                                navSection.Attributes.Append(attr);
                            }
                        }

                        if (showRemainingTime != null)
                        {
                            var attr = myStructureDoc.SelectSingleNode("./showRemainingTime");
                            if (attr != null)
                            {
                                attr.InnerText = showRemainingTime;
                            }
                        }

                        if (progressBar != null)
                        {
                            var attr = myStructureDoc.SelectSingleNode("./progressBar");
                            if (attr != null)
                            {
                                attr.InnerText = progressBar;
                            }
                        }

                        // The exam-level feedback is stored as element text. If no FeedBackHTML
                        // node is found, a new one is appended under the document's root Job
                        // element, which must then exist.
                        if (examsFeedBackHTML != null)
                        {
                            var attr = myStructureDoc.SelectSingleNode("./FeedBackHTML");
                            if (attr == null)
                            {
                                attr = myStructureDoc.SelectSingleNode("./Job").AppendChild(
                                    myStructureDoc.CreateElement("FeedBackHTML"));
                            }

                            attr.InnerText = examsFeedBackHTML;
                        }
                    }
                }

                // Each response item updates the structure item with the same ID. Items with no
                // attributes are skipped, and an ID missing from the structure aborts the merge
                // with UnexpectedCandidateResponse.
                foreach (XmlElement responseItem in myNavDoc.SelectNodes("/Exam/Response/Exam/ResponseXml/Response/Item")
                             )
                {
                    if (responseItem.Attributes.Count == 0 &&
                        myNavDoc.SelectNodes("/Exam/Response/Exam/ResponseXml/Job") != null)
                    {
                        continue;
                    }

                    // Throws LocalStorageCorrupt for a missing required attribute before the
                    // structure item is touched, so a bad item leaves earlier items updated and
                    // later ones untouched.
                    GetItemAttributeData(
                        responseItem,
                        out var itemId,
                        out var userAnswered,
                        out var viewingTime,
                        out var userMark,
                        out var flagged,
                        out var itemVersion,
                        out var userCompleted,
                        out var mediaPlaysRemaining,
                        out var sessionIndex,
                        out var callIndex);

                    var structureItem = structureExamNode.SelectSingleNode($"Item[@ID='{itemId}']");
                    if (structureItem == null)
                    {
                        throw new CCoreException(EErrorCodes.UnexpectedCandidateResponse);
                    }

                    // ItemViewed receives the response's ItemAttempted value. This block and the
                    // ones after it each create the attribute on the first save and overwrite it
                    // on later saves.
                    XmlNode structureItemSeenAttr = null;
                    structureItemSeenAttr = structureItem.SelectSingleNode("@ItemViewed");
                    if (structureItemSeenAttr == null)
                    {
                        var attr = myStructureDoc.CreateAttribute("ItemViewed");
                        attr.Value = userAnswered;
                        structureItem.Attributes.Append(attr);
                    }

                    else
                    {
                        structureItemSeenAttr.Value = userAnswered;
                    }

                    XmlNode structureItemCompleteAttr = null;
                    structureItemCompleteAttr = structureItem.SelectSingleNode("@Complete");
                    if (structureItemCompleteAttr == null)
                    {
                        var attr = myStructureDoc.CreateAttribute("Complete");
                        attr.Value = userCompleted;
                        structureItem.Attributes.Append(attr);
                    }

                    else
                    {
                        structureItemCompleteAttr.Value = userCompleted;
                    }

                    XmlNode structureItemMarkAttr = null;
                    structureItemMarkAttr = structureItem.SelectSingleNode("@Mark");
                    if (structureItemMarkAttr == null)
                    {
                        var attr = myStructureDoc.CreateAttribute("Mark");
                        attr.Value = userMark;
                        structureItem.Attributes.Append(attr);
                    }

                    else
                    {
                        structureItemMarkAttr.Value = userMark;
                    }

                    XmlNode structureItemTimeAttr = null;
                    structureItemTimeAttr = structureItem.SelectSingleNode("@TimeSpent");
                    if (structureItemTimeAttr == null)
                    {
                        var attr = myStructureDoc.CreateAttribute("TimeSpent");
                        attr.Value = viewingTime;
                        structureItem.Attributes.Append(attr);
                    }

                    else
                    {
                        structureItemTimeAttr.Value = viewingTime;
                    }

                    XmlNode structureItemFlaggedAttr = null;
                    structureItemFlaggedAttr = structureItem.SelectSingleNode("@Flagged");
                    if (structureItemFlaggedAttr == null)
                    {
                        var attr = myStructureDoc.CreateAttribute("Flagged");
                        attr.Value = flagged;
                        structureItem.Attributes.Append(attr);
                    }

                    else
                    {
                        structureItemFlaggedAttr.Value = flagged;
                    }

                    XmlNode structureItemMediaAttr = null;
                    structureItemMediaAttr = structureItem.SelectSingleNode("@MediaPlaysRemaining");
                    if (structureItemMediaAttr == null)
                    {
                        var attr = myStructureDoc.CreateAttribute("MediaPlaysRemaining");
                        attr.Value = mediaPlaysRemaining;
                        structureItem.Attributes.Append(attr);
                    }
                    else
                    {
                        structureItemMediaAttr.Value = mediaPlaysRemaining;
                    }

                    XmlNode structureSessionIndex = null;
                    structureSessionIndex = structureItem.SelectSingleNode("@SessionIndex");
                    if (structureSessionIndex == null)
                    {
                        var attr = myStructureDoc.CreateAttribute("SessionIndex");
                        attr.Value = sessionIndex;
                        structureItem.Attributes.Append(attr);
                    }
                    else
                    {
                        structureSessionIndex.Value = sessionIndex;
                    }

                    XmlNode structureCallIndex = null;
                    structureCallIndex = structureItem.SelectSingleNode("@CallIndex");
                    if (structureCallIndex == null)
                    {
                        var callIndexAttribute = myStructureDoc.CreateAttribute("CallIndex");
                        callIndexAttribute.Value = callIndex;
                        structureItem.Attributes.Append(callIndexAttribute);
                    }
                    else
                    {
                        structureCallIndex.Value = callIndex;
                    }

                    // ItemRevision counts saves. It starts at "0", and each later save adds one,
                    // so "3" becomes "4". An unparsable value reads as 0 and becomes "1".
                    XmlNode structureItemRevisionAttr = null;
                    structureItemRevisionAttr = structureItem.SelectSingleNode("@ItemRevision");
                    if (structureItemRevisionAttr == null)
                    {
                        var attr = myStructureDoc.CreateAttribute("ItemRevision");
                        attr.Value = "0";
                        structureItem.Attributes.Append(attr);
                    }
                    else
                    {
                        int.TryParse(structureItemRevisionAttr.Value, out var revision);
                        revision += 1;
                        structureItemRevisionAttr.Value = revision.ToString();
                    }

                    // Created if absent, so that both the response copy and the marking step below
                    // have a SavedResponses parent to write into.
                    XmlNode structureResponses = null;
                    structureResponses = structureItem.SelectSingleNode("SavedResponses");
                    if (structureResponses == null)
                    {
                        var responsesElement = myStructureDoc.CreateElement("SavedResponses");
                        structureItem.AppendChild(responsesElement);

                        structureResponses = structureItem.SelectSingleNode("SavedResponses");
                    }

                    // Saved answers come from the navigation section's own Item element, not from
                    // the response list being iterated. If that element has no Responses child,
                    // the previously saved answers are kept.
                    var navigationItem = myNavDoc.SelectSingleNode($"/Exam/Response/Section/Item[@ID='{itemId}']");

                    if (navigationItem != null)
                    {
                        var navigationResponse = navigationItem.SelectSingleNode("Responses");

                        if (navigationResponse != null)
                        {
                            var importedResponseNode = myStructureDoc.ImportNode(navigationResponse, true);
                            var responseXml = navigationItem.SelectSingleNode("ResponseXml");
                            XmlNode importedResponseXml = null;

                            if (responseXml != null)
                            {
                                importedResponseXml = myStructureDoc.ImportNode(responseXml, true);
                            }

                            // Cleared only after both nodes have been imported, then refilled with
                            // Responses and, if present, ResponseXml. The stored answers are
                            // replaced as a whole, never merged.
                            structureResponses.RemoveAll();
                            structureResponses.AppendChild(importedResponseNode);

                            if (importedResponseXml != null)
                            {
                                structureResponses.AppendChild(importedResponseXml);
                            }
                        }
                    }

                    // the marking structure's item (assessment/section/item: 007, the branching picker and the section
                    // marker read it) takes the saved answer as its page response (userData/p), the attempt and the time;
                    // MarkHtmlExam gives it its mark
                    var markingItem = (XmlElement)myStructureDoc.SelectSingleNode($"{CConstants.STRUCTURE_SECTIONS_XPATH}/item[@id='{itemId}']");
                    var savedResponse = structureResponses.SelectSingleNode("ResponseXml/Response");
                    if (markingItem != null && savedResponse != null)
                    {
                        // Parsing OuterXml makes a detached copy, so renaming it leaves the
                        // SavedResponses copy unchanged.
                        var page = XElement.Parse(savedResponse.OuterXml);
                        page.Name = "p";
                        var userData = markingItem.SelectSingleNode("userData") ?? markingItem.AppendChild(myStructureDoc.CreateElement("userData"));
                        userData.InnerXml = page.ToString(SaveOptions.DisableFormatting);
                        markingItem.SetAttribute("userAttempted", userAnswered);
                        markingItem.SetAttribute("viewingTime", viewingTime);
                    }
                }
            }
            catch (XmlException ex)
            {
                // Only XML errors are translated here, into LocalStorageCorrupt with the inner
                // exception passed on. CCoreExceptions thrown above propagate unchanged.
                m_logger.LogCriticalError(ex.Message, "CLocalExamHTML", "SetQuestionAndResponseData");
                throw new CCoreException(ex.InnerException, EErrorCodes.LocalStorageCorrupt);
            }
        }

        /// <summary>
        /// Reads a response item's attributes into strings that each default to empty. ID,
        /// ItemAttempted, ViewingTime, Flagged and Complete are required, and any missing one is
        /// logged and thrown as LocalStorageCorrupt. Version, MediaPlaysRemaining, CallIndex and
        /// SessionIndex are optional.
        /// </summary>
        public override void GetItemAttributeData(
            XmlNode myItemNode, out string myItemIdString, out string myUserAttemptedString, out string myViewingTimeString,
            out string myUserMarkString, out string myFlaggedString, out string myItemVersionString, out string myUserCompletedString,
            out string myMediaPlaysString, out string sessionIndexString, out string callIndexString)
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

            var itemIdNode = myItemNode.SelectSingleNode("@ID");

            if (itemIdNode == null)
            {
                m_logger.LogCriticalError("Structure corrupt", "CLocalExamHTML", "GetItemAttributeData");
                throw new CCoreException(EErrorCodes.LocalStorageCorrupt);
            }

            myItemIdString = itemIdNode.Value;

            var userAnsweredNode = myItemNode.SelectSingleNode("@ItemAttempted");
            if (userAnsweredNode == null)
            {
                m_logger.LogCriticalError("Structure corrupt", "CLocalExamHTML", "GetItemAttributeData");
                throw new CCoreException(EErrorCodes.LocalStorageCorrupt);
            }

            myUserAttemptedString = userAnsweredNode.Value;

            var viewingTimeNode = myItemNode.SelectSingleNode("@ViewingTime");
            if (viewingTimeNode == null)
            {
                m_logger.LogCriticalError("Structure corrupt", "CLocalExamHTML", "GetItemAttributeData");
                throw new CCoreException(EErrorCodes.LocalStorageCorrupt);
            }

            myViewingTimeString = viewingTimeNode.Value;

            var userMarkNode = myItemNode.SelectSingleNode("@UserMark");

            // UserMark is required unless the resilience flag is set, in which case a missing mark
            // reads as "0.00" so marking can continue.
            if (userMarkNode == null)
            {
                if (!m_isHtmlResilience)
                {
                    m_logger.LogCriticalError("Structure corrupt", "CLocalExamHTML", "GetItemAttributeData");
                    throw new CCoreException(EErrorCodes.LocalStorageCorrupt);
                }

                myUserMarkString = "0.00";
            }
            else
            {
                myUserMarkString = userMarkNode.Value;
            }

            var flaggedNode = myItemNode.SelectSingleNode("@Flagged");
            if (flaggedNode == null)
            {
                m_logger.LogCriticalError("Structure corrupt", "CLocalExamHTML", "GetItemAttributeData");
                throw new CCoreException(EErrorCodes.LocalStorageCorrupt);
            }

            myFlaggedString = flaggedNode.Value;

            var itemVersionNode = myItemNode.SelectSingleNode("@Version");
            if (itemVersionNode != null)
            {
                myItemVersionString = itemVersionNode.Value;
            }

            var userCompletedNode = myItemNode.SelectSingleNode("@Complete");
            if (userCompletedNode == null)
            {
                m_logger.LogCriticalError("Structure corrupt", "CLocalExamHTML", "GetItemAttributeData");
                throw new CCoreException(EErrorCodes.LocalStorageCorrupt);
            }

            myUserCompletedString = userCompletedNode.Value;

            var userMediaPlaysRemaining = myItemNode.SelectSingleNode("@MediaPlaysRemaining");
            if (userMediaPlaysRemaining != null)
            {
                myMediaPlaysString = userMediaPlaysRemaining.Value;
            }

            var callIndex = myItemNode.SelectSingleNode("@CallIndex");

            if (callIndex != null)
            {
                callIndexString = callIndex.Value;
            }

            var sessionIndex = myItemNode.SelectSingleNode("@SessionIndex");
            if (sessionIndex != null)
            {
                sessionIndexString = sessionIndex.Value;
            }
        }

        #endregion

        #region Item Content Path/HTMLPackagePath Methods

        /// <summary>
        /// Returns null unless the document list for this file and exam instance is XML with a
        /// numeric documentLength. That length is passed to GetUploadedDocument, which fills result
        /// through the ref argument.
        /// </summary>
        public override byte[] GetBytesFileAttach(string fileId)
        {
            byte[] result = null;
            var data = _documentsService.GetDocumentListForItem(fileId, ExamInstanceId);

            if (data.Contains("<?xml"))
            {
                var documentXml = new XmlDocument();
                documentXml.LoadXml(data);

                if (int.TryParse(documentXml.SelectSingleNode("//documentLength").InnerText, out var documentLength))
                {
                    _documentsService.GetUploadedDocument(fileId, ExamInstanceId, documentLength, ref result);
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the folder an item was unpacked into. It unpacks through PrepareItem when the
        /// key is not cached or forceNewPath is set. For example, keycode K, item 12 and version 3
        /// give the key "K-12-3", and a null keycode simply drops the first part.
        /// </summary>
        public override string GetItemContentPath(string itemId, string itemVersion, bool forceNewPath = false)
        {
            var key = $@"{m_keycode ?? string.Empty}-{itemId}-{itemVersion}";

            // The whole lookup runs under the static lock. The inner Monitor.Enter on the same
            // object re-enters it, which Monitor allows for the owning thread, and the recursive
            // call further down re-enters it the same way.
            lock (m_lock)
            {
            if (!m_unpackagedItemPaths.ContainsKey(key) || forceNewPath)
            {
                var lockTaken = false;

                try
                {
                    Monitor.Enter(m_lock, ref lockTaken);

                    if (!m_unpackagedItemPaths.ContainsKey(key) || forceNewPath)
                    {
                        // PrepareItem returns XML whose root's first child holds the unpacked
                        // folder path. itemVersion must parse as an int, or int.Parse throws.
                        var packagedItemPath = PrepareItem(itemId, int.Parse(itemVersion), false, false);

                        var doc = new XmlDocument();
                        doc.LoadXml(packagedItemPath);

                        var unPackagedItemPath = doc.DocumentElement.FirstChild.InnerText;

                        // HTML package content for the item, if it has any, is copied out before
                        // the new path is cached.
                        extractItemFilesToItemFolder(
                            unPackagedItemPath,
                            itemId,
                            itemVersion);

                        // Opening another item evicts the cached one. The workspace folder that
                        // contains the old item is deleted, IO errors there are only logged, and
                        // the cache is emptied before the new key is added.
                        if (m_unpackagedItemPaths.Any())
                        {
                            var firstItemPathInDictionary = m_unpackagedItemPaths.First();
                            var itemWorkspacePath = GetItemWorkspacePath(firstItemPathInDictionary.Value);

                            if (!string.IsNullOrWhiteSpace(itemWorkspacePath))
                            {
                                try
                                {
                                    if (Directory.Exists(itemWorkspacePath))
                                    {
                                        Directory.Delete(itemWorkspacePath, true);
                                    }
                                }
                                catch (IOException ex)
                                {
                                    m_logger.LogError(ex.ToString(), "CLocalExamHTML", "GetItemContentPath");
                                }
                            }

                            m_unpackagedItemPaths.Clear();
                        }

                        m_unpackagedItemPaths.Add(key, unPackagedItemPath);
                    }
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(m_lock);
                    }
                }
            }

            else if (m_unpackagedItemPaths.TryGetValue(key, out var itemPath) && itemPath != null &&
                     Directory.GetFiles(itemPath).Length == 0)
            {
                // A cached folder that still exists but holds no files is unpacked afresh by
                // recursing with forceNewPath set. The recursion replaces the cache entry that is
                // returned below.
                GetItemContentPath(itemId, itemVersion, true);
            }

            // Both branches leave the key present, so this returns either the fresh folder or the
            // cached one.
            return m_unpackagedItemPaths[key];
            }
        }

        /// <summary>
        /// Copies an item's package folder into a sibling F3H_HtmlPackages\itemId_version folder
        /// beside the item workspace, and records it for GetHtmlPackageFilePath. It returns early
        /// unless a folder named itemId.zip exists in the unpacked path and the item XML declares a
        /// packageItem element.
        /// </summary>
        private void extractItemFilesToItemFolder(
            string unzippedItemWorkspacePath, string itemId, string itemVersion)
        {
            try
            {
                var zippedItemPath = Path.Combine(unzippedItemWorkspacePath, $"{itemId}.zip");
                var isExist = Directory.Exists(zippedItemPath);

                if (!isExist || !extractZippedHtmlItems(unzippedItemWorkspacePath, itemId, itemVersion))
                {
                    return;
                }

                var htmlPackageKey = $"{itemId}_{itemVersion}";

                // The parent of the item workspace is the items root. So for workspace <root>\abc,
                // item 12 and version 3, the target is <root>\F3H_HtmlPackages\12_3.
                var unPackagedItemPath = Path.Combine(
                    Directory.GetParent(GetItemWorkspacePath(unzippedItemWorkspacePath)).FullName,
                    "F3H_HtmlPackages",
                    htmlPackageKey);

                if (!Directory.Exists(unPackagedItemPath))
                {
                    Directory.CreateDirectory(unPackagedItemPath);
                }

                HtmlPackagePathUtility.CopyDirectory(
                    zippedItemPath, unPackagedItemPath, true, true);

                // The path is recorded only the first time a key is seen. Later calls copy again
                // but keep the first recorded folder.
                if (_htmlPackageItemPaths.ContainsKey(htmlPackageKey) ||
                    !Directory.Exists(unPackagedItemPath))
                {
                    return;
                }

                _htmlPackageItemPaths.Add(htmlPackageKey, unPackagedItemPath);
            }
            catch (IOException ex)
            {
                // IO failures are logged with any inner exception message appended and rethrown as
                // LocalStorageCorrupt.
                var messageDetail = ex.Message;
                if (ex.InnerException != null)
                {
                    messageDetail += ex.InnerException.Message;
                }

                m_logger.LogCriticalError(
                    $"Cleaning Item Workspace ({itemId}): Exception caught in extractItemFilesToItemFolder() " + messageDetail,
                    "CLocalExamHTML", "extractItemFilesToItemFolder");
                throw new CCoreException(EErrorCodes.LocalStorageCorrupt);
            }
        }

        /// <summary>
        /// Decodes the decrypted item XML, possibly from the cache, as UTF-8 and strips its leading
        /// characters with removeBomBytes. It then reports whether any element carries
        /// type="packageItem".
        /// </summary>
        private bool extractZippedHtmlItems(
            string itemWorkspacePath, string itemId, string itemVersion)
        {
            var xmlContent = GetDecryptedItemXmlFromFileSystem(
                itemId, itemVersion, itemWorkspacePath);

            var xmlString = Encoding.UTF8.GetString(
                xmlContent, 0, xmlContent.Length);

            return XDocument.Parse(removeBomBytes(xmlString))
                .Descendants()
                .Any(e => (string) e.Attribute("type") == "packageItem");
        }

        /// <summary>
        /// Removes a fixed-length prefix measured from the declaration literal. '&lt;' sits at
        /// index 0 and the final '&gt;' at 37, so Remove(0, 39) drops the first 39 characters: the
        /// 38-character declaration plus one more. Text shorter than 39 characters throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        private string removeBomBytes(string text)
        {
            var xmlDeclaration = "<?xml version=\"1.0\" encoding=\"utf-8\"?>";
            var indexBomBegin = xmlDeclaration.IndexOf('<');
            var indexBomEnd = xmlDeclaration.LastIndexOf('>');
            return text.Remove(indexBomBegin, indexBomEnd + 2);
        }

        /// <summary>
        /// Returns null, not the empty string, when no package was recorded, because TryGetValue
        /// resets its out value. The key uses the same itemId_version form as
        /// extractItemFilesToItemFolder.
        /// </summary>
        public override string GetHtmlPackageFilePath(string itemId, int itemVersion)
        {
            var key = itemId + "_" + itemVersion;
            var result = string.Empty;
            _htmlPackageItemPaths.TryGetValue(key, out result);
            return result;
        }

        /// <summary>
        /// Returns the first folder below m_ItemsRoot that contains itemPath, or null when itemPath
        /// does not start with m_ItemsRoot (compared case-insensitively). For root R and path
        /// R\ab\cd the result is R\ab.
        /// </summary>
        private string GetItemWorkspacePath(string itemPath)
        {
            var tokenizerStartIndex = itemPath.IndexOf(m_ItemsRoot, StringComparison.OrdinalIgnoreCase);

            if (tokenizerStartIndex != 0)
            {
                return null;
            }

            var questionTokenId =
                (string.IsNullOrEmpty(m_ItemsRoot) ? itemPath : itemPath.Replace(m_ItemsRoot, "")).Split(
                    new[] { '\\' }, StringSplitOptions.RemoveEmptyEntries);

            return Path.Combine(m_ItemsRoot, questionTokenId[0]);
        }


        /// <summary>
        /// versionNumber must parse as an integer, but only as a check. The decrypted bytes are
        /// cached per item and version, so the itemPath given on the first call for that pair
        /// decides what later calls get.
        /// </summary>
        public override byte[] GetDecryptedItemXmlFromFileSystem(
            string itemId, string versionNumber, string itemPath)
        {
            if (!int.TryParse(versionNumber, out var version))
            {
                throw new CCoreException(EErrorCodes.CouldNotDecrypt);
            }

            var key = string.Format(@"{0}-{1}", itemId, versionNumber);

            if (!_decryptedItemXmls.ContainsKey(key))
            {
                var xmlFilePath = Path.Combine(itemPath, itemId + ".xml");
                // If the XML is not in the given folder, the item is unpacked again with
                // forceNewPath and read from the new folder, evicting whichever item was unpacked
                // before.
                if (!File.Exists(xmlFilePath))
                {
                    xmlFilePath = Path.Combine(
                        GetItemContentPath(itemId, versionNumber, true),
                        itemId + ".xml");
                }

                var decryptedContent = new ExamItemPackager(m_storage, m_logger, m_standardEncryption,
                                m_Encryptor, m_constants, m_encryptionConstants, m_commandLineArgs.ByodEnabled).DecryptXmlDataForFlash(xmlFilePath);
                _decryptedItemXmls.Add(key, decryptedContent);
            }

            return _decryptedItemXmls[key];
        }

        /// <summary>
        /// Decrypts the item's data file for marking, using the key index the base class gives for
        /// this item and version. Unlike the XML variant, nothing is cached, so each call decrypts
        /// again.
        /// </summary>
        public override byte[] GetDecryptedItemHtmlFromFileSystem(string itemId, string versionNumber, string itemPath)
        {
            if (!int.TryParse(versionNumber, out var version))
            {
                throw new CCoreException(EErrorCodes.CouldNotDecrypt);
            }

            var index = GetItemEncryptionKey(itemId, version);

            var examItemPackager = new ExamItemPackager(m_storage, m_logger, m_standardEncryption,
                                          m_Encryptor, m_constants, m_encryptionConstants, m_commandLineArgs.ByodEnabled);

            return examItemPackager.DecryptDataFileForMarking(itemPath, index);
        }

        /// <summary>
        /// Checks that the version is an integer, then returns the file's bytes as stored, without
        /// decrypting them.
        /// </summary>
        public override byte[] GetDecryptedItemContentFromFileSystem(string itemId, string versionNumber, string itemPath)
        {
            if (!int.TryParse(versionNumber, out var version))
            {
                throw new CCoreException(EErrorCodes.CouldNotDecrypt);
            }

            return File.ReadAllBytes(itemPath);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// The command-line resilience flag, not the constructor flag, chooses the source: already
        /// unpacked item content, or freshly downloaded packages.
        /// </summary>
        public override void PrepareFileAttachItems(string keycode)
        {
            if (m_commandLineArgs.IsHtmlResilence)
            {
                prepareFileAttachItemsFromItemContent();
                return;
            }

            prepareFileAttachItemsFromDownloadedPackages(keycode);
        }

        /// <summary>
        /// For each manual-mode file-attach item, copies each file from the unpacked item folder,
        /// read by InternalName, into the item's workspace under its Name. Files already at the
        /// destination are kept. Nothing happens when no file path was given on the command line.
        /// </summary>
        private void prepareFileAttachItemsFromItemContent()
        {
            if (!string.IsNullOrEmpty(m_commandLineArgs.Filepath))
            {
                foreach (var fileAttachItem in m_examStructureStorage.FileAttachItems.Where(a => a.IsManualMode))
                {
                    var itemWorkspace = m_itemWorkspaceManager.GetItemWorkspacePath(fileAttachItem.Id);
                    Directory.CreateDirectory(itemWorkspace);
                    // Resolving the content path unpacks the item if needed and evicts whichever
                    // item was unpacked before, so each item is copied out in turn.
                    var itemPackageFolder = GetItemContentPath(fileAttachItem.Id, fileAttachItem.Version.ToString(), false);

                    foreach (var file in fileAttachItem.Files)
                    {
                        var sourceUri = Path.Combine(itemPackageFolder, file.InternalName);
                        var destinationUri = Path.Combine(itemWorkspace, file.Name);
                        if (File.Exists(destinationUri))
                        {
                            continue;
                        }
                        File.Copy(sourceUri, destinationUri);
                    }
                }
            }
        }

        /// <summary>
        /// Downloads the package of each manual-mode file-attach item and unpacks it into a random
        /// folder under the keycode's items path. It copies the files into the item workspace the
        /// same way as the content-based variant, then deletes that folder.
        /// </summary>
        private void prepareFileAttachItemsFromDownloadedPackages(string keycode)
        {
            if (!string.IsNullOrEmpty(m_commandLineArgs.Filepath))
            {
                var examItemPackager = new ExamItemPackager(
                    m_storage, m_logger, m_standardEncryption, m_Encryptor, m_constants,
                    m_encryptionConstants, m_commandLineArgs.ByodEnabled);

                foreach (var fileAttachItem in m_examStructureStorage.FileAttachItems.Where(a => a.IsManualMode))
                {
                    // The download is addressed by candidate token, item ID, version and the last
                    // two characters of the keycode.
                    var itemDataPackage =
                        m_assessmentServiceWeb.DownloadItemPackage(
                            _candidateTokenStorage.Token,
                            fileAttachItem.Id, fileAttachItem.Version, keycode.GetLastTwoChars());

                    var filePath = m_helperMethods.GetLocalStoragePath() + keycode + @"\" + m_constants.LOCAL_FILESTORAGE_PATH_FOR_ITEMS +
                        GenerateRandomPath();

                    m_storage.CreateDirectoryWithLogging(filePath);

                    examItemPackager.Unpackage(
                        fileAttachItem.Id, fileAttachItem.Version, itemDataPackage, m_ItemsRoot, filePath,
                        false, false, true, true, null);

                    var itemWorkspace = m_itemWorkspaceManager.GetItemWorkspacePath(fileAttachItem.Id);

                    Directory.CreateDirectory(itemWorkspace);

                    foreach (var file in fileAttachItem.Files)
                    {
                        var sourceUri = Path.Combine(filePath, file.InternalName);
                        var destinationUri = Path.Combine(itemWorkspace, file.Name);

                        if (File.Exists(destinationUri))
                        {
                            continue;
                        }
                        File.Copy(sourceUri, destinationUri);

                    }

                    // The unpack folder is removed after each item's files are copied, so only the
                    // workspace copies remain.
                    m_storage.DeleteDirectory(filePath, true);
                }
            }
        }

        #endregion

        #region Local Results

        /// <summary>
        /// Marks the exam first so the stored structure carries fresh marks, then re-reads it and
        /// builds the base result. Each Section in that result is then replaced with the section
        /// marker's output for the same ID.
        /// </summary>
        public override string GetResultForExam(bool ignoreHumanMarked)
        {
            MarkHtmlExam(m_keycode);
            var examXDocument = XDocument.Parse(m_data.GetDecryptedStructureXml(m_keycode));
            var dataXDocument = XDocument.Parse(getMarkedExamResult(examXDocument, ignoreHumanMarked).ResultData.ToString());

            var sectionElements = dataXDocument.Descendants("Section").ToList();
            foreach (var sectionElement in sectionElements)
            {
                var sectionId = sectionElement.Attribute("ID");
                // The explicit int cast on the ID attribute throws if a result Section has no
                // numeric ID.
                var markedOutome = m_examMarkerController.MarkSection(examXDocument, (int)sectionId, this);
                dataXDocument.Elements("Response").Elements("Section").Where(a => a.Attribute("ID") == sectionId).SingleOrDefault().ReplaceWith(markedOutome);
            }

            return m_helperMethods.BuildFullReturn(dataXDocument.ToString(), (int) EExamResultsTypes.XL);
        }

        /// <summary>
        /// Marks from the in-memory m_StructureXml, that is, the structure as it was last loaded
        /// into memory, not the encrypted copy held by m_data.
        /// </summary>
        public override string GetResultForSection(int sectionId)
        {
            var navDocument = XDocument.Load(m_StructureXml.CreateNavigator().ReadSubtree());
            var result = m_examMarkerController.MarkSection(navDocument, sectionId, this);
            return m_helperMethods.BuildFullReturn(result.ToString(), (int)EExamResultsTypes.XL);
        }

        /// <summary>
        /// A null percentage from the marker is reported as 0 in the PercentageMark attribute of a
        /// Marking element.
        /// </summary>
        public override string GetSectionPercentage(string sectionId)
        {
            var navDocument = XDocument.Load(m_StructureXml.CreateNavigator().ReadSubtree());
            var result = m_examMarkerController.GetSectionPercentage(navDocument, sectionId, this);
            var doc = new XDocument(
                new XElement(
                    "Marking",
                    new XAttribute("PercentageMark", result.UserPercentage ?? 0)));
            return m_helperMethods.BuildFullReturn(doc.ToString(), (int)EExamResultsTypes.XL);
        }


        /// <summary>
        /// Computes the section outcome from the stored structure and saves it as an integer
        /// sectionOutcome attribute on that section before returning it.
        /// </summary>
        public override SectionMarkResult GetMarkedSectionOutcome(int sectionId)
        {
            var navDocument = XDocument.Parse(m_data.GetDecryptedStructureXml(Keycode));

            var result = m_examMarkerController.GetSectionOutcome(navDocument, sectionId.ToString(), this);

            // save it to the section outcome
            var section =
                navDocument.XPathSelectElement("Exam/Itemsxml");
            try
            {
                // First throws when no Section under Itemsxml has this ID. That case, like any
                // failure while encrypting or saving, is reported as LocalStorageCorrupt.
                section.Descendants("Section").First(a => a.Attribute("ID").Value == sectionId.ToString()).
                    SetAttributeValue("sectionOutcome", (int)result.Outcome);

                // save the exam and responses..
                var newXml = navDocument.ToString(SaveOptions.DisableFormatting);
                m_data.UpdateStructureXml(
                    Keycode,
                    m_Encryptor.Encrypt(newXml, m_EncryptionPasswordForLocalData, true));

            }
            catch (Exception e)
            {
                m_logger.LogCriticalError(e.Message, "CLocalExamHTML", "GetMarkedSectionOutcome");
                throw new CCoreException(EErrorCodes.LocalStorageCorrupt);
            }

            return result;
        }

        #endregion

        #region Answer Deserialisation functions

        /// <summary>
        /// Unpacks the item if needed, then reads itemId.xml from its folder and decrypts it in one
        /// of two ways. A missing file throws FileNotFoundException.
        /// </summary>
        public override string GetDecryptedPageXML(string itemId, string versionNumber)
        {
            string result = null;
            // get item path
            var folderpath = GetItemContentPath(itemId, versionNumber);

            // get encrypted xml file path
            var path = Path.Combine(folderpath, (itemId + ".xml"));

            if (!File.Exists(path))
            {
                throw new FileNotFoundException("Cannot find item file", path);
            }

            // decrypt and return the first step of xml
            var data = File.ReadAllText(path);
            // Fixed characters at fixed offsets from the start and from the last eight characters
            // choose the format. On a match the text is parsed as XML and the value of its
            // encrypted element is decrypted with standard encryption. Otherwise the raw bytes go
            // to AdvancedEncryption with the advanced key, and the output is decoded as UTF-16.
            var rescoredPageEndIndex = data.Length - 8;

            if (rescoredPageEndIndex > -1 &&
                data[0] == '<' && data[4] == 'e' && data[7] == 'e' && data[9] == 'n' && data[10] == 'c' &&
                data[11] == 'r' &&
                data[rescoredPageEndIndex] == '<' && data[rescoredPageEndIndex + 5] == '-' &&
                data[rescoredPageEndIndex + 6] == 'J')
            {
                result = m_standardEncryption.Decrypt(XElement.Parse(data).Element("encrypted").Value);
            }
            else
            {
                result = new string(Encoding.Unicode.GetChars(
                             Surpass.Common.Encryption.AdvancedEncryption.Decrypt(
                                 File.ReadAllBytes(path),
                                 m_encryptionConstants.GetAdvancedEncryptionKey())));
            }

            return result;
        }

        public override void SetCandidateInteractionResponseInLogs(string responseArgs,
            EFlashCommunicationTypes communicationType, bool isUserNavigation = false)
        {
            // With the constructor resilience flag set, user-navigation responses are not logged.
            // All other responses are wrapped with the exam instance ID and passed to the base
            // overload.
            if (m_isHtmlResilience & isUserNavigation)
            {
                return;
            }

            SetCandidateInteractionResponseInLogs(
                new CandidateInteractionLogs(ExamInstanceId, responseArgs, communicationType));
        }

        /// <summary>
        /// Counts archived exams across every database suffix whose assessment instance ID is empty
        /// or equals ERRONEOUS_ASSESSMENT_INSTANCE_ID. For example, IDs of empty, that constant and
        /// one real ID count 2. Switching suffixes leaves m_data pointing at the last suffix
        /// listed.
        /// </summary>
        public override int GetAwaitingUploadExamCount()
        {
            var suffixCount = 0;
            foreach (var aSuffix in m_data.GetListOfDatabasesSuffixes())
            {
                {
                    m_data.ChangeToPointAtSuffix(aSuffix);
                    var allExams = m_data.GetExamsOfState(ExamState.INVIGILATION_ARCHIVED);

                    for (var i=0; i< allExams.Rows.Count; i++)
                    {
                        var aRow = allExams.Rows[i];
                        if ((aRow["exAssessmentInstID"].ToString() != CDataInterface.ERRONEOUS_ASSESSMENT_INSTANCE_ID) &&
                            (!string.IsNullOrEmpty(aRow["exAssessmentInstID"].ToString())))
                        {
                            continue;
                        }
                        suffixCount++;
                    }
                }
            }

            return suffixCount;
        }

        #endregion

        #endregion
    }
}
