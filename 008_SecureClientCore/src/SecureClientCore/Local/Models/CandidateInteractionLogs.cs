/*
 * Builds one log record of a candidate interaction, either from values passed in directly or from
 * an XML message whose layout depends on the communication type. The XML constructor loads the
 * message and reads the item identifier and the event type from type-specific elements. It stores
 * them through InitCandidateInteractionLogs, then turns the event's payload into the Data string
 * with ProcessTypeAEventsCandidateXMLAsLogsModel, which may also set ActualInteractionData. The
 * identifier has to be stored before the payload step, because the item lookups build their XPath
 * from ItemId. Failures inside the parsing are logged and surface as CCoreException.
 */
using System;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using SecureClientCore.Data.FileStorage;
using SecureClientCore.Local.Enums;
using SecureClientCore.Logging;
using System.Xml.XPath;
using System.Text.RegularExpressions;
using SecureClientCore.Local;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using SecureClientCore.Properties;
using System.Security.Cryptography.X509Certificates;
using System.Reflection;

namespace SecureClientCore.Local.Models
{
    /// <summary>
    /// Properties have private setters and are assigned only by the constructors, the two public
    /// Init methods and the payload step.
    /// </summary>
    public class CandidateInteractionLogs
    {
        public int ExamSessionId { get; private set; }
        public string ItemId { get; private set; }
        /// <summary>
        /// Parses the enum's name back into the enum and casts it, so the result is the numeric
        /// value of ExamLogEventType.
        /// </summary>
        public int EventType { get { return (int)Enum.Parse(typeof(EExamLogEventTypeArgs), ExamLogEventType.ToString()); } }
        /// <summary>
        /// Set only on the XML path: for a question change it holds the same string as Data, and
        /// for a question load it holds the outer XML of the isAttempted node when one exists.
        /// </summary>
        public string ActualInteractionData { get; private set; }
        public string Data { get; private set; }
        public EFlashCommunicationTypes CommType { get; private set; }
        
        public EExamLogEventTypeArgs ExamLogEventType { get; private set; }

        /// <summary>
        /// Validates and stores the identifying fields first, so the data step sees the new event
        /// type and drops the data when that type is None.
        /// </summary>
        public CandidateInteractionLogs(int examSessionId, string itemId, string data, EExamLogEventTypeArgs eventType, EFlashCommunicationTypes communicationType)
        {
            InitCandidateInteractionLogs(examSessionId, itemId, eventType, communicationType);
            InitCandidateInteractionLogsData(data);
        }

        /// <summary>
        /// A null argsXml leaves an empty document, so every lookup finds nothing and the event
        /// type comes out None. Malformed XML makes LoadXml throw before the try, so that error is
        /// neither logged nor wrapped here.
        /// </summary>
        public CandidateInteractionLogs(int examSessionId, string argsXml, EFlashCommunicationTypes communicationType)
        {
            XmlDocument doc = new XmlDocument();

            if(argsXml != null)
            {
                doc.LoadXml(argsXml);
            }

            try
            {
                string itemId = GetItemIDFromXML(doc, communicationType);
                Enums.EExamLogEventTypeArgs eventType = ExamLogEventType = GetEventType(doc, communicationType);

                EExamLogEventTypeArgs oldEventType = eventType;

                // Must run before the payload step: CheckNodeExists and CheckItemExists query the
                // document by ItemId.
                InitCandidateInteractionLogs(examSessionId, itemId, oldEventType, communicationType);

                // None events carry no payload, so Data keeps its default.
                if(ExamLogEventType != Enums.EExamLogEventTypeArgs.None)
                {
                    string data = ProcessTypeAEventsCandidateXMLAsLogsModel(doc, ExamLogEventType);

                    InitCandidateInteractionLogsData(data);
                }
            }
            catch (CCoreException e)
            {
                // A CCoreException is logged and rethrown unchanged, which keeps its own error
                // code.
                Logger.GetInstance().LogException(e, "CandidateInteractionLogs", "CandidateInteractionLogs", "LogFlashObjectEvents");
                throw;
            }
            catch (Exception e)
            {
                // Any other failure, such as a FormatException from Convert.ToInt32 on non-numeric
                // text, is logged and then wrapped with the BusinessLogicException code.
                Logger.GetInstance().LogException(e, "CandidateInteractionLogs", "CandidateInteractionLogs", "LogFlashObjectEvents");
                throw new CCoreException(e, EErrorCodes.BusinessLogicException);
            }
        }

