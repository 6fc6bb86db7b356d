/*
 * Application settings: service URLs and timeouts, local paths, system requirement minimums,
 * feature switches, XML literals and XPaths, plus typed readers for raw app config keys. Units
 * appear only in member names and they differ, some in seconds, others in milliseconds or minutes,
 * so check each name before comparing values. SERVER_ROOT and DELIVERY_ROOT are the only members
 * with setters; every other value is get-only through this contract.
 */
namespace SecureClientCore.Utility
{
    /// <summary>
    /// IConstantsFactory.GetConstants returns an instance of this contract.
    /// </summary>
    public interface IConstants
    {
        /// <summary>
        /// Writable at runtime; strings are immutable, so code that copied the old value keeps the
        /// old one after a set.
        /// </summary>
        string SERVER_ROOT { get; set; }
        string DELIVERY_ROOT { get; set; }
        bool UNIFIED_CLIENT_MODE { get; }
        string CMS_PORTAL { get; }
        string CMS_PORTAL_API { get; }
        string ROOT_URL { get; }
        string Style_Profiles_Path { get; }

        /// <summary>
        /// Each remote service has a URL and an int timeout; the assessment service adds separate
        /// timeouts for the navigation upload and quick calls, and a retry cap.
        /// </summary>
        string INVIGILATESERVICE_URL { get; }
        int INVIGILATESERVICE_TIMEOUT { get; }

        string ASSESSMENTSERVICE_URL { get; }
        int ASSESSMENTSERVICE_TIMEOUT { get; }
        int ASSESSMENTSERVICE_SET_USER_NAVIGATION_AND_ITEM_RESPONSES_TIMEOUT { get; }
        int ASSESSMENTSERVICE_MAXIMUM_RETRIES { get; }
        int ASSESSMENTSERVICE_QUICK_TIMEOUT { get; }

        string CENTRAL_URL { get; }

        string MEMBERSHIPSERVICE_URL { get; }
        int MEMBERSHIPSERVICE_TIMEOUT { get; }

        string SERVER_URL { get; }
        string CONTENT_URL { get; }

        /// <summary>
        /// The level is a string, not an enum, so its spelling must match what the reader of it
        /// expects.
        /// </summary>
        string LOGGING_LEVEL { get; }
        /// <summary>
        /// Archives are limited both by count and by age in minutes.
        /// </summary>
        int LOGGING_FILE_ARCHIVE_LIMIT { get; }
        int MAX_AGE_OF_FILE_ARCHIVES_IN_MINUTES { get; }
        bool Logging_Info_Required_After_Obfuscation { get; }

        string REQUESTDATA_SCHEMA_LOCATION { get; }
        /// <summary>
        /// ENCRYPT_FLEX_CALLS turns encryption on; MAXIMUM_SIZE_TO_ENCRYPT is an int bound whose
        /// unit the name leaves open.
        /// </summary>
        bool ENCRYPT_FLEX_CALLS { get; }
        int MAXIMUM_SIZE_TO_ENCRYPT { get; }

        string LOCAL_FILESTORAGE_PATH { get; }
        string LOCAL_FILESTORAGE_PATH_FOR_ITEMS { get; }
        /// <summary>
        /// A double, so fractional days such as 0.5 are allowed.
        /// </summary>
        double LOCAL_DAYS_TO_DELAY_SUBMITTED_EXAM_DELETION { get; }
        /// <summary>
        /// The wait is in milliseconds, while the default timeout beside it names no unit.
        /// </summary>
        int TIME_TO_WAIT_FOR_CONNECTION_CHECK_IN_MILLISECONDS { get; }
        int CONNECTION_CHECK_NUMBER_OF_RETRIES { get; }
        int CONNECTION_CHECK_DEFAULT_TIMEOUT { get; }
        /// <summary>
        /// The upload intervals mix units: navigation in seconds, dirty responses in milliseconds.
        /// </summary>
        int UPLOAD_USER_NAV_INTERVAL_IN_SECONDS { get; }
        int UPLOAD_DIRTY_RESPONSES_TO_SERVER_INTERVAL_IN_MILLISECONDS { get; }
        int CHECK_RUNNING_PROCESSES_INTERVAL_IN_MILLISECONDS { get; }

