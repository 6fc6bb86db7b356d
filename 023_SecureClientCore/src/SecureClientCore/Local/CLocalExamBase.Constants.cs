namespace SecureClientCore.Local
{
    public partial class CLocalExamBase
    {
        /// <summary>
        /// An error the local exam reports: its code (an EErrorCodes value) and its text. It reads as its text
        /// where a message is wanted and as its code where a number is wanted (the logger's code argument);
        /// an exception takes its code through an explicit cast.
        /// </summary>
        protected struct ErrorEntry
        {
            public readonly int Code;
            public readonly string Text;

            public ErrorEntry(EErrorCodes code, string text)
            {
                Code = (int)code;
                Text = text;
            }

            public static implicit operator string(ErrorEntry error) => error.Text;

            public static implicit operator int(ErrorEntry error) => error.Code;

            public static explicit operator EErrorCodes(ErrorEntry error) => (EErrorCodes)error.Code;

            public override string ToString() => Text;
        }

        /// <summary>
        /// The errors, texts and markers of the local exam. Results are XML: a success is
        /// &lt;return&gt;&lt;full&gt;&lt;data&gt;...&lt;/data&gt;&lt;/full&gt;&lt;/return&gt; and an error (from the
        /// server or from IHelperMethods.BuildFullReturn) is
        /// &lt;return&gt;&lt;full errorCode="N"&gt;message&lt;/full&gt;&lt;/return&gt;, so a reply is an error when it
        /// starts with ERROR_MARKER_STRING.
        /// </summary>
        protected static class Error
        {
            public const string ERROR_MARKER_STRING = "<return><full errorCode=\"";
            public const string NONE_XML = "<none/>";

            public const string ERROR_MARKER_STRING_FOR_STRUCTURE_XML = "The structure XML reply is an error: ";
            public const string ERROR_MARKER_STRING_IN_DOCUMENT_STRUCTURE_XML = "The document structure XML reply is an error: ";
            public const string ERROR_MARKER_STRING_FOR_DOCUMENT_CHUNKS = "The audio document chunks reply is an error: ";
            public const string ERROR_FOUND_WHEN_CHECKING_FOR_DIRTY_DOCUMENTS = "Error found when checking for dirty documents: {0}";
            public const string ERROR_WHEN_CONVERTING_DOCUMENTS_FOR_UPLOAD = "Error when converting the documents for upload: {0}";

            public static readonly ErrorEntry CLIENT_UNKNOWN_ERROR = E(EErrorCodes.UnknownError, "Unknown error");
            public static readonly ErrorEntry CLIENT_INTERNAL_ERROR = E(EErrorCodes.UnknownError, "Internal error");
            public static readonly ErrorEntry UNICODE_DEBUG_LOG = E(EErrorCodes.Success, "Debug");
            public static readonly ErrorEntry CLIENT_COULD_NOT_CONNECT_TO_SERVER = E(EErrorCodes.ConnectionNotAvailable, "Could not connect to the server");
            public static readonly ErrorEntry CLIENT_ERROR_CONNECTION = E(EErrorCodes.CONNECT_FAILED, "Connection error");
            public static readonly ErrorEntry CLIENT_ERROR_KILLING_PROCESS = E(EErrorCodes.UnknownError, "Error killing the process");
            public static readonly ErrorEntry CLIENT_ERROR_CREATING_DIRECTORY_FOR_KEYCODE = E(EErrorCodes.CREATINGDOWNLOADSFOLDERFAILED, "Error creating the directory for the keycode");
            public static readonly ErrorEntry CLIENT_COULD_NOT_GET_FILE_SYSTEM_ACCESS = E(EErrorCodes.CL_ERROR_CANNOT_CREATE_DIRECTORY, "Could not get file system access");
            public static readonly ErrorEntry CLIENT_COULD_NOT_DETELE_ITEM = E(EErrorCodes.ErrorDeletingTheKeycodeItemLink, "Could not delete the item");
            public static readonly ErrorEntry CLIENT_COULD_NOT_DETERMINE_ITEM_VERSION = E(EErrorCodes.UnableToParseItemVersionOrValueIsNull, "Could not determine the item version");
            public static readonly ErrorEntry CLIENT_COULD_NOT_OBTAIN_ITEM_ENCRYPTION_KEY = E(EErrorCodes.ErrorGettingItemContentAdvancedEncryption, "Could not obtain the item encryption key");
            public static readonly ErrorEntry CLIENT_FAILED_TO_RETRIEVE_CONTENT_ID_AFTER_INSERT_FOR_ITEM = E(EErrorCodes.ErrorGettingItemContentId, "Failed to retrieve the content id after inserting the item");
            public static readonly ErrorEntry CLIENT_LOCAL_ITEM_PACKAGE_IS_CORRUPT = E(EErrorCodes.UnableToUnpackExamItem, "The local item package is corrupt");
            public static readonly ErrorEntry UNABLE_TO_LOCATE_LOCAL_STRUCTURE_XML = E(EErrorCodes.ErrorGettingStructureXml, "Unable to locate the local structure XML");
            public static readonly ErrorEntry CLIENT_COULD_NOT_FIND_STRUCTURE_XML = E(EErrorCodes.ErrorGettingStructureXml, "Could not find the structure XML");
            public static readonly ErrorEntry CLIENT_COULD_NOT_READ_EXAM_STRUCTURE_XML = E(EErrorCodes.ErrorParsingStructureXml, "Could not read the exam structure XML");
            public static readonly ErrorEntry CLIENT_COULD_NOT_DOWNLOAD_STRUCTURE = E(EErrorCodes.ErrorGettingExamStructure, "Could not download the structure");
            public static readonly ErrorEntry CLIENT_EXAM_CONTENT_Failed_DOWNLOAD = E(EErrorCodes.CannotDownloadExamsWithNoConnection, "Exam content failed to download");
            public static readonly ErrorEntry CLIENT_FINISHED_EXAM_CONTENT_DOWNLOAD = E(EErrorCodes.Success, "Finished the exam content download");
            public static readonly ErrorEntry CLIENT_ADVANCED_DOWNLOAD_ERROR = E(EErrorCodes.ErrorDownloadingExamForAdminPanel, "Advanced download error");
            public static readonly ErrorEntry CLIENT_COULD_NOT_DOWNLOAD_ADVANCED = E(EErrorCodes.ErrorDownloadingExamForAdminPanel, "Could not download the exam in advance");
            public static readonly ErrorEntry CLIENT_ERROR_ADVANCED_DOWNLOAD_INTERNAL_ERROR = E(EErrorCodes.ErrorDownloadingExamForAdminPanel, "Internal error in the advanced download");
            public static readonly ErrorEntry CLIENT_ERROR_WHEN_ATTEMPTING_ADVANCED_DOWNLOAD = E(EErrorCodes.ErrorSettingUpExamForAdminPanelDownload, "Error when attempting the advanced download");
            public static readonly ErrorEntry CLIENT_COULD_NOT_DETERMINE_EXAM_INSTANCE_ID_FOR_ADVANCED_DOWNLOAD = E(EErrorCodes.InvalidExamInstanceIdForAdminDownload, "Could not determine the exam instance id for the advanced download");
            public static readonly ErrorEntry CLIENT_COULD_NOT_FIND_END_USER_TOKEN = E(EErrorCodes.ErrorSettingUpExamForAdminPanelDownload, "Could not find the end user token");
            public static readonly ErrorEntry CLIENT_COULD_NOT_FIND_QAV_HTML_ANSWER_MASTER_LIST_XML = E(EErrorCodes.ErrorSettingUpExamForAdminPanelDownload, "Could not find the answer master list XML");
            public static readonly ErrorEntry CLIENT_COULD_NOT_FIND_AUDITABLE_EVENTS_XML = E(EErrorCodes.ErrorSettingUpExamForAdminPanelDownload, "Could not find the auditable events XML");
            public static readonly ErrorEntry CLIENT_SET_UP_XML_EXCEPTION = E(EErrorCodes.ErrorSettingUpExamForAdminPanelDownload, "Exception setting up the exam XML");
            public static readonly ErrorEntry CLIENT_SYNC_LOGS_FAILED = E(EErrorCodes.ErrorUploadingCandidateInteractionLog, "Syncing the logs failed");
            public static readonly ErrorEntry CLIENT_SCA_SYNC_FAILED = E(EErrorCodes.ErrorUploadingCandidateInteractionLog, "Syncing the candidate actions failed");
            public static readonly ErrorEntry CLIENT_COULD_NOT_DOWNLOAD_COMPLETE_DOCUMENT = E(EErrorCodes.DocumentContentIsNull, "Could not download the complete document");
            public static readonly ErrorEntry CLIENT_COULD_NOT_OBTAIN_DOCUMENT_DETAILS = E(EErrorCodes.ErrorGettingDocumentId, "Could not obtain the document details");
            public static readonly ErrorEntry UNABLE_TO_DOWNLOAD_AUDIO_DOCUMENT = E(EErrorCodes.ErrorSettingUpAudio, "Unable to download the audio document");
            public static readonly ErrorEntry CLIENT_CONTINUING_WITH_NO_ATTACHED_DOCUMENTS = E(EErrorCodes.ErrorGettingDocuments, "Continuing with no attached documents");
            public static readonly ErrorEntry CLIENT_FAILED_TO_GET_CORRECT_DOCS_FROM_DATABASE = E(EErrorCodes.ErrorGettingDocuments, "Failed to get the correct documents from the database");
            public static readonly ErrorEntry CLIENT_FAILED_DOCUMENT_FOUND_UPLOADING = E(EErrorCodes.UploadDocumentsFailure, "Documents found to upload");
            public static readonly ErrorEntry CLIENT_UNABLE_TO_CONVERT_DOCS_TO_XML_AND_ZIP = E(EErrorCodes.UploadDocumentsFailure, "Unable to convert the documents to XML and zip them");

            private static ErrorEntry E(EErrorCodes code, string text) => new ErrorEntry(code, text);
        }

        /// <summary>
        /// How an exam's content is held; None until the stored mode is read.
        /// </summary>
        protected enum EExamCacheModes
        {
            None = 0
        }

        protected static class Constants
        {
            /// <summary>
            /// Timestamps of the candidate interaction logs sent to the server.
            /// </summary>
            public const string LOGGING_DATE_FORMAT = "yyyy-MM-dd HH:mm:ss.fff";

            /// <summary>
            /// The style profile's manifest in its folder (GetStyleProfilePath).
            /// </summary>
            public const string STYLEPROFILE_XML_FILE_NAME = "Manifest_StyleProfile.xml";
        }
    }
}
