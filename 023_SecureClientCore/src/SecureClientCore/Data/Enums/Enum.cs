namespace SecureClientCore.Data.Enums
{
    /// <summary>
    /// Values stored in the local database's columns.
    /// </summary>
    public static class Enum
    {
        public static class Documents
        {
            /// <summary>
            /// The DocumentType column of a stored document (as EExamDocumentTypes).
            /// </summary>
            public enum DocumentType
            {
                Attachment = EExamDocumentTypes.Attachment,
                ChunkedAudioDocument = EExamDocumentTypes.ChunkedAudioDocument
            }
        }
    }
}