        string LOCAL_SYNC_DATABASE_PATH { get; }
        string LOCAL_DATABASE_PATH { get; }
        /// <summary>
        /// Held as a string, not a number, so any size comparison needs parsing first.
        /// </summary>
        string LOCAL_DATABASE_MAX_SIZE { get; }
        /// <summary>
        /// Retry delay and count for local database access.
        /// </summary>
        int DATABASE_RETRY_DELAY { get; }
        int DATABASE_RETRY_COUNT { get; }
        int LOCAL_DATABASE_FILE_WATCH_TIME_INTERVAL_MILLISECONDS { get; }

        string LOCAL_UPLOADED_DOCUMENTS_CACHE_PATH { get; }

        /// <summary>
        /// Versions are doubles and service packs separate ints, so each minimum is a pair to check
        /// together.
        /// </summary>
        double SYSTEM_REQUIREMENT_SQL_COMPACT_SERVER_VERSION { get; }
        int SYSTEM_REQUIREMENT_SQL_COMPACT_SERVER_SERVICEPACK { get; }
        int EXAMS_READ_BATCH_SIZE { get; }

        string REPORTING_CLOSE_BOUNDARY_DESCRIPTION { get; }
        string REPORTING_UnitMetaName { get; }
        string REPORTING_LearningOutComeMetaName { get; }
        double REPORTING_CloseBoundaryValue { get; }
        int REPORTING_CloseBoundaryType { get; }

        /// <summary>
        /// Switch for the whole system requirement test; the minimums below are doubles, except
        /// resolution and the int core count and service packs.
        /// </summary>
        bool SYSTEM_REQUIREMENT_TEST_TURN_ON { get; }
        double SYSTEM_REQUIREMENT_MINIMUM_RAM { get; }
        double SYSTEM_REQUIREMENT_MINIMUM_GRAPHICCARD_RAM { get; }
        double SYSTEM_REQUIREMENT_MINIMUM_HARDDISK_FREE_SPACE { get; }
        double SYSTEM_REQUIREMENT_MINIMUM_FLASH_VERSION { get; }
        /// <summary>
        /// Resolution is one string rather than width and height numbers.
        /// </summary>
        string SYSTEM_REQUIREMENT_MINIMUM_RESOLUTION { get; }
        double SYSTEM_REQUIREMENT_MINIMUM_DOTNET_VERSION { get; }
        int SYSTEM_REQUIREMENT_MINIMUM_DOTNET_SERVICEPACK { get; }
        /// <summary>
        /// A second .NET minimum pair, named for the unified client.
        /// </summary>
        double SYSTEM_REQUIREMENT_MINIMUM_DOTNET_VERSION_UNIFIED_CLIENT { get; }
        int SYSTEM_REQUIREMENT_MINIMUM_DOTNET_SERVICEPACK_UNIFIED_CLIENT { get; }
        double SYSTEM_REQUIREMENT_MINIMUM_PROCESSOR_CLOCK_SPEED { get; }
        string DOTNET_FRAMEWORK_VERSION_4DOT5_AND_HIGHER_DETAILS { get; }
        int SYSTEM_REQUIREMENT_MINIMUM_NUMBER_OF_CORES_IN_THE_PROCESSOR { get; }

        int LEARNING_OUTCOME_MINIMUM_TOTALMARK_FOR_HIGHER_SCORE_BOUNDARIES { get; }

        bool ALLOW_GRAPHICS_CARD_CHECK_TO_IGNORE_UNKNOWN_VALUES { get; }
        bool FORCE_RUNNING_PROCESSES_CHECK { get; }
        int PROCESS_MONITORING_INTERVAL { get; }
        int BYOD_PROCESS_MONITORING_INTERVAL_SECONDS { get; }

        bool ASSUME_CONTENT_IS_IN_USE_AT_DELETION { get; }
        string KEY_CODE_SUFIX_REF { get; }

        int LOCAL_SYNC_GET_EXAM_DOWNLOADS_TIMER_INTERVAL { get; }
        bool ANTI_CHEAT_ENABLED { get; }
        /// <summary>
        /// Passing null, the default, supplies no fallback value; the double reader takes no
        /// default at all.
        /// </summary>
        int GetIntFromAppConfig(string key, int? defaultValue = null);
        double GetDoubleFromAppConfig(string key);
        /// <summary>
        /// allowEmptyValue defaults to false, so a caller that accepts an empty setting must pass
        /// true.
        /// </summary>
        string GetStringFromAppConfig(string key, bool allowEmptyValue = false);
        /// <summary>
        /// URLs have their own reader, separate from plain strings.
        /// </summary>
        string GetUrlFromAppConfig(string key);

