using ZALNOLIA.SecureAssess.Core.DocumentReport;

namespace ZALNOLIA.SecureAssess.Core
{
    /// <summary>
    /// The document type reports are generated in.
    /// </summary>
    public static class DocumentTypeConstants
    {
        public const string Report = CDocumentFormatType.PDF;
    }

    /// <summary>
    /// Folders (under the application folder) generated documents are stored in.
    /// </summary>
    public static class SyncFilePaths
    {
        public const string SITTING_FOLDER = @"sitting\";
    }

    /// <summary>
    /// Log categories of the document report controller.
    /// </summary>
    public static class Log
    {
        public const string CLIENT_CATEGORY = "Client";
    }

    /// <summary>
    /// Texts logged with the document report controller's errors.
    /// </summary>
    public static class ErrorCodes
    {
        public const string APPLICATION_INTERNAL_APPLICATION_ERROR = "Internal application error";
    }
}