        /// <summary>
        /// Lets derived classes create an instance without any validation; all properties keep
        /// their defaults until an Init method is called.
        /// </summary>
        protected CandidateInteractionLogs() { }

        /// <summary>
        /// Throws UserNotSetException for a zero session id before assigning anything, so a
        /// rejected call leaves earlier values untouched. Negative ids pass.
        /// </summary>
        public void InitCandidateInteractionLogs(int examSessionId, string itemId, EExamLogEventTypeArgs eventType, EFlashCommunicationTypes communicationType)
        {
            if(examSessionId == 0)
            {
                throw new CCoreException(EErrorCodes.UserNotSetException);
            }

            CommType = communicationType;
            ItemId = itemId;
            ExamSessionId = examSessionId;
            ExamLogEventType = eventType;
        }

        /// <summary>
        /// Reads the event type stored earlier by InitCandidateInteractionLogs; when that type is
        /// None the call is ignored and the previous Data remains.
        /// </summary>
        public void InitCandidateInteractionLogsData(string data)
        {
            if (ExamLogEventType != Enums.EExamLogEventTypeArgs.None)
            {
                Data = data;
            }
        }

        /// <summary>
        /// Returns the integer in the node's sectionId attribute, for example "3" gives 3. A
        /// missing attribute or text such as "abc" throws BusinessLogicException with the node's
        /// outer XML in the message.
        /// </summary>
        private static int ParseSectionId(XmlNode sectionSelectSelectedNode)
        {
            XmlAttribute attribute = sectionSelectSelectedNode.Attributes["sectionId"];
            if (attribute == null)
            {
                throw new CCoreException(string.Format("Attribute 'sectionId' missing from section selector in environment changed event 7 line: [{0}]", sectionSelectSelectedNode.OuterXml), EErrorCodes.BusinessLogicException);
            }

            int enumeartedSectionId;
            if (!int.TryParse(attribute.Value, out enumeartedSectionId))
            {
                throw new CCoreException(string.Format("Attribute 'sectionId' invalid from section selector in environment changed event 7 line: [{0}]", sectionSelectSelectedNode.OuterXml), EErrorCodes.BusinessLogicException);
            }
            return enumeartedSectionId;
        }

