namespace SecureClientCore
{
    /// <summary>
    /// The kinds of candidate document stored for an exam: a file the candidate attached (0, the stores' default)
    /// or a recording kept as data chunks.
    /// </summary>
    public enum EExamDocumentTypes
    {
        Attachment = 0,
        ChunkedAudioDocument = 1
    }
}
