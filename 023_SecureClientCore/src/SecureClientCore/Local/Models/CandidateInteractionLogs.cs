/*
 * Turns one candidate interaction, given either as explicit values or as an args XML document,
 * into a log record of session id, item id, event type, communication type and payload. The XML
 * constructor pulls the item id and event type from paths chosen by the communication type, stores
 * them through InitCandidateInteractionLogs, and only then builds the payload. GetData picks the
 * payload shape from the event type, and for some events also fills ActualInteractionData as a
 * side effect. Parsing failures other than CCoreException are logged and rethrown as
 * XmlParsingException.
 */
using System;
using System.Text.RegularExpressions;
using System.Xml;
using SecureClientCore.Local.Enums;
using SecureClientCore.Logging;
using System.Collections.Concurrent;

namespace SecureClientCore.Local.Models
{
    public class CandidateInteractionLogs
    {
        /// <summary>
        /// Builds a record from values already known; Init runs first so that ExamLogEventType is
        /// set before the data step checks it.
        /// </summary>
        public CandidateInteractionLogs(int examSessionId, string itemId, string data, EExamLogEventTypeArgs eventType, EFlashCommunicationTypes communicationType)
        {
            InitCandidateInteractionLogs(
                examSessionId, 
                itemId,
                eventType,
                communicationType);

            // Data is kept only when eventType is not None; otherwise it stays null.
            InitCandidateInteractionLogsData(data);
        }

        public CandidateInteractionLogs(int examSessionId, string argsXml, EFlashCommunicationTypes communicationType)
        {
            // Stays None when nothing in the document names a recognised event type.
            EExamLogEventTypeArgs eventType = EExamLogEventTypeArgs.None;
            XmlDocument argsDocument = new XmlDocument();

            // A null argsXml leaves the document empty, so every lookup finds nothing: the item id
            // becomes null and the event type None. Malformed XML throws from LoadXml here,
            // outside the try, so it is not wrapped or logged.
            if (argsXml != null)
            {
                argsDocument.LoadXml(argsXml);
            }

            try
            {
                string itemId = GetItemIdStr(argsDocument, communicationType);
                // Assigned here and again by Init; GetData runs only after Init because
                // GetItemResponse, GetResponseNode and argsHasTypeNode build their XPath from the
                // ItemId property.
                eventType = ExamLogEventType = GetEventType(argsDocument, communicationType);

                InitCandidateInteractionLogs(
                examSessionId,
                itemId,
                eventType,
                communicationType);

                if (ExamLogEventType != EExamLogEventTypeArgs.None)
                {
                    string data = GetData(argsDocument, ExamLogEventType);
                    InitCandidateInteractionLogsData(data);
                }
            }
            catch(CCoreException ccoreEx)
            {
                // Errors already raised as CCoreException keep their own error code and are
                // rethrown unchanged.
                Logger.GetInstance().LogException(ccoreEx, CPreProcessor.__FILENAME__, "CandidateInteractionLogs(int, string, EFlashCommunicationTypes)", CPreProcessor.__LINE__);
                throw;
            }
            catch (Exception ex)
            {
                // Any other failure (for example a FormatException from Convert.ToInt32 on a
                // non-numeric type value) is wrapped as XmlParsingException after logging.
                Logger.GetInstance().LogException(ex, CPreProcessor.__FILENAME__, "CandidateInteractionLogs(int, string, EFlashCommunicationTypes)", CPreProcessor.__LINE__);
                throw new CCoreException(ex, EErrorCodes.XmlParsingException);
            }
        }

        /// <summary>
        /// Lets derived types create an instance without validation; every property keeps its
        /// default until an Init method is called.
        /// </summary>
        protected CandidateInteractionLogs(){}

        public int ExamSessionId { get; private set; }
        public string ItemId { get; private set; }
        public int EventType { 
            get
            {
                // Round-trips the enum through its name to yield its underlying integer, so None
                // yields None's numeric value.
                return (int)Enum.Parse(typeof(EExamLogEventTypeArgs),ExamLogEventType.ToString());
            }
        } 

        public string ActualInteractionData { get; private set; }
        public string Data { get; private set; }
        public EFlashCommunicationTypes CommType { get; private set; }

        public EExamLogEventTypeArgs ExamLogEventType {get; private set;}