        /// <summary>
        /// Maps the event type to a payload string. Types without a case return an empty string,
        /// and cases that need a particular element throw NoDataException when it is absent.
        /// </summary>
        private string ProcessTypeAEventsCandidateXMLAsLogsModel(XmlDocument doc, EExamLogEventTypeArgs eventType)
        {
            string sXMLString = string.Empty;
            if (eventType != EExamLogEventTypeArgs.None)
            {
                switch (eventType)
                {
                    case EExamLogEventTypeArgs.StateQuestionChanged:
                        {
                            string data = FormatQuestionTypeXML(doc);
                            ActualInteractionData = data;
                            sXMLString = data;
                            break;
                        }
                    // Needs either the item element whose stdRef equals ItemId or a
                    // section-selector questionInfo, otherwise it throws. The section-selector
                    // check wins, giving "N/A" even when the item exists.
                    case EExamLogEventTypeArgs.StateQuestionLoaded:
                        {
                            XmlNode parentNode = CheckItemExists(doc);

                            if (parentNode == null && !IsSectionSelector(doc))
                            {
                                throw new CCoreException(EErrorCodes.NoDataException);
                            }

                            if(IsSectionSelector(doc))
                            {
                                sXMLString = "N/A";
                            } else
                            {
                                // isAttempted is looked up only as a direct child of the matched
                                // item element.
                                XmlNode node = parentNode.SelectSingleNode("isAttempted");
                                if (node != null)
                                {
                                    ActualInteractionData = node.OuterXml;
                                    sXMLString = "Event 2 handled by section selector system";
                                } else
                                {
                                    sXMLString = "N/A";
                                }
                                
                            }

                            break;
                        }
                    // SelectSingleNode with a bare name on the document matches only the root
                    // element, so flashObjectsChanged must be the document element. Its whole
                    // outer XML becomes the payload.
                    case EExamLogEventTypeArgs.ViewerAppShown:
                        {
                            XmlNode node = doc.SelectSingleNode("flashObjectsChanged");
                            if(node == null)
                            {
                                throw new CCoreException(EErrorCodes.NoDataException);
                            }
                            sXMLString = node.OuterXml;
                            break;
                        }
                    // The root flashObjectsChanged element is required, but videosPlayed is
                    // optional. Without it the payload stays an empty string; with it the payload
                    // is the child's text.
                    case EExamLogEventTypeArgs.ViewerAppHidden:
                        {
                            XmlNode node = doc.SelectSingleNode("flashObjectsChanged");
                            if (node == null)
                            {
                                throw new CCoreException(EErrorCodes.NoDataException);
                            }

                            XmlNode innerNode = node.SelectSingleNode("videosPlayed");
                            if(innerNode == null)
                            {
                                break;
                            } else
                            {
                                sXMLString = innerNode.InnerText;
                            }
                            break;
                        }
                    // Returns null rather than an empty string, so Data becomes null for this
                    // event.
                    case EExamLogEventTypeArgs.DesktopShown:
                        {
                            sXMLString = null;
                            break;
                        }
                    // styleSheet must be the root element; only its text content is kept.
                    case EExamLogEventTypeArgs.StyleSheetOverrride:
                        {
                            XmlNode node = doc.SelectSingleNode("styleSheet");
                            if (node == null)
                            {
                                throw new CCoreException(EErrorCodes.NoDataException);
                            }
                            sXMLString = node.InnerText;
                            break;
                        }
                    case EExamLogEventTypeArgs.SectionChanged:
                        {
                            XmlNode sectionSelectSelectedNode = doc.SelectSingleNode("flashObjectsChanged");
                            if (sectionSelectSelectedNode == null || sectionSelectSelectedNode == null)
                            {
                                throw new CCoreException(string.Format("Attribute 'sectionId' missing from section selector in environment changed event 7 line: [{0}]", doc.OuterXml), EErrorCodes.BusinessLogicException);
                            }

                            // Reads the sectionId attribute from the root flashObjectsChanged
                            // element; a missing or non-integer value throws inside
                            // ParseSectionId.
                            int enumeartedSectionId = ParseSectionId(sectionSelectSelectedNode);

                            // Doubled braces are literal braces in string.Format, so sectionId="4"
                            // yields {"recEnum":"4"}.
                            sXMLString = string.Format("{{\"recEnum\":\"{0}\"}}", enumeartedSectionId);
                            break;
                        }
                }

            }
            return sXMLString;
        }