        /// <summary>
        /// Job delay bounds, both named in seconds.
        /// </summary>
        int MAX_JOB_DELAY_IN_SECONDS { get; }
        int MIN_JOB_DELAY_IN_SECONDS { get; }


        bool NEVER_SHOW_TASKBAR_FOR_LOCKED_EXAM { get; }
        bool AUTO_MARK_UNATTEMPTED_HUMAN_MARKED_QUESTIONS { get; }

        /// <summary>
        /// Number of decimal places used for percentage scores.
        /// </summary>
        int RESULTS_PERCENTAGE_SCORE_NUM_DECIMAL_PLACES { get; }

        int SYSTEM_REQUIREMENT_MINIMUM_GIRTH_FOR_SPLITSCREEN { get; }
        bool SPLITSCREEN_ENABLED { get; }
        int FLASH_CONTROL_WIDTH { get; }
        int FLASH_CONTROL_HEIGHT { get; }
        int DELIVERY_ENGINE_MINIMUM_CONTAINER_WIDTH { get; }
        /// <summary>
        /// Typed as EDockPosition rather than a string, so only defined dock values fit.
        /// </summary>
        EDockPosition DELIVERY_ENGINE_DEFAULT_SPLIT_DOCK_POSITION { get; }

        string GOOGLE_ANALYTICS_TRACKING_ID { get; }
        bool GOOGLE_ANALYTICS_ENABLED { get; }

        bool CLEANUP_ON_START_ENABLED { get; }
        bool CLEANUP_ON_EXIT_ENABLED { get; }

        string ENCRYPTEDITEMEXTENSION { get; }

        int PROCESS_INVIGILATION_DELAY { get; }
        bool PROCESS_INVIGILATION_ENABLED { get; }

        string FINBOX_CONTEXTKEY { get; }

        int SECUREFILEATTACH_LAUNCH_DELAY_MILLISECONDS { get; }
        int HTML_SOURCE_MATERIAL_PADDING { get; }
        int SECUREFILEATTACH_LAUNCH_TIMEOUT_SECONDS { get; }

        /// <summary>
        /// Each switch group here pairs a setting name with a log message or a secure string, or
        /// both; all are strings.
        /// </summary>
        string ENABLE_SCREEN_CAPTURING_APP_SETTING { get; }
        string ENABLE_SCREEN_CAPTURING_LOG_MESSAGE { get; }

        string ENABLE_WINDOWS_TEXT_EXPERIENCE_APP_SETTING { get; }
        string ENABLE_WINDOWS_TEXT_EXPERIENCE_SECURE_STRING { get; }
        string ENABLE_WINDOWS_TEXT_EXPERIENCE_LOG_MESSAGE { get; }

        string APPLICATIONS_BLACKLIST_BYPASS_APP_SETTING { get; }
        string APPLICATIONS_BLACKLIST_BYPASS_LOG_MESSAGE { get; }
        string APPLICATIONS_BLACKLIST_BYPASS_SECURE_STRING { get; }

        string VIRTUALISATION_SETTING_APP_SETTING { get; }
        string VIRTUALISATION_SETTING_SECURE_STRING { get; }

        string CHROMIUM_DOWNLOAD_PATH { get; }

        int REMOTE_DESKTOP_MONITORING_INTERVAL_IN_SECONDS { get; }

        int HTML_MARKING_MAX_DEGREES_PARALLELIZATION_DEFAULT { get; }

        /// <summary>
        /// Viewer whitelist: a file URL, a local path for it, and an HTML page path for content not
        /// on the list.
        /// </summary>
        string VIEWER_WHITELIST_FILE_URL { get; }
        string VIEWER_WHITELIST_FILE_PATH { get; }
        string VIEWER_NON_WHITELIST_HTML_PATH { get; }

        /// <summary>
        /// An int bitrate, the same type IAudioConverter's MP3 methods take.
        /// </summary>
        int MP3_BIT_RATE_HTML { get; }