        public void InitCandidateInteractionLogs(int examSessionId, string itemId, EExamLogEventTypeArgs eventType, EFlashCommunicationTypes communicationType)
        {
            // Only zero is rejected; negative session ids pass, and on rejection CommType and
            // ExamSessionId are left unset.
            if (examSessionId == 0)
            {
                throw new CCoreException(EErrorCodes.InvalidExamSessionId);
            }
            else
            {
                CommType = communicationType;
                ExamSessionId = examSessionId;
            }

            ExamLogEventType = eventType;
            ItemId = itemId;
        }

        public void InitCandidateInteractionLogsData(string data)
        {
            // Guards the payload: with event type None, Data keeps whatever it held, null for a
            // new instance.
            if (ExamLogEventType != EExamLogEventTypeArgs.None)
            {
                Data = data;
            }
        }

        private static int ParseEXAM_SESSION_ID(XmlNode e)
        {
            // Reads the fixed session-id attribute of the given node; it is also used for the
            // tracking-state value in GetData.
            XmlAttribute examSessionIdAttr = e.Attributes[XmlConsts.XML_ATTR_EXAM_SESSION_ID];

            if (examSessionIdAttr == null)
            {
                throw new CCoreException(string.Format(XmlConsts.XML_EXAM_SESSION_ID_NOT_EXIST, e.OuterXml), EErrorCodes.XmlParsingException); 
            }

            int examSessionId;
            // A missing attribute and a non-integer value raise different messages, but both use
            // the XmlParsingException code.
            if (!int.TryParse(examSessionIdAttr.Value, out examSessionId))
            {
                throw new CCoreException(string.Format(XmlConsts.XML_EXAM_SESSION_ID_NOT_VALID, e.OuterXml), EErrorCodes.XmlParsingException);
            }

            return examSessionId;
        }

        private string GetData(XmlDocument xmlDoc, EExamLogEventTypeArgs eventType)
        {
            // Event types with no case below fall through to the default and return this empty
            // string, not null.
            string data = string.Empty;

            switch (eventType)
            {
                case EExamLogEventTypeArgs.SimSeek:
                case EExamLogEventTypeArgs.PressButton:
                    //As for now, SimSeek and PressButton have same data, so just add actual if there is
                    ActualInteractionData = GetActualInteractionData(xmlDoc);
                    data = ActualInteractionData;
                    break;

                case EExamLogEventTypeArgs.EndItem:
                    //Special handle for EndItem
                    var responseNode = GetResponseNode(xmlDoc);
                    // Throws only when both the response node and the item's type node are
                    // missing; responseNode is therefore non-null past the type-node check below.
                    if (responseNode == null)
                    {
                        if (!argsHasTypeNode(xmlDoc))
                        {
                            throw new CCoreException(EErrorCodes.ItemVariableException);
                        }
                    }

                    // A declared item type takes precedence: the empty marker is returned even if
                    // a response node exists.
                    if (argsHasTypeNode(xmlDoc))
                    {
                        data = "<dataxml empty=\"1\"/>";
                        break;
                    }

                    var typeNode = responseNode.SelectSingleNode(XmlConsts.XML_NAME_TYPE);
                    if (typeNode != null)
                    {
                        // The response's type fragment is kept in ActualInteractionData, while
                        // Data records only that it was non-empty.
                        ActualInteractionData = typeNode.OuterXml;
                        data = "<dataxml empty=\"0\"/>";
                    }
                    else
                    {
                        data = "<dataxml empty=\"1\"/>";
                    }

                    break;

                // The whole data element, tags included, becomes the payload.
                case EExamLogEventTypeArgs.StartPlayerCallbackMismatch:
                {
                    var dataNode = xmlDoc.SelectSingleNode(XmlConsts.XML_NAME_DATA);

                    if (dataNode == null)
                    {
                        throw new CCoreException(EErrorCodes.ItemVariableException);
                    }

                    data = dataNode.OuterXml;
                    break;
                }

                case EExamLogEventTypeArgs.Callback:
                case EExamLogEventTypeArgs.CallbackRetry:
                {
                    // Callbacks require the data element but not its type child; without that
                    // child the payload stays an empty string.
                    var dataNode = xmlDoc.SelectSingleNode(XmlConsts.XML_NAME_DATA);

                    if (dataNode == null)
                    {
                        throw new CCoreException(EErrorCodes.ItemVariableException);
                    }

                    var callbackTypeNode = dataNode.SelectSingleNode(XmlConsts.XML_NAME_TYPE);

                    if (callbackTypeNode != null)
                    {
                        data = callbackTypeNode.InnerText;
                    }
                    break;
                }
                case EExamLogEventTypeArgs.Unload:
                    //No data needed
                    data = null;
                    break;
                case EExamLogEventTypeArgs.CubeSimSeek:
                case EExamLogEventTypeArgs.CubeCallback:
                case EExamLogEventTypeArgs.FlashCall:
                    {
                        var dataNode = xmlDoc.SelectSingleNode(XmlConsts.XML_NAME_DATA);

                        if (dataNode == null)
                        {
                            throw new CCoreException(EErrorCodes.ItemVariableException);
                        }

                        // Unlike the mismatch case, only the text inside the data element is kept,
                        // without its tags.
                        data = dataNode.InnerText;
                        break;
                    }

                case EExamLogEventTypeArgs.FlashTrack:
                    {
                         var dataXmlNode = xmlDoc.SelectSingleNode(XmlConsts.XML_NAME_DATA_XML);
                         if (dataXmlNode == null)
                         {
                           throw new CCoreException(string.Format(XmlConsts.XML_NOT_VALID, xmlDoc.OuterXml), EErrorCodes.XmlParsingException);
                         }

                         // The state integer is read with the session-id parser, so a missing or
                         // non-integer attribute throws with session-id wording; the value is then
                         // formatted into the tracking-state tag.
                         int state = ParseEXAM_SESSION_ID(dataXmlNode);
                         data = string.Format(XmlConsts.TRACKING_STATE_XML_TAG, state);
                         break;
                    }

                default:
                    break;
            }

            return data;
        }