        /// <summary>
        /// Builds a pipe-delimited summary of the answered questions. CheckNodeExists throws
        /// NoDataException when no item matches ItemId, and the "//" search then runs from the
        /// document root.
        /// </summary>
        private string FormatQuestionTypeXML(XmlDocument doc)
        {
            XmlNodeList nodeQuestions = CheckNodeExists(doc).SelectNodes("//questionInfo");
            
            string sData = "";

            if (nodeQuestions == null)
            {
                return "N/A";
            }

            foreach (XmlNode nodeQuestion in nodeQuestions)
            {
                if (nodeQuestion.Attributes == null)
                {
                    continue;
                }

                // pageNr is required: a missing attribute raises NullReferenceException and
                // non-numeric text raises FormatException, and the constructor wraps both.
                int pageNr = Convert.ToInt32(nodeQuestion.Attributes["pageNr"].Value);

                XmlNodeList itemNodes = nodeQuestion.SelectNodes(".//questionInfoEntry");

                if (itemNodes == null)
                {
                    continue;
                }

                // Each page adds a segment before its entries, for example pageNr="2" appends
                // "|pageNr:2".
                sData += "|pageNr:" + pageNr.ToString();

                foreach (XmlNode itemNode in itemNodes)
                {
                    XmlNode bankID = itemNode.SelectSingleNode("bankId");
                    if (bankID is null)
                    {
                        continue;
                    }

                    int type = Convert.ToInt32(bankID.InnerText);

                    // Skips entries whose bank type is a defined EIgnoreQuestionTypes value other
                    // than MCQ or ClozeText. Types not in that enum are kept but produce no option
                    // or gap segments.
                    if (Enum.IsDefined(typeof(EIgnoreQuestionTypes), Convert.ToInt32(type)) && type != (int)EIgnoreQuestionTypes.MCQ && type != (int)EIgnoreQuestionTypes.ClozeText)
                    {
                        continue;
                    }

                    XmlNode sectionId = itemNode.SelectSingleNode("bankId");
                    if (sectionId != null)
                    {
                        sData += "|LogPolicy.sectionID:" + sectionId.InnerText + "|";
                    }

                    // Each option contributes its bankId and its selected text when present, for
                    // example an option with bankId 11 and selected 1 appends "|optionID:11|1|".
                    if (type == (int)EIgnoreQuestionTypes.MCQ)
                    {
                        XmlNodeList optionNodes = itemNode.SelectNodes("//option");
                        if (optionNodes == null)
                        {
                            continue;
                        }

                        foreach (XmlNode option in optionNodes)
                        {
                            XmlNode optionId = option.SelectSingleNode("bankId");
                            if (optionId != null)
                            {
                                sData += "|optionID:" + optionId.InnerText + "|";
                            }

                            XmlNode selected = option.SelectSingleNode("selected");
                            if (selected != null)
                            {
                                sData += selected.InnerText + "|";
                            }
                        }
                        continue;
                    }

                    if (type == (int)EIgnoreQuestionTypes.ClozeText)
                    {
                        // Every child node of a ClozeText entry is treated as a gap.
                        foreach (XmlNode gap in itemNode)
                        {
                            XmlNode gapId = gap.SelectSingleNode("bankId");
                            if (gapId != null)
                            {
                                sData += "|optionID:" + gapId.InnerText + "|";
                            }

                            XmlNode inputNode = gap.SelectSingleNode("value");
                            // length is the raw text length, taken before any cleanup.
                            int length = gap.InnerText.Length;
                            string input = gap.InnerText;

                            // Only when the gap's value child reads 1 is the text URL-unescaped
                            // and the placeholder spans removed, so input can end up shorter than
                            // length. With no cleanup, text "ab" appends "|input:2|length:2|".
                            if (inputNode != null && Convert.ToInt32(inputNode.InnerText) == 1)
                            {
                                input = Regex.Replace(Uri.UnescapeDataString(input), @"<span\sclass=""dnd-question-bank-space-holder"">(.*?)<\/span>", string.Empty);
                            }

                            sData += "|input:" + input.Length.ToString() + "|length:" + length.ToString() + "|";
                        }
                    }
                    continue;

                }

            }


            return sData;
        }

        /// <summary>
        /// Throws NoDataException when no item element anywhere has stdRef equal to ItemId.
        /// CheckItemExists below does the same lookup but returns null instead.
        /// </summary>
        private XmlNode CheckNodeExists(XmlDocument doc){
            XmlNode answerNode = doc.SelectSingleNode("//item[@stdRef='" + this.ItemId + "']");
            if(answerNode == null){
                throw new CCoreException(EErrorCodes.NoDataException);
            }
            return answerNode;
        }

        private XmlNode CheckItemExists(XmlDocument doc)
        {
            return doc.SelectSingleNode("//item[@stdRef='" + this.ItemId + "']");
        }

        /// <summary>
        /// True only when the document has a questionInfo element and its first questionInfoEntry
        /// carries a sectionId attribute.
        /// </summary>
        private bool IsSectionSelector(XmlDocument doc)
        {
            XmlNode questionInfoNode = doc.SelectSingleNode("//questionInfo");

            if (questionInfoNode == null)
            {
                return false;
            }

            XmlNode questionInfoEntryNode = doc.SelectSingleNode("//questionInfo");

            if (questionInfoEntryNode.SelectSingleNode("//questionInfoEntry") == null)
            {
                return false;
            }

            return (questionInfoEntryNode.SelectSingleNode("//questionInfoEntry").Attributes["sectionId"] != null);

        }

        
        /// <summary>
        /// Returns null for any communication type other than proxy or item, and whenever the
        /// expected element or attribute is missing.
        /// </summary>
        private string GetItemIDFromXML(XmlDocument doc, EFlashCommunicationTypes communicationType)
        {
            switch (communicationType)
            {
                case EFlashCommunicationTypes.proxy:
                    XmlNode proxyNode = doc.SelectSingleNode("//AppMkProxyLoadMessage");
                    if(proxyNode != null)
                    {
                        // For proxy messages, the identifier attribute of cpItem under
                        // AppMkProxyLoadMessage is the item id.
                        XmlNode proxyNodeValue = proxyNode.SelectSingleNode("proxyBundle/navDesc/cpItem/@identifier");
                        if(proxyNodeValue == null)
                        {
                            return null;
                        }
                        return proxyNodeValue.Value;
                    }
                    break;
                case EFlashCommunicationTypes.item:

                    XmlNode node = doc.SelectSingleNode("//itemHandlerChanged");

                    if (node != null) {
                        XmlNode valueNode = node.SelectSingleNode("proxyBundle/navDesc/cpItem/@identifier");
                        if (valueNode == null) {
                            return null;
                        }

                        return valueNode.Value;
                    }

                    // Item messages without itemHandlerChanged fall back to the value attribute of
                    // oldAssessmentProvider under unloadItems.
                    XmlNode unloadItemsNode = doc.SelectSingleNode("//unloadItems");

                    if (unloadItemsNode == null)
                    {
                        return null;
                    }

                    XmlNode valueInnerNode = unloadItemsNode.SelectSingleNode("oldAssessmentProvider/@value");

                    if (valueInnerNode == null)
                    {
                        return null;
                    }

                    return valueInnerNode.Value;
                
            }

            return null;
        }