        bool OFFICE_SIMULATION_ENABLED { get; }

        string SECUREASSESS_UI_INVIGILATE { get; }

        string SECUREASSESS_APP_PATH { get; }
        string SDP { get; }

        string LOCAL_CDN_RESOURCE_PATH { get; }

        string CQT_CDN_URL { get; }
        string CQT_CDN_DOMAIN { get; }

        /// <summary>
        /// Number of retries for service calls.
        /// </summary>
        int SERVICE_RETRIES { get; }
        /// <summary>
        /// Milliseconds; the wait before retry i is this times i.
        /// </summary>
        int EXPONENTIAL_BACKOFF_GROWTH { get; }

        bool GOOGLE_ANALYTICS_USE_SSL { get; }

        string DefaultWordSimulationExecutablePath { get; }
        string DefaultExcelSimulationExecutablePath { get; }

        /// <summary>
        /// Start node, end node and key for local sync data, all plain strings.
        /// </summary>
        string Sync_Local_Data_StartNode { get; }
        string Sync_Local_Data_EndNode { get; }
        string Sync_Local_Data_EncryptionKey { get; }
        /// <summary>
        /// Format string with {0} total, {1} current and {2} attempts.
        /// </summary>
        string CopyFile_ProgressMessageTemplate { get; }

        /// <summary>
        /// Path pieces: folder extension, directory separator, file extensions and image folder
        /// names.
        /// </summary>
        string CCXFOLDER_EXT { get; }
        string DIRECTORY_SEPARATOR { get; }

        string XML_FILE_EXTENSION { get; }
        string HTML_FILE_EXTENSION { get; }
        string IMAGE_SUBFOLDER { get; }
        string IMAGE_PREFIX_LOCALHOST { get; }
        string ITEM_HTML_SOURCE_MATERIAL { get; }

        /// <summary>
        /// Literals and XPaths read from the server's validate-keycode, exam script and structure XML.
        /// </summary>
        string SERVER_RETURN_SUCCESS_LITERAL { get; }
        /// <summary>
        /// Plain strings, so a wrong XPath or literal shows up only when it is evaluated against a
        /// server reply.
        /// </summary>
        string SERVER_RETURN_PROCESSES_TAG_DIFFERENT { get; }
        string SERVER_FORENAME_LITERAL { get; }
        string VALDIATE_KEYCODE_PROCESS_TAG_XPATH { get; }
        string VALDIATE_KEYCODE_LANGUAGE_TAG_XPATH { get; }
        string VALDIATE_KEYCODE_LANGUAGE_ATTRIBUTE_TAG_XPATH { get; }
        string ENCRYPTED_FOLDER_CONTENT_XPATH { get; }
        string SERVER_KEY_CAN_TAKE_HML5_EXAM_XPATH { get; }
        string CAN_TAKE_HML5_EXAM_XPATH_VALUE_TRUE { get; }
        string SERVER_KEY_EXAM_INSTANCE_ID_XPATH { get; }
        string SERVER_KEY_EXAM_STATE_XPATH { get; }
        string SERVER_KEY_LOGGING_TO_SERVER_XPATH { get; }
        string SERVER_KEY_STYLE_PROFILE_METHOD_NICK_NAME_PATH { get; }
        /// <summary>
        /// Markers for processes and closing processes not being found in the database.
        /// </summary>
        string DATABASE_PROCESSES_NOT_FOUND { get; }
        string DATABASE_CLOSING_PROCESSES_NOT_FOUND { get; }

        /// <summary>
        /// Column names of the exam details row the local database returns.
        /// </summary>
        string EXAM_DETAILS_COLUMN_EXAM_STATE { get; }
        /// <summary>
        /// Column names, so each must match the exam details row exactly.
        /// </summary>
        string EXAM_DETAILS_COLUMNS_STRUCTURE_XML { get; }
        string EXAM_DETAILS_COLUMNS_PROCESSES_XML { get; }
        string EXAM_DETAILS_COLUMNS_FOLDERS_CONTENT_XML { get; }
        string EXAM_DETAILS_COLUMN_STRUCTURE_DOWNLOADED { get; }
        string EXAM_DETAILS_COLUMN_NO_DUPE_CHECK { get; }
        string EXAM_DETAILS_COLUMN_EXAM_CACHE_MODE { get; }
    }
}