        //This method get the SelectCommand Data, like chosen answer and question ID
        private string GetActualInteractionData(XmlDocument xmlDoc)
        {
            // GetItemResponse throws ItemVariableException when the item node for ItemId is
            // absent, so SimSeek and PressButton need it.
            XmlNodeList responses = GetItemResponse(xmlDoc).SelectNodes(XmlConsts.XML_NAME_RESPONSE);

            if (responses == null)
            {
                return string.Empty;
            }

            // Assembled by string concatenation; values taken from InnerText are appended as they
            // are, without XML escaping.
            string dataXml = "<dataxml>";
            foreach (XmlNode response in responses)
            {

                if (response.Attributes == null) continue;

                // A response without the answer attribute fails here on .Value, and a non-numeric
                // value fails in Convert.ToInt32; the constructor reports both as
                // XmlParsingException.
                int choiceNumber = Convert.ToInt32(response.Attributes[XmlConsts.XML_ATTR_ANSWER_NODE].Value);
                XmlNodeList responseNodes = response.SelectNodes(XmlConsts.XML_NAME_RESPONSE_CHOICE);

                if (responseNodes == null) continue;

                // Each response with choice nodes opens a choice fragment followed by its number,
                // even if every choice inside is later skipped.
                dataXml += XmlConsts.XML_CHOICE_START_TAG + choiceNumber.ToString();
                foreach (XmlNode responseNode in responseNodes)
                {
                    XmlNode eventTypeNode = responseNode.SelectSingleNode(XmlConsts.XML_NAME_EVENT_TYPE);

                    if (eventTypeNode != null)
                    {
                        int eventType = Convert.ToInt32(eventTypeNode.InnerText);

                        // Choices whose event type is in EIgnoreQuestionTypes add nothing, not
                        // even their response id.
                        if (!Enum.IsDefined(typeof(EIgnoreQuestionTypes), Convert.ToInt32(eventType)))
                        {
                            XmlNode responseIdNode = responseNode.SelectSingleNode(XmlConsts.XML_NAME_RESPONSE_ID);

                            if (responseIdNode != null)
                            {
                                dataXml += XmlConsts.XML_NAME_RESPONSE_ID_TAG + responseIdNode.InnerText + XmlConsts.XML_CLOSE_TAG;
                            }

                            // For callbacks each text child adds its own response id and event
                            // variable; a text with neither adds nothing.
                            if (eventType == (int)EExamLogEventTypeArgs.Callback)
                            {
                                XmlNodeList textNodes = responseNode.SelectNodes(XmlConsts.XML_NAME_TEXT);

                                if (textNodes == null)
                                {
                                    continue;
                                }

                                foreach (XmlNode textNode in textNodes)
                                {
                                    XmlNode textResponseIdNode = textNode.SelectSingleNode(XmlConsts.XML_NAME_RESPONSE_ID);
                                    if (textResponseIdNode != null)
                                    {
                                        dataXml += XmlConsts.XML_NAME_RESPONSE_ID_TAG + textResponseIdNode.InnerText + XmlConsts.XML_CLOSE_TAG;
                                    }

                                    XmlNode eventVariableNode = textNode.SelectSingleNode(XmlConsts.XML_NAME_EVENT_VARIABLE);
                                    if (eventVariableNode != null)
                                    {
                                        dataXml += eventVariableNode.InnerText + XmlConsts.XML_CLOSE_TAG;
                                    }
                                }
                            }
                            else if (eventType == (int) EExamLogEventTypeArgs.ClientEval)
                            {
                                // Visits every child node of the choice, whatever its name, so
                                // each child adds its own id and length fragment.
                                foreach (XmlNode subResponseNode in responseNode)
                                {
                                    XmlNode subResponseIdNode = subResponseNode.SelectSingleNode(XmlConsts.XML_NAME_RESPONSE_ID);
                                    if (subResponseIdNode != null)
                                    {
                                        dataXml += XmlConsts.XML_NAME_RESPONSE_ID_TAG + subResponseIdNode.InnerText + XmlConsts.XML_CLOSE_TAG;
                                    }

                                    XmlNode datavalueNode = subResponseNode.SelectSingleNode(XmlConsts.XML_NAME_DATA_VALUE);

                                    // The data length is the raw text length; the text length can
                                    // shrink when the value is marked ArgStr. For example, raw
                                    // "a%20b" gives data length 5, while unescaping gives "a b",
                                    // length 3, less whatever the replace pattern removes.
                                    int datavalue = subResponseNode.InnerText.Length;
                                    string dataValueFinalString = subResponseNode.InnerText;
                                    if (datavalueNode != null)
                                    {
                                        // A non-numeric data-value type throws FormatException
                                        // here.
                                        if (Convert.ToInt32(datavalueNode.InnerText) == (int) EOperaType.ArgStr)
                                        {
                                            dataValueFinalString = Regex.Replace(Uri.UnescapeDataString(dataValueFinalString), XmlConsts.XML_REPLACE_PATTERN, string.Empty);
                                        }
                                    }
                                    // Only the two lengths are written, never the answer text
                                    // itself.
                                    dataXml += XmlConsts.XML_TEXTL_LENGTH_TAG + dataValueFinalString.Length.ToString()
                                               + XmlConsts.XML_DATA_LENGTH_TAG + datavalue + XmlConsts.XML_CLOSE_TAG;
                                }
                            }
                        }
                    }
                }
            }

            dataXml += "</dataxml>";
            return dataXml;
        }

