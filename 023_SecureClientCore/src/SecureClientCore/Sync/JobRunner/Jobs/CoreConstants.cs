using SecureClientCore.Utility;

namespace SecureClientCore.Sync.JobRunner.Jobs
{
    /// <summary>
    /// Constants the sync jobs share: the service reply's error attribute, the nodes read from the pre-cached
    /// exam details, the exam script and the download info, and the job error texts and log codes.
    /// </summary>
    public static class CoreConstants
    {
        /// <summary>
        /// Key codes are eight characters; the last two (from index 6) name the local database they live in.
        /// </summary>
        public const int KEYCODE_SUFFIX_STARTING_LOCATION = 6;

        /// <summary>
        /// Job delays are configured in seconds.
        /// </summary>
        public const int IN_MILLISECONDS = 1000;

        /// <summary>
        /// The jobs read and write the exam rows the local exam stores, so they use the configured local data password.
        /// </summary>
        public static readonly string EncryptionPasswordToUseWhenHashingJobIds = new CConstantsFactory().GetConstants().Sync_Local_Data_EncryptionKey;

        public const string EncryptionSaltToUseWhenHashingExamInstanceIds = "SALT_PLACEHOLDER";

        public const string EncryptionPasswordToUseWhenHashingExamInstanceIds = "PASSWORD_PLACEHOLDER";

        /// <summary>
        /// The attribute of a service reply's first node that holds its error code (0 = success).
        /// </summary>
        public const string ERROR_CODE_LOCATION = "value";

        public const string ACCESS_TOKEN_XPATH = "//Token";

        // Nodes of the pre-cached exam details, stored with the exam row.
        public const string EXAM_STRUCTURE_NODE = "//ItemFilterPass1";
        public const string DISTRIBUTION_PLANS_NODE = "//ItemFilterPass2";
        public const string CONSTRAINTS_NODE = "//EnvironmentDetails";

        // The exam script: its Information node holds a second encrypted block of sibling elements, which is
        // wrapped in one root before it is read.
        public const string EXAM_STRUCTURE_WRAPPER_XPATH = "//Information";
        public const string EXAM_STRUCTURE_WRAPPER = "";
        public const string DELAYED_RELEASE_ENABLED_XPATH = "//SectionCount";
        public const string DELAYED_RELEASE_DATE_XPATH = "//StructureImageName";
        public const string DELAYED_RELEASE_DELAY_DAYS_XPATH = "//TimeStarted";
        public const string SCORM_DURATION_XPATH = "//DurationMinutes";

        // The download info: one itm node per item, with its code and version as attributes.
        public const string ITEM_BY_ID_NODE = "//itm";
        public const string ITEM_ID_NODE_WITH_ALTERNATES = "@ic";
        public const string ITEM_VERSION_NODE = "@vn";

        public const string ERROR_EXAM_DETAILS_MISSING = "Supplied XML file not correct in DownloadExamJob.";
        public const string ERROR_UNABLE_TO_FIND_SERVICE = "Automatically assigned endpoint not present in xml.";
        public const string ERROR_INVALID_CREDENTIALS = "Failed to authenticate user during sync job runner.";
        public const string ERROR_ITEM_ID_NODE_MISSING = "Exam Xml had no item code present!";
        public const string ERROR_PROBLEM_WITH_SYNC = "Invalid response received from Service";

        // Codes logged with the exceptions the jobs catch.
        public const int ERROR_PARSING_XML = (int)EErrorCodes.XmlParsingException;
        public const int ERROR_EXAM_DOWNLOAD_FAILED = (int)EErrorCodes.CannotDownloadExamsWithNoConnection;
        public const int ERROR_STYLE_PROFILE_DOWNLOAD_FAILED = (int)EErrorCodes.MarkedExamStyleProfile;
    }

    /// <summary>
    /// Error codes of the sync errors the jobs record (CSyncError.ErrorCode, read back as EErrorCodes).
    /// </summary>
    public static class ERROR_TYPES
    {
        public const int NO_ERROR = (int)EErrorCodes.Success;
        public const int EXAM_DETAILS_MISSING = (int)EErrorCodes.ErrorGettingStructureXml;
        public const int GET_SERVICE_ERROR = (int)EErrorCodes.SyncUnableToMakeAssessmentServiceFromFactory;
        public const int AUTHENTICATION_FAILED = (int)EErrorCodes.UserNotAuthorized;
        public const int ITEM_ID_NODE_MISSING = (int)EErrorCodes.ErrorGettingItemIdAttribute;
        public const int ITEM_VERSION_NODE_MISSING = (int)EErrorCodes.ErrorGettingItemVersionAttribute;
        public const int SERVICE_CALL_ERROR = (int)EErrorCodes.ItemPackageIsNull;
        public const int DATE_BASE_ERROR = (int)EErrorCodes.ErrorGettingItemContentId;
    }
}