        /// <summary>
        /// Selects the element that carries a type child: the first eventType element for proxy,
        /// appActivated for desktop, and a taggedItem for item. That type is returned only when it
        /// is a defined EExamLogEventTypeArgs value, otherwise None.
        /// </summary>
        private EExamLogEventTypeArgs GetEventType(XmlDocument doc, EFlashCommunicationTypes communicationType)
        {
            XmlNode node = null;
            switch (communicationType)
            {
                case EFlashCommunicationTypes.proxy:
                    node = doc.SelectSingleNode("//eventType");
                    break;
                default:
                    if ((communicationType == EFlashCommunicationTypes.item))
                    {
                        XmlNode questionChangedNode = doc.SelectSingleNode("//questionChanged");
                        if (questionChangedNode != null)
                        {
                            // A questionChanged element with no children means there is nothing to
                            // log, so None is returned at once.
                            if (!questionChangedNode.HasChildNodes)
                            {
                                return Enums.EExamLogEventTypeArgs.None;
                            }
                        }
                        XmlNodeList taggedItemNodes = doc.SelectNodes("//taggedItem");
                        if(taggedItemNodes != null)
                        {
                            if (taggedItemNodes.Count > 0)
                            {
                                // A type found in neither enum stops the loop with None. Types in
                                // EIgnoreQuestionTypes are passed over. Any other tagged item
                                // becomes the candidate, and a later one replaces an earlier one,
                                // so the last qualifying tagged item decides the result.
                                foreach (XmlNode taggedItemNode in taggedItemNodes)
                                {
                                    XmlNode typeNode = taggedItemNode.SelectSingleNode("type");

                                    if (typeNode != null)
                                    {
                                        if (!Enum.IsDefined(typeof(EIgnoreQuestionTypes), Convert.ToInt32(typeNode.InnerText)))
                                        {
                                            if (!Enum.IsDefined(typeof(EExamLogEventTypeArgs), Convert.ToInt32(typeNode.InnerText)))
                                            {
                                                return EExamLogEventTypeArgs.None;
                                            }
                                        }
                                    }

                                    if (typeNode != null)
                                    {
                                        if (!Enum.IsDefined(typeof(EIgnoreQuestionTypes), Convert.ToInt32(typeNode.InnerText)))
                                        {
                                            node = taggedItemNode;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else if (communicationType == EFlashCommunicationTypes.desktop)
                    {
                        // Desktop messages take their type from the first appActivated element.
                        node = doc.SelectSingleNode("//appActivated");
                    }

                    break;
            }

            if (node == null)
            {
                return Enums.EExamLogEventTypeArgs.None;
            }

            XmlNode type = node.SelectSingleNode("type");

            if (type == null)
            {
                return Enums.EExamLogEventTypeArgs.None;
            }

            // Non-numeric type text makes Convert.ToInt32 throw FormatException, which the
            // constructor wraps.
            if (!Enum.IsDefined(typeof(EExamLogEventTypeArgs), Convert.ToInt32(type.InnerText)))
            {
                return Enums.EExamLogEventTypeArgs.None;
            }

            return (EExamLogEventTypeArgs)Convert.ToInt32(type.InnerText);
        }
        
    }
}