        private XmlNode GetItemResponse(XmlDocument xmlDoc)
        {
            // The item id is spliced into the XPath expression, so only the item whose id equals
            // ItemId matches; a null ItemId concatenates as an empty string.
            XmlNode node = xmlDoc.SelectSingleNode(XmlConsts.XML_NAME_ITEM + XmlConsts.XML_ARG + ItemId + XmlConsts.XML_ARG_X_CLOSE);
            if (node == null)
            {
                throw new CCoreException(EErrorCodes.ItemVariableException);
            }

            return node;
        }

        private XmlNode GetResponseNode(XmlDocument xmlDoc)
        {
            // Returns null instead of throwing; GetData decides whether a missing response is an
            // error.
            return xmlDoc.SelectSingleNode(XmlConsts.XML_NAME_ITEM_RESPONSES + XmlConsts.XML_ARG + ItemId + XmlConsts.XML_ARG_X_CLOSE);
        }

        private bool argsHasTypeNode(XmlDocument xmlDoc)
        {
            var itemType = xmlDoc.SelectSingleNode(XmlConsts.XML_ITEMS);

            // True only when the items node, the per-item node for ItemId and its type attribute
            // all exist; the per-item node is looked up twice.
            return itemType != null &&
                itemType.SelectSingleNode(XmlConsts.XML_ARG + ItemId + XmlConsts.XML_ARG_TYPE_CLOSE) != null
                && itemType.SelectSingleNode(XmlConsts.XML_ARG + ItemId + XmlConsts.XML_ARG_TYPE_CLOSE).Attributes[XmlConsts.XML_TYPE]!=null;
        }

