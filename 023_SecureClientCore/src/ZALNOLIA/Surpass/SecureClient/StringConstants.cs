namespace ClientUtility.Utility.Xml
{
    /// <summary>
    /// Names of the request values the client's content handlers read (the same names the
    /// JSON form of a content request uses) and the client's fixed messages.
    /// </summary>
    public static class StringConstants
    {
        public const string itemId = "iid";
        public const string token = "tk";
        public const string itemVersion = "iv";
        public const string file = "file";
        public const string suffix = "suffix";
        public const string styleProfileId = "sid";
        public const string documentId = "documentId";
        public const string examSessionId = "examSessionId";
        public const string fileId = "fileId";
        public const string manageUploadId = "manageUploadId";

        public const string errorMsg_invalidSourceInformation = "Invalid source information.";
    }
}
