namespace SecureClientCore.Local.Models
{
    /// <summary>
    /// Paths, names and texts CandidateInteractionLogs reads an interaction's XML with. Every event carries its
    /// type in an eventType attribute (as the server and external tool events do); items are matched on stdRef.
    /// </summary>
    internal static class XmlConsts
    {
        // Item lookups: XML_NAME_ITEM + XML_ARG + itemId + XML_ARG_X_CLOSE.
        public const string XML_ARG = "*[@stdRef='";
        public const string XML_ARG_X_CLOSE = "']";
        public const string XML_ARG_TYPE_CLOSE = "']";
        public const string XML_NAME_ITEM = "//";
        public const string XML_NAME_ITEM_RESPONSES = "//itemResponses/";
        public const string XML_ITEMS = "//items";
        public const string XML_TYPE = "type";

        // Item id of a page (FromJavascript) or player (FromFlash) message.
        public const string XML_ARG_ITEM = "//item";
        public const string XML_ARG_VIEW_DATA = "//itemHandlerChanged";
        public const string XML_ARG_DEFINE_NAMES = "//unloadItems";
        public const string XML_ARG_ITEM_ID = "@stdRef";

        // Event type.
        public const string XML_NAME_COMMAND = "//command";
        public const string XML_NAME_ELEMENT_DATA = "//questionChanged";
        public const string XML_ELEMENT_TYPE = "/*";
        public const string XML_NAME_TYPE = ".//type";
        public const string XML_NAME_TYPE_ATTR = "@eventType";

        // Event data.
        public const string XML_NAME_DATA = "//data";
        public const string XML_NAME_DATA_XML = "//dataxml";
        public const string XML_ATTR_EXAM_SESSION_ID = "examSessionId";
        public const string TRACKING_STATE_XML_TAG = "<trackingState state=\"{0}\"/>";
        public const string XML_NOT_VALID = "The tracking XML is not valid: [{0}]";
        public const string XML_EXAM_SESSION_ID_NOT_EXIST = "Attribute 'examSessionId' missing from the tracking XML: [{0}]";
        public const string XML_EXAM_SESSION_ID_NOT_VALID = "Attribute 'examSessionId' is not a number in the tracking XML: [{0}]";

        // The chosen answers of an item response, written as |name:value| pairs.
        public const string XML_NAME_RESPONSE = "response";
        public const string XML_ATTR_ANSWER_NODE = "answer";
        public const string XML_NAME_RESPONSE_CHOICE = "choice";
        public const string XML_NAME_EVENT_TYPE = "eventType";
        public const string XML_NAME_RESPONSE_ID = "responseId";
        public const string XML_NAME_TEXT = "text";
        public const string XML_NAME_EVENT_VARIABLE = "variable";
        public const string XML_NAME_DATA_VALUE = "value";
        public const string XML_REPLACE_PATTERN = @"<span\sclass=""dnd-question-bank-space-holder"">(.*?)<\/span>";
        public const string XML_CHOICE_START_TAG = "|choice:";
        public const string XML_NAME_RESPONSE_ID_TAG = "|responseId:";
        public const string XML_TEXTL_LENGTH_TAG = "|input:";
        public const string XML_DATA_LENGTH_TAG = "|length:";
        public const string XML_CLOSE_TAG = "|";
    }

    /// <summary>
    /// How a response's value is held: ArgStr values are URL-escaped text that may hold the drag-and-drop
    /// placeholders XmlConsts.XML_REPLACE_PATTERN removes.
    /// </summary>
    internal enum EOperaType
    {
        ArgStr = 1
    }

    /// <summary>
    /// The source place CandidateInteractionLogs names in its log lines.
    /// </summary>
    internal static class CPreProcessor
    {
        public const string __FILENAME__ = "CandidateInteractionLogs.cs";
        public const int __LINE__ = 0;
    }
}