        /// <summary>
        /// Returns null, not an error, whenever a path is missing; event types stay None only if
        /// GetEventType also finds nothing.
        /// </summary>
        private string GetItemIdStr(XmlDocument xmlDoc, EFlashCommunicationTypes commType)
        {
            XmlNode itemidNode;
            XmlNode valueNode;

            switch (commType)
            {
                case EFlashCommunicationTypes.FromJavascript:
                    itemidNode = xmlDoc.SelectSingleNode(XmlConsts.XML_ARG_ITEM);

                    if (itemidNode == null)
                    {
                        return null;
                    }

                    valueNode = itemidNode.SelectSingleNode(XmlConsts.XML_ARG_ITEM_ID);

                    if (valueNode == null)
                    {
                        return null;
                    }

                    // The id is read from the selected node's Value, not its InnerText.
                    return valueNode.Value;

                case EFlashCommunicationTypes.FromFlash:
                    itemidNode = xmlDoc.SelectSingleNode(XmlConsts.XML_ARG_VIEW_DATA);

                    // The view-data path is preferred; the define-names path is tried only when no
                    // view-data node exists, not when one exists without an id.
                    if (itemidNode != null)
                    {
                        valueNode = itemidNode.SelectSingleNode(XmlConsts.XML_ARG_ITEM_ID);

                        if (valueNode == null)
                        {
                            return null;
                        }

                        return valueNode.Value;
                    }

                    itemidNode = xmlDoc.SelectSingleNode(XmlConsts.XML_ARG_DEFINE_NAMES);

                    if (itemidNode == null)
                    {
                        return null;
                    }

                    valueNode = itemidNode.SelectSingleNode(XmlConsts.XML_ARG_ITEM_ID);

                    if (valueNode == null)
                    {
                        return null;
                    }

                    return valueNode.Value;
            }

            // Communication types without a case here, including FromJavascriptSuccessCallback,
            // yield a null item id.
            return null;
        }

        private EExamLogEventTypeArgs GetEventType(XmlDocument xmlDoc, EFlashCommunicationTypes commType)
        {
            XmlNode node = null;

            switch (commType)
            {
                case EFlashCommunicationTypes.FromJavascript:
                    node = xmlDoc.SelectSingleNode(XmlConsts.XML_NAME_COMMAND);
                    break;

                case EFlashCommunicationTypes.FromFlash:
                    // In Flash messages an element-data node with no children means no loggable
                    // event, checked before any type nodes are read.
                    XmlNode elementDataNode = xmlDoc.SelectSingleNode(XmlConsts.XML_NAME_ELEMENT_DATA);

                    if (elementDataNode != null)
                    {
                        if (elementDataNode.HasChildNodes == false)
                        {
                            return EExamLogEventTypeArgs.None;
                        }
                    }

                    XmlNodeList typeNodes = xmlDoc.SelectNodes(XmlConsts.XML_NAME_TYPE);

                    if (typeNodes != null && typeNodes.Count > 0)
                    {
                        // Type nodes without a type attribute, or whose type is ignored, are
                        // skipped. A remaining type that the log enum does not define ends the
                        // search with None at once.
                        foreach (XmlNode n in typeNodes)
                        {
                            XmlNode typeAttr = n.SelectSingleNode(XmlConsts.XML_NAME_TYPE_ATTR);

                            if (typeAttr != null &&
                               !Enum.IsDefined(typeof(EIgnoreQuestionTypes),Convert.ToInt32(typeAttr.Value)))
                            {
                                if(!Enum.IsDefined(typeof(EExamLogEventTypeArgs), Convert.ToInt32(typeAttr.Value)))
                                {
                                    return EExamLogEventTypeArgs.None;
                                }
                            }

                            if (typeAttr != null &&
                               !Enum.IsDefined(typeof(EIgnoreQuestionTypes), Convert.ToInt32(typeAttr.Value)))
                            {
                                // Later qualifying nodes overwrite earlier ones, so with nodes A
                                // (ignored), B and C (both valid) the event comes from C.
                                node = n;
                            }
                        }
                    }
                    break;

                case EFlashCommunicationTypes.FromJavascriptSuccessCallback:
                    node = xmlDoc.SelectSingleNode(XmlConsts.XML_ELEMENT_TYPE);
                    break;
            }

            // No matching command, type or element-type node means no event, which leaves Data
            // unset in the constructor.
            if (node == null)
            {
                return EExamLogEventTypeArgs.None;
            }

            XmlNode typeValue = node.SelectSingleNode(XmlConsts.XML_NAME_TYPE_ATTR);

            if (typeValue == null)
            {
                return EExamLogEventTypeArgs.None;
            }

            // Re-checks the chosen value against the log enum, because the JavaScript paths skip
            // the loop's check; only defined values are cast and returned.
            if(!Enum.IsDefined(typeof(EExamLogEventTypeArgs), Convert.ToInt32(typeValue.Value)))
            {
                return EExamLogEventTypeArgs.None;
            }

            return (EExamLogEventTypeArgs)Convert.ToInt32(typeValue.Value);
        }
    }
}
