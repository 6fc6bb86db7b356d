/*
 * Collects the client's settings in one object. The constructor reads each configurable value once
 * through the inherited CConfigReader helpers and stores it in a property. Fixed strings such as
 * XPath expressions, column names, file extensions and response fragments come straight from code
 * in expression-bodied properties. Because values are stored at construction, an instance keeps
 * the configuration as it was when it was created and does not see later changes. Integer settings
 * become flags in two ways, either by Convert.ToBoolean or by comparing with 1. Some assignments
 * build on values set earlier in the constructor, so their order matters.
 */
using System;
using System.IO;
using System.Security;

namespace SecureClientCore.Utility
{
    /// <summary>
    /// Creating an instance runs every configuration read in the constructor, one lookup per key,
    /// so code that keeps a single instance reuses those values instead of reading the
    /// configuration again.
    /// </summary>
    public class CConstants : CConfigReader, IConstants
    {
        /// <summary>
        /// These two are public mutable fields rather than properties, so any code holding the
        /// object can reassign them, and the new value is seen only through that instance.
        /// </summary>
        public string ITEMEXENSION = ".dll";
        public string ZIPEXENSION = ".xml";
        /// <summary>
        /// This readonly field backs ENCRYPTEDITEMEXTENSION and keeps its initializer value for the
        /// life of the instance.
        /// </summary>
        private readonly string m_ENCRYPTEDITEMEXTENSION = ".enc";
        /// <summary>
        /// This readonly field backs FINBOX_CONTEXTKEY and, like the field above, cannot change
        /// after construction.
        /// </summary>
        private readonly string m_FINBOX_CONTEXTKEY = "<FINBOX_CONTEXT_KEY>";

        // Fixed values read through the class (not through IConstants).
        public const string ERROR_CATEGORY = "SecureClientCore";
        /// <summary>
        /// Like every const here, these values are copied into each assembly that compiles against
        /// them, so a change here reaches other assemblies only after they are rebuilt.
        /// </summary>
        public const int ASSESSMENTSERVICE_NUMBER_OF_RETRIES_SETUP_CONNECTION = 3;
        public const int ASSESSMENTSERVICE_INTERVAL_BETWEEN_RETRIES = 1000;
        public const string PRECHECK_SOAP_QUERY = "HMAC-SHA256";
        public const string PRECHECK_HTML_QUERY = "HMAC-SHA512";
        /// <summary>
        /// This XPath selects every section element whose parent is an assessment element at any
        /// depth of the document. STRUCTURE_ITEM_NODE below is only a bare element name, not a
        /// path.
        /// </summary>
        public const string STRUCTURE_SECTIONS_XPATH = "//assessment/section";
        public const string STRUCTURE_ITEM_NODE = "item";
        /// <summary>
        /// The port is fixed in code rather than read from configuration, so it cannot differ
        /// between installations without a rebuild.
        /// </summary>
        public const int LOCALHOST_WEB_EXAM_PORT = 8765;

        #region IConstants Members

        #region Properties
        /// <summary>
        /// SERVER_ROOT and DELIVERY_ROOT have public setters. SERVER_ROOT is seeded from
        /// configuration in the constructor, but DELIVERY_ROOT is never assigned here and stays
        /// null until a caller sets it.
        /// </summary>
        public virtual string SERVER_ROOT { get; set; }
        public virtual string DELIVERY_ROOT { get; set; }

        /// <summary>
        /// From here on, most properties are virtual with private setters. Only this class's
        /// constructor assigns them, but a derived class can override the getter to return a
        /// different value.
        /// </summary>
        public virtual bool UNIFIED_CLIENT_MODE { get; private set; }
        public virtual string CMS_PORTAL { get; private set; }

        public virtual string Style_Profiles_Path { get; private set; }

        public virtual string CMS_PORTAL_API { get; private set; }

        public virtual string ROOT_URL { get; private set; }

        public virtual string INVIGILATESERVICE_URL { get; private set; }
        public virtual int INVIGILATESERVICE_TIMEOUT { get; private set; }

        public virtual string ASSESSMENTSERVICE_URL { get; private set; }
        public virtual int ASSESSMENTSERVICE_TIMEOUT { get; private set; }

        public virtual int ASSESSMENTSERVICE_SET_USER_NAVIGATION_AND_ITEM_RESPONSES_TIMEOUT { get; private set; }
        public virtual int ASSESSMENTSERVICE_MAXIMUM_RETRIES { get; private set; }
        public virtual int ASSESSMENTSERVICE_QUICK_TIMEOUT { get; private set; }


        public virtual string CENTRAL_URL { get; private set; }

        public virtual string MEMBERSHIPSERVICE_URL { get; private set; }
        public virtual int MEMBERSHIPSERVICE_TIMEOUT { get; private set; }

        public virtual string SERVER_URL { get; private set; }
        public virtual string CONTENT_URL { get; private set; }
        public virtual string LOGGING_LEVEL { get; private set; }
        public virtual int LOGGING_FILE_ARCHIVE_LIMIT { get; private set; }
        public virtual int MAX_AGE_OF_FILE_ARCHIVES_IN_MINUTES { get; private set; }
        public virtual bool Logging_Info_Required_After_Obfuscation { get; private set; }
        public virtual string REQUESTDATA_SCHEMA_LOCATION { get; private set; }
        /// <summary>
        /// This property is neither virtual nor privately set: the constructor starts it at true,
        /// and any holder of the instance can switch it afterwards.
        /// </summary>
        public bool ENCRYPT_FLEX_CALLS { get; set; }

        public virtual int MAXIMUM_SIZE_TO_ENCRYPT { get; private set; }

        public virtual string LOCAL_FILESTORAGE_PATH { get; private set; }
        public virtual string LOCAL_FILESTORAGE_PATH_FOR_ITEMS { get; private set; }
        public virtual double LOCAL_DAYS_TO_DELAY_SUBMITTED_EXAM_DELETION { get; private set; }
        /// <summary>
        /// The property is expression-bodied and non-virtual and returns the readonly field, so it
        /// can be neither overridden nor changed after construction.
        /// </summary>
        public string ENCRYPTEDITEMEXTENSION => m_ENCRYPTEDITEMEXTENSION;

        public virtual int TIME_TO_WAIT_FOR_CONNECTION_CHECK_IN_MILLISECONDS { get; private set; }
        public virtual int CONNECTION_CHECK_NUMBER_OF_RETRIES { get; private set; }
        public virtual int CONNECTION_CHECK_DEFAULT_TIMEOUT { get; private set; }

        public virtual int UPLOAD_USER_NAV_INTERVAL_IN_SECONDS { get; private set; }
        public virtual int UPLOAD_DIRTY_RESPONSES_TO_SERVER_INTERVAL_IN_MILLISECONDS { get; private set; }
        public virtual int CHECK_RUNNING_PROCESSES_INTERVAL_IN_MILLISECONDS { get; private set; }
        public virtual string LOCAL_SYNC_DATABASE_PATH { get; private set; }
        public virtual string LOCAL_DATABASE_PATH { get; private set; }
        public virtual string LOCAL_DATABASE_MAX_SIZE { get; private set; }
        public virtual int DATABASE_RETRY_DELAY { get; private set; }
        public virtual int DATABASE_RETRY_COUNT { get; private set; }
        public virtual int LOCAL_DATABASE_FILE_WATCH_TIME_INTERVAL_MILLISECONDS { get; private set; }

        public virtual string LOCAL_UPLOADED_DOCUMENTS_CACHE_PATH { get; private set; }
        public virtual double SYSTEM_REQUIREMENT_SQL_COMPACT_SERVER_VERSION { get; private set; }
        public virtual int SYSTEM_REQUIREMENT_SQL_COMPACT_SERVER_SERVICEPACK { get; private set; }
        public virtual int EXAMS_READ_BATCH_SIZE { get; private set; }

        public virtual string REPORTING_CLOSE_BOUNDARY_DESCRIPTION { get; private set; }
        public virtual string REPORTING_UnitMetaName { get; private set; }
        public virtual string REPORTING_LearningOutComeMetaName { get; private set; }
        public virtual double REPORTING_CloseBoundaryValue { get; private set; }
        public virtual int REPORTING_CloseBoundaryType { get; private set; }
        public virtual bool SYSTEM_REQUIREMENT_TEST_TURN_ON { get; private set; }
        public virtual double SYSTEM_REQUIREMENT_MINIMUM_RAM { get; private set; }
        public virtual double SYSTEM_REQUIREMENT_MINIMUM_GRAPHICCARD_RAM { get; private set; }
        public virtual double SYSTEM_REQUIREMENT_MINIMUM_HARDDISK_FREE_SPACE { get; private set; }
        public virtual double SYSTEM_REQUIREMENT_MINIMUM_FLASH_VERSION { get; private set; }
        public virtual string SYSTEM_REQUIREMENT_MINIMUM_RESOLUTION { get; private set; }
        public virtual double SYSTEM_REQUIREMENT_MINIMUM_DOTNET_VERSION { get; private set; }
        public virtual int SYSTEM_REQUIREMENT_MINIMUM_DOTNET_SERVICEPACK { get; private set; }
        public virtual double SYSTEM_REQUIREMENT_MINIMUM_DOTNET_VERSION_UNIFIED_CLIENT { get; private set; }
        public virtual int SYSTEM_REQUIREMENT_MINIMUM_DOTNET_SERVICEPACK_UNIFIED_CLIENT { get; private set; }
        public virtual string DOTNET_FRAMEWORK_VERSION_4DOT5_AND_HIGHER_DETAILS { get; private set; }
        public virtual double SYSTEM_REQUIREMENT_MINIMUM_PROCESSOR_CLOCK_SPEED { get; private set; }
        public virtual int SYSTEM_REQUIREMENT_MINIMUM_NUMBER_OF_CORES_IN_THE_PROCESSOR { get; private set; }
        public virtual int LEARNING_OUTCOME_MINIMUM_TOTALMARK_FOR_HIGHER_SCORE_BOUNDARIES { get; private set; }

        public virtual bool ALLOW_GRAPHICS_CARD_CHECK_TO_IGNORE_UNKNOWN_VALUES { get; private set; }

        public virtual bool FORCE_RUNNING_PROCESSES_CHECK { get; private set; }
        public virtual int PROCESS_MONITORING_INTERVAL { get; private set; }
        public virtual int BYOD_PROCESS_MONITORING_INTERVAL_SECONDS { get; private set; }

    
        public virtual bool ASSUME_CONTENT_IS_IN_USE_AT_DELETION { get; private set; }
        public virtual string KEY_CODE_SUFIX_REF { get; private set; }
    
        public virtual int LOCAL_SYNC_GET_EXAM_DOWNLOADS_TIMER_INTERVAL { get; private set; }
        public virtual int MAX_JOB_DELAY_IN_SECONDS { get; private set; }
        public virtual int MIN_JOB_DELAY_IN_SECONDS { get; private set; }
        public virtual bool ANTI_CHEAT_ENABLED { get; private set; }
        public virtual bool PROCESS_INVIGILATION_ENABLED { get; private set; }
        public virtual int PROCESS_INVIGILATION_DELAY { get; private set; }
        public virtual int RESULTS_PERCENTAGE_SCORE_NUM_DECIMAL_PLACES { get; private set; }
        public virtual int SYSTEM_REQUIREMENT_MINIMUM_GIRTH_FOR_SPLITSCREEN { get; private set; }
        public virtual bool SPLITSCREEN_ENABLED { get; private set; }
        public virtual int FLASH_CONTROL_WIDTH { get; private set; }
        public virtual int FLASH_CONTROL_HEIGHT { get; private set; }
        public virtual int DELIVERY_ENGINE_MINIMUM_CONTAINER_WIDTH { get; private set; }
        /// <summary>
        /// The constructor turns a configuration string into this enum value through
        /// GetEnumProperty.
        /// </summary>
        public virtual EDockPosition DELIVERY_ENGINE_DEFAULT_SPLIT_DOCK_POSITION { get; private set; }
        public virtual string GOOGLE_ANALYTICS_TRACKING_ID { get; private set; }
        public virtual bool GOOGLE_ANALYTICS_ENABLED { get; private set; }
        public virtual bool NEVER_SHOW_TASKBAR_FOR_LOCKED_EXAM { get; private set; }
        public virtual bool AUTO_MARK_UNATTEMPTED_HUMAN_MARKED_QUESTIONS { get; private set; }
        public virtual bool CLEANUP_ON_START_ENABLED { get; private set; }
        public virtual bool CLEANUP_ON_EXIT_ENABLED { get; private set; }
        public virtual int SECUREFILEATTACH_LAUNCH_DELAY_MILLISECONDS { get; private set; }
        public virtual int HTML_SOURCE_MATERIAL_PADDING { get; private set; }
        public virtual int SECUREFILEATTACH_LAUNCH_TIMEOUT_SECONDS { get; private set; }
        public virtual string ENABLE_SCREEN_CAPTURING_APP_SETTING { get; private set; }
        public virtual string ENABLE_SCREEN_CAPTURING_SECURE_STRING { get; private set; }
        public virtual string ENABLE_SCREEN_CAPTURING_LOG_MESSAGE { get; private set; }

        public virtual string ENABLE_WINDOWS_TEXT_EXPERIENCE_APP_SETTING { get; private set; }
        public virtual string ENABLE_WINDOWS_TEXT_EXPERIENCE_SECURE_STRING { get; private set; }
        public virtual string ENABLE_WINDOWS_TEXT_EXPERIENCE_LOG_MESSAGE { get; private set; }

        public virtual string APPLICATIONS_BLACKLIST_BYPASS_APP_SETTING { get; private set; }
        public virtual string APPLICATIONS_BLACKLIST_BYPASS_LOG_MESSAGE { get; private set; }
        public virtual string APPLICATIONS_BLACKLIST_BYPASS_SECURE_STRING { get; private set; }
        /// <summary>
        /// Like ENCRYPTEDITEMEXTENSION, this is a non-virtual pass-through to a readonly field.
        /// </summary>
        public string FINBOX_CONTEXTKEY => m_FINBOX_CONTEXTKEY;
        public virtual string VIRTUALISATION_SETTING_APP_SETTING { get; private set; }
        public virtual string VIRTUALISATION_SETTING_SECURE_STRING { get; private set; }
        /// <summary>
        /// The group from CHROMIUM_DOWNLOAD_PATH to SECUREASSESS_APP_PATH is non-virtual, so unlike
        /// its neighbours a derived class cannot substitute these values by overriding.
        /// </summary>
        public string CHROMIUM_DOWNLOAD_PATH { get; private set; }
        public int REMOTE_DESKTOP_MONITORING_INTERVAL_IN_SECONDS { get; private set; }
        public int HTML_MARKING_MAX_DEGREES_PARALLELIZATION_DEFAULT { get; private set; }
        public string VIEWER_WHITELIST_FILE_URL { get; private set; }
        public string VIEWER_WHITELIST_FILE_PATH { get; private set; }
        public string VIEWER_NON_WHITELIST_HTML_PATH { get; private set; }
        public string LOCAL_CDN_RESOURCE_PATH { get; private set; }
        public string CQT_CDN_URL { get; private set; }
        public string CQT_CDN_DOMAIN { get; private set; }
        public int MP3_BIT_RATE_HTML { get; private set; }
        public bool OFFICE_SIMULATION_ENABLED { get; private set; }
        public string SECUREASSESS_UI_INVIGILATE { get; private set; }

        public string SECUREASSESS_APP_PATH { get; private set; }

        public virtual string SDP { get; private set; }

        public virtual int SERVICE_RETRIES { get; private set; }
        public virtual int EXPONENTIAL_BACKOFF_GROWTH { get; private set; }
        public virtual bool GOOGLE_ANALYTICS_USE_SSL { get; private set; }
        public virtual string DefaultWordSimulationExecutablePath { get; private set; }
        public virtual string DefaultExcelSimulationExecutablePath { get; private set; }

        /// <summary>
        /// These are the start and end tags of the LocalData wrapper. DATABASE_PROCESSES_NOT_FOUND
        /// and DATABASE_CLOSING_PROCESSES_NOT_FOUND embed them, so editing either tag changes those
        /// strings too.
        /// </summary>
        public string Sync_Local_Data_StartNode => "<LocalData>";
        public string Sync_Local_Data_EndNode => "</LocalData>";
        public string Sync_Local_Data_EncryptionKey => "CTPSecureClient";
        /// <summary>
        /// This is a composite format string whose placeholders run total, current, attempt. For
        /// example, string.Format(template, 5, 2, 1) yields "Copying file 2 of 5 (attempt 1)", so
        /// the argument order matters.
        /// </summary>
        public string CopyFile_ProgressMessageTemplate => "Copying file {1} of {0} (attempt {2})";

        public string CCXFOLDER_EXT => ".ccx";
        /// <summary>
        /// The value is rebuilt from Path.DirectorySeparatorChar on every read: a backslash on
        /// Windows and a forward slash on Unix-like systems.
        /// </summary>
        public string DIRECTORY_SEPARATOR => Path.DirectorySeparatorChar.ToString();

        public string XML_FILE_EXTENSION => ".xml";
        public string HTML_FILE_EXTENSION => ".html";
        public string IMAGE_SUBFOLDER => "images";
        public string IMAGE_PREFIX_LOCALHOST => "http://localhost";
        /// <summary>
        /// This is a composite format string: formatting it with an item name such as item7 yields
        /// item7.html.
        /// </summary>
        public string ITEM_HTML_SOURCE_MATERIAL => "{0}.html";

        /// <summary>
        /// This is a plain string, not an XPath, so any comparison with it depends on the exact
        /// attribute spelling, quoting and spacing of the server text.
        /// </summary>
        public string SERVER_RETURN_SUCCESS_LITERAL => "<result errorCode=\"0\">";
        /// <summary>
        /// The fragment stops before the tag's closing bracket, so as a substring it still occurs
        /// when more attributes follow different="true".
        /// </summary>
        public string SERVER_RETURN_PROCESSES_TAG_DIFFERENT => "<processes different=\"true\"";
        public string SERVER_FORENAME_LITERAL => "Forename";
        /// <summary>
        /// Both tag expressions start with //, so they find elements at any depth.
        /// VALDIATE_KEYCODE_LANGUAGE_ATTRIBUTE_TAG_XPATH is only an attribute name, not a path.
        /// </summary>
        public string VALDIATE_KEYCODE_PROCESS_TAG_XPATH => "//processes";
        public string VALDIATE_KEYCODE_LANGUAGE_TAG_XPATH => "//language";
        public string VALDIATE_KEYCODE_LANGUAGE_ATTRIBUTE_TAG_XPATH => "code";
        /// <summary>
        /// This is an absolute path, so it matches only when ExamScript is the document's root
        /// element, unlike the // expressions around it.
        /// </summary>
        public string ENCRYPTED_FOLDER_CONTENT_XPATH => "/ExamScript/EncryptedData/FolderContent";
        public string SERVER_KEY_CAN_TAKE_HML5_EXAM_XPATH => "//CanTakeHtml5Exam";
        /// <summary>
        /// The value is the text "1", kept as a string rather than a number or bool.
        /// </summary>
        public string CAN_TAKE_HML5_EXAM_XPATH_VALUE_TRUE => "1";
        public string SERVER_KEY_EXAM_INSTANCE_ID_XPATH => "//ExamInstanceId";
        public string SERVER_KEY_EXAM_STATE_XPATH => "//ExamState";
        public string SERVER_KEY_LOGGING_TO_SERVER_XPATH => "//LoggingToServer";
        public string SERVER_KEY_STYLE_PROFILE_METHOD_NICK_NAME_PATH => "//StyleProfileDeliveryMethodNickName";
        /// <summary>
        /// Together with the next property it brackets local data. The opening part leaves result,
        /// return and LocalData open, the closing part shuts LocalData, return and result in
        /// reverse order, and whatever is placed between them becomes the LocalData content.
        /// </summary>
        public string DATABASE_PROCESSES_NOT_FOUND => "<result errorCode=\"0\"><return><processes/>" + Sync_Local_Data_StartNode;
        public string DATABASE_CLOSING_PROCESSES_NOT_FOUND => Sync_Local_Data_EndNode + "</return></result>";

        public string EXAM_DETAILS_COLUMN_EXAM_STATE => "ExamState";
        public string EXAM_DETAILS_COLUMNS_STRUCTURE_XML => "StructureXml";
        public string EXAM_DETAILS_COLUMNS_PROCESSES_XML => "ProcessesXml";
        public string EXAM_DETAILS_COLUMNS_FOLDERS_CONTENT_XML => "FoldersContentXml";
        public string EXAM_DETAILS_COLUMN_STRUCTURE_DOWNLOADED => "StructureDownloaded";
        public string EXAM_DETAILS_COLUMN_NO_DUPE_CHECK => "NoDupeCheck";
        public string EXAM_DETAILS_COLUMN_EXAM_CACHE_MODE => "ExamCacheMode";
        #endregion

        #endregion

        /// <summary>
        /// Constructor of the CContants.
        /// Initializes other values.
        /// </summary>
        public CConstants()
        {
            // This flag is assigned in code, not read from configuration, before any configuration
            // read runs.
            ENCRYPT_FLEX_CALLS = true;

            SERVER_ROOT = GetStringFromAppConfig("SERVER_ROOT");

            SECUREASSESS_UI_INVIGILATE = GetStringFromAppConfig("SECUREASSESS_UI_INVIGILATE");

            SECUREASSESS_APP_PATH = GetStringFromAppConfig("SECUREASSESS_APP_PATH");

            // Convert.ToBoolean on an int is true for any nonzero value, so a setting of 2 or -1
            // enables this flag. The flags later compared with == 1 would treat those same values
            // as false.
            UNIFIED_CLIENT_MODE = System.Convert.ToBoolean(GetIntFromAppConfig("UNIFIED_CLIENT_MODE"));


            // Reads here mix the one-argument overload of GetStringFromAppConfig with the overload
            // that takes true. Keep each key's existing form when editing, because the two are
            // separate calls into CConfigReader.
            CMS_PORTAL = GetStringFromAppConfig("CMS_PORTAL", true);
            CMS_PORTAL_API = GetStringFromAppConfig("CMS_PORTAL_API", true);
            ROOT_URL = GetStringFromAppConfig("ROOT_URL", true);
      
            INVIGILATESERVICE_URL = GetStringFromAppConfig("INVIGILATESERVICE_URL", true);
            INVIGILATESERVICE_TIMEOUT = GetIntFromAppConfig("INVIGILATESERVICE_TIMEOUT");

            ASSESSMENTSERVICE_URL = GetStringFromAppConfig("ASSESSMENTSERVICE_URL", true);
            ASSESSMENTSERVICE_TIMEOUT = GetIntFromAppConfig("ASSESSMENTSERVICE_TIMEOUT");
            ASSESSMENTSERVICE_SET_USER_NAVIGATION_AND_ITEM_RESPONSES_TIMEOUT = GetIntFromAppConfig("ASSESSMENTSERVICE_SET_USER_NAVIGATION_AND_ITEM_RESPONSES_TIMEOUT");
            ASSESSMENTSERVICE_MAXIMUM_RETRIES = GetIntFromAppConfig("ASSESSMENTSERVICE_MAXIMUM_RETRIES");
            ASSESSMENTSERVICE_QUICK_TIMEOUT = GetIntFromAppConfig("ASSESSMENTSERVICE_QUICK_TIMEOUT");

            CENTRAL_URL = GetStringFromAppConfig("CENTRAL_URL", true);
            Style_Profiles_Path = GetStringFromAppConfig("Style_Profiles_Path");

            MEMBERSHIPSERVICE_URL = GetStringFromAppConfig("MEMBERSHIPSERVICE_URL");
            MEMBERSHIPSERVICE_TIMEOUT = GetIntFromAppConfig("MEMBERSHIPSERVICE_TIMEOUT");

            SERVER_URL = GetStringFromAppConfig("SERVER_URL", true);
            CONTENT_URL = GetStringFromAppConfig("CONTENT_URL");

            SECUREFILEATTACH_LAUNCH_TIMEOUT_SECONDS = GetIntFromAppConfig("SECUREFILEATTACH_LAUNCH_TIMEOUT_SECONDS");

            LOGGING_LEVEL = GetStringFromAppConfig("LOGGING_LEVEL");
            LOGGING_FILE_ARCHIVE_LIMIT = GetIntFromAppConfig("LOGGING_FILE_ARCHIVE_LIMIT");
            MAX_AGE_OF_FILE_ARCHIVES_IN_MINUTES = GetIntFromAppConfig("MAX_AGE_OF_FILE_ARCHIVES_IN_MINUTES");
            Logging_Info_Required_After_Obfuscation = System.Convert.ToBoolean(GetIntFromAppConfig("Logging_Info_Required_After_Obfuscation"));
            REQUESTDATA_SCHEMA_LOCATION = GetStringFromAppConfig("REQUESTDATA_SCHEMA_LOCATION", true);

            MAXIMUM_SIZE_TO_ENCRYPT = GetIntFromAppConfig("MAXIMUM_SIZE_TO_ENCRYPT");
            LOCAL_FILESTORAGE_PATH = GetStringFromAppConfig("LOCAL_FILESTORAGE_PATH", true);
            LOCAL_FILESTORAGE_PATH_FOR_ITEMS = GetStringFromAppConfig("LOCAL_FILESTORAGE_PATH_FOR_ITEMS", true);
            // The value is read as a double, so a fractional day count such as 0.5 is kept rather
            // than truncated.
            LOCAL_DAYS_TO_DELAY_SUBMITTED_EXAM_DELETION = GetDoubleFromAppConfig("LOCAL_DAYS_TO_DELAY_SUBMITTED_EXAM_DELETION");

            TIME_TO_WAIT_FOR_CONNECTION_CHECK_IN_MILLISECONDS = GetIntFromAppConfig("TIME_TO_WAIT_FOR_CONNECTION_CHECK_IN_MILLISECONDS");
            CONNECTION_CHECK_NUMBER_OF_RETRIES = GetIntFromAppConfig("CONNECTION_CHECK_NUMBER_OF_RETRIES");
            CONNECTION_CHECK_DEFAULT_TIMEOUT = GetIntFromAppConfig("CONNECTION_CHECK_DEFAULT_TIMEOUT");

            UPLOAD_USER_NAV_INTERVAL_IN_SECONDS = GetIntFromAppConfig("UPLOAD_USER_NAV_INTERVAL_IN_SECONDS");
            UPLOAD_DIRTY_RESPONSES_TO_SERVER_INTERVAL_IN_MILLISECONDS = GetIntFromAppConfig("UPLOAD_DIRTY_RESPONSES_TO_SERVER_INTERVAL_IN_MILLISECONDS");
            CHECK_RUNNING_PROCESSES_INTERVAL_IN_MILLISECONDS = GetIntFromAppConfig("CHECK_RUNNING_PROCESSES_INTERVAL_IN_MILLISECONDS");

            VIEWER_WHITELIST_FILE_URL = GetStringFromAppConfig("VIEWER_WHITELIST_FILE_URL", true);
            // PathSettingValidation resolves the configured path against the application base
            // directory instead of using it as written.
            VIEWER_WHITELIST_FILE_PATH = PathSettingValidation(@"VIEWER_WHITELIST_FILE_PATH");
            // The path is built from the base directory when the object is constructed and cannot
            // be configured; a relocated install therefore moves it along.
            VIEWER_NON_WHITELIST_HTML_PATH = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"app-assets/html/URLWhitelistBlock.html");

            LOCAL_SYNC_DATABASE_PATH = GetStringFromAppConfig("LOCAL_SYNC_DATABASE_PATH", true);
            LOCAL_DATABASE_PATH = GetStringFromAppConfig("LOCAL_DATABASE_PATH", true);
            LOCAL_DATABASE_MAX_SIZE = GetStringFromAppConfig("LOCAL_DATABASE_MAX_SIZE", true);
            DATABASE_RETRY_DELAY = GetIntFromAppConfig("DATABASE_RETRY_DELAY");
            DATABASE_RETRY_COUNT = GetIntFromAppConfig("DATABASE_RETRY_COUNT");
            LOCAL_DATABASE_FILE_WATCH_TIME_INTERVAL_MILLISECONDS = GetIntFromAppConfig("LOCAL_DATABASE_FILE_WATCH_TIME_INTERVAL_MILLISECONDS");

            // This path is resolved against the base directory the same way as
            // VIEWER_WHITELIST_FILE_PATH.
            LOCAL_UPLOADED_DOCUMENTS_CACHE_PATH = PathSettingValidation("LOCAL_UPLOADED_DOCUMENTS_CACHE_PATH");
            
            // Both values are fixed in code rather than read from configuration, unlike the
            // neighbouring system-requirement values.
            SYSTEM_REQUIREMENT_SQL_COMPACT_SERVER_VERSION = 17;
            SYSTEM_REQUIREMENT_SQL_COMPACT_SERVER_SERVICEPACK = 0;

            EXAMS_READ_BATCH_SIZE = GetIntFromAppConfig("EXAMS_READ_BATCH_SIZE", 90); //90 to fit into 10 batches per completed session

            REPORTING_CLOSE_BOUNDARY_DESCRIPTION = GetStringFromAppConfig("REPORTING_CLOSE_BOUNDARY_DESCRIPTION", true);
            REPORTING_UnitMetaName = GetStringFromAppConfig("REPORTING_UnitMetaName", true);
            REPORTING_LearningOutComeMetaName = GetStringFromAppConfig("REPORTING_LearningOutComeMetaName", true);
            REPORTING_CloseBoundaryValue = GetDoubleFromAppConfig("REPORTING_CloseBoundaryValue");
            REPORTING_CloseBoundaryType = GetIntFromAppConfig("REPORTING_CloseBoundaryType");

            
            // Only exactly 1 turns this check on; 0, 2 or -1 all leave it off. This differs from
            // the Convert.ToBoolean reads, where any nonzero value counts as on.
            SYSTEM_REQUIREMENT_TEST_TURN_ON = GetIntFromAppConfig("SYSTEM_REQUIREMENT_TEST_TURN_ON") == 1;
            SYSTEM_REQUIREMENT_MINIMUM_RAM = GetDoubleFromAppConfig("SYSTEM_REQUIREMENT_MINIMUM_RAM");
            SYSTEM_REQUIREMENT_MINIMUM_GRAPHICCARD_RAM = GetDoubleFromAppConfig("SYSTEM_REQUIREMENT_MINIMUM_GRAPHICCARD_RAM");
            SYSTEM_REQUIREMENT_MINIMUM_HARDDISK_FREE_SPACE = GetDoubleFromAppConfig("SYSTEM_REQUIREMENT_MINIMUM_HARDDISK_FREE_SPACE");
            SYSTEM_REQUIREMENT_MINIMUM_FLASH_VERSION = GetDoubleFromAppConfig("SYSTEM_REQUIREMENT_MINIMUM_FLASH_VERSION");
            // Resolution is read as a string, not a number.
            SYSTEM_REQUIREMENT_MINIMUM_RESOLUTION = GetStringFromAppConfig("SYSTEM_REQUIREMENT_MINIMUM_RESOLUTION", true);
            SYSTEM_REQUIREMENT_MINIMUM_DOTNET_VERSION = GetDoubleFromAppConfig("SYSTEM_REQUIREMENT_MINIMUM_DOTNET_VERSION");
            SYSTEM_REQUIREMENT_MINIMUM_DOTNET_SERVICEPACK = GetIntFromAppConfig("SYSTEM_REQUIREMENT_MINIMUM_DOTNET_SERVICEPACK");
            SYSTEM_REQUIREMENT_MINIMUM_DOTNET_VERSION_UNIFIED_CLIENT = GetDoubleFromAppConfig("SYSTEM_REQUIREMENT_MINIMUM_DOTNET_VERSION_UNIFIED_CLIENT");
            SYSTEM_REQUIREMENT_MINIMUM_DOTNET_SERVICEPACK_UNIFIED_CLIENT = GetIntFromAppConfig("SYSTEM_REQUIREMENT_MINIMUM_DOTNET_SERVICEPACK_UNIFIED_CLIENT");
            SYSTEM_REQUIREMENT_MINIMUM_PROCESSOR_CLOCK_SPEED = GetDoubleFromAppConfig("SYSTEM_REQUIREMENT_MINIMUM_PROCESSOR_CLOCK_SPEED");
            DOTNET_FRAMEWORK_VERSION_4DOT5_AND_HIGHER_DETAILS = GetStringFromAppConfig("DOTNET_FRAMEWORK_VERSION_4DOT5_AND_HIGHER_DETAILS", true);
            SYSTEM_REQUIREMENT_MINIMUM_NUMBER_OF_CORES_IN_THE_PROCESSOR = GetIntFromAppConfig("SYSTEM_REQUIREMENT_MINIMUM_NUMBER_OF_CORES_IN_THE_PROCESSOR");

            LEARNING_OUTCOME_MINIMUM_TOTALMARK_FOR_HIGHER_SCORE_BOUNDARIES = GetIntFromAppConfig("LEARNING_OUTCOME_MINIMUM_TOTALMARK_FOR_HIGHER_SCORE_BOUNDARIES");
            ALLOW_GRAPHICS_CARD_CHECK_TO_IGNORE_UNKNOWN_VALUES = System.Convert.ToBoolean(GetIntFromAppConfig("ALLOW_GRAPHICS_CARD_CHECK_TO_IGNORE_UNKNOWN_VALUES"));

            FORCE_RUNNING_PROCESSES_CHECK = System.Convert.ToBoolean(GetIntFromAppConfig("FORCE_RUNNING_PROCESSES_CHECK"));
            PROCESS_MONITORING_INTERVAL = GetIntFromAppConfig("PROCESS_MONITORING_INTERVAL");
            BYOD_PROCESS_MONITORING_INTERVAL_SECONDS = GetIntFromAppConfig("BYOD_PROCESS_MONITORING_INTERVAL_SECONDS");

            // The interval is fixed in code, not taken from configuration.
            REMOTE_DESKTOP_MONITORING_INTERVAL_IN_SECONDS = 30;
            // This read and a few others pass an extra integer argument (5 here, 90 and 8
            // elsewhere) to GetIntFromAppConfig.
            HTML_MARKING_MAX_DEGREES_PARALLELIZATION_DEFAULT = GetIntFromAppConfig("HTML_MARKING_MAX_DEGREES_PARALLELIZATION_DEFAULT", 5);

            ASSUME_CONTENT_IS_IN_USE_AT_DELETION = GetIntFromAppConfig("ASSUME_CONTENT_IS_IN_USE_AT_DELETION") == 1;
            KEY_CODE_SUFIX_REF = GetStringFromAppConfig("KEY_CODE_SUFIX_REF");

            LOCAL_SYNC_GET_EXAM_DOWNLOADS_TIMER_INTERVAL = GetIntFromAppConfig("LOCAL_SYNC_GET_EXAM_DOWNLOADS_TIMER_INTERVAL");

            MAX_JOB_DELAY_IN_SECONDS = GetIntFromAppConfig("MAX_JOB_DELAY_IN_SECONDS");
            MIN_JOB_DELAY_IN_SECONDS = GetIntFromAppConfig("MIN_JOB_DELAY_IN_SECONDS");

            // Each of these flags is on only when its configured integer equals 1.
            ANTI_CHEAT_ENABLED = GetIntFromAppConfig("ANTI_CHEAT_ENABLED") == 1;
            PROCESS_INVIGILATION_ENABLED = GetIntFromAppConfig("PROCESS_INVIGILATION_ENABLED") == 1;
            PROCESS_INVIGILATION_DELAY = GetIntFromAppConfig("PROCESS_INVIGILATION_DELAY");

            RESULTS_PERCENTAGE_SCORE_NUM_DECIMAL_PLACES = GetIntFromAppConfig("RESULTS_PERCENTAGE_SCORE_NUM_DECIMAL_PLACES");

            GOOGLE_ANALYTICS_TRACKING_ID = GetStringFromAppConfig("GOOGLE_ANALYTICS_TRACKING_ID", true);
            GOOGLE_ANALYTICS_ENABLED = GetIntFromAppConfig("GOOGLE_ANALYTICS_ENABLED") == 1;

            NEVER_SHOW_TASKBAR_FOR_LOCKED_EXAM = GetIntFromAppConfig("NEVER_SHOW_TASKBAR_FOR_LOCKED_EXAM") == 1;
            AUTO_MARK_UNATTEMPTED_HUMAN_MARKED_QUESTIONS = GetIntFromAppConfig("AUTO_MARK_UNATTEMPTED_HUMAN_MARKED_QUESTIONS") == 1;
            CLEANUP_ON_START_ENABLED = GetIntFromAppConfig("CLEANUP_ON_START_ENABLED") == 1;
            CLEANUP_ON_EXIT_ENABLED = GetIntFromAppConfig("CLEANUP_ON_EXIT_ENABLED") == 1;




            SYSTEM_REQUIREMENT_MINIMUM_GIRTH_FOR_SPLITSCREEN = GetIntFromAppConfig("SYSTEM_REQUIREMENT_MINIMUM_GIRTH_FOR_SPLITSCREEN");
            SPLITSCREEN_ENABLED = GetIntFromAppConfig("SPLITSCREEN_ENABLED") == 1;
            FLASH_CONTROL_WIDTH = GetIntFromAppConfig("FLASH_CONTROL_WIDTH");
            FLASH_CONTROL_HEIGHT = GetIntFromAppConfig("FLASH_CONTROL_HEIGHT");

            DELIVERY_ENGINE_MINIMUM_CONTAINER_WIDTH = GetIntFromAppConfig("DELIVERY_ENGINE_MINIMUM_CONTAINER_WIDTH");
            // The string read for the key goes through GetEnumProperty, so the configured text has
            // to correspond to an EDockPosition member for that conversion.
            DELIVERY_ENGINE_DEFAULT_SPLIT_DOCK_POSITION = this.GetEnumProperty<EDockPosition>(GetStringFromAppConfig("DELIVERY_ENGINE_DEFAULT_SPLIT_DOCK_POSITION"));

            SECUREFILEATTACH_LAUNCH_DELAY_MILLISECONDS = GetIntFromAppConfig("SECUREFILEATTACH_LAUNCH_DELAY_MILLISECONDS");
            SECUREFILEATTACH_LAUNCH_TIMEOUT_SECONDS = GetIntFromAppConfig("SECUREFILEATTACH_LAUNCH_TIMEOUT_SECONDS");

            HTML_SOURCE_MATERIAL_PADDING = GetIntFromAppConfig("HTML_SOURCE_MATERIAL_PADDING", 8);

            // The setting names and messages from here to VIRTUALISATION_SETTING are literal
            // strings assigned in code, not values read from configuration.
            ENABLE_SCREEN_CAPTURING_APP_SETTING = "ENABLE_SCREEN_CAPTURING";
            ENABLE_SCREEN_CAPTURING_LOG_MESSAGE = "Screen capturing has been enabled through application settings. To disable please remove the key ENABLE_SCREEN_CAPTURING.";

            ENABLE_WINDOWS_TEXT_EXPERIENCE_APP_SETTING = "ENABLE_WINDOWS_TEXT_EXPERIENCE";
            ENABLE_WINDOWS_TEXT_EXPERIENCE_SECURE_STRING = "<WINDOWS_TEXT_EXPERIENCE_SECURE_STRING>";
            // This message must be built after ENABLE_WINDOWS_TEXT_EXPERIENCE_APP_SETTING is set.
            // string.Concat treats a null argument as empty, so building it earlier would silently
            // leave the key name out.
            ENABLE_WINDOWS_TEXT_EXPERIENCE_LOG_MESSAGE = string.Concat("The Windows Text Experience has ben enabled through application settings. To disable please remove the key ", ENABLE_WINDOWS_TEXT_EXPERIENCE_APP_SETTING, ".");

            APPLICATIONS_BLACKLIST_BYPASS_APP_SETTING = "APPLICATIONS_BLACKLIST_BYPASS";
            APPLICATIONS_BLACKLIST_BYPASS_SECURE_STRING = "<APPLICATIONS_BLACKLIST_BYPASS_SECURE_STRING>";
            // Unlike the Windows Text Experience message, this message spells the key name out as
            // literal text. Renaming APPLICATIONS_BLACKLIST_BYPASS_APP_SETTING therefore needs
            // this text edited too.
            APPLICATIONS_BLACKLIST_BYPASS_LOG_MESSAGE = "On device processing blacklist has been disabled through application settings. To renable please remove the key APPLICATIONS_BLACKLIST_BYPASS.";

            VIRTUALISATION_SETTING_APP_SETTING = "VIRTUALISATION_SETTING";
            VIRTUALISATION_SETTING_SECURE_STRING = "<VIRTUALISATION_SETTING_SECURE_STRING>";

            // The download path is resolved against the base directory through
            // PathSettingValidation, with any leading backslashes removed.
            CHROMIUM_DOWNLOAD_PATH = PathSettingValidation("CHROMIUM_DOWNLOAD_PATH");

            MP3_BIT_RATE_HTML = GetIntFromAppConfig("MP3_BIT_RATE_HTML");

            // These two reads, like the others that take an integer second argument, pass it along
            // with the key: 3 for the retry count and 500 for the backoff growth.
            SERVICE_RETRIES = GetIntFromAppConfig("SERVICE_RETRIES", 3);
            EXPONENTIAL_BACKOFF_GROWTH = GetIntFromAppConfig("EXPONENTIAL_BACKOFF_GROWTH", 500);
            // This flag is on only when the read returns exactly 1. The second argument here is
            // also 1, and the same pattern is used for OFFICE_SIMULATION_ENABLED.
            GOOGLE_ANALYTICS_USE_SSL = GetIntFromAppConfig("GOOGLE_ANALYTICS_USE_SSL", 1) == 1;
            DefaultWordSimulationExecutablePath = GetStringFromAppConfig("DEFAULT_WORD_SIMULATION_EXECUTABLE_PATH", true);
            DefaultExcelSimulationExecutablePath = GetStringFromAppConfig("DEFAULT_EXCEL_SIMULATION_EXECUTABLE_PATH", true);
            OFFICE_SIMULATION_ENABLED = GetIntFromAppConfig("OFFICE_SIMULATION_ENABLED", 1) == 1;

            SDP = "<SDP_SECRET>";
            
            // Like VIEWER_NON_WHITELIST_HTML_PATH, this path is fixed relative to the base
            // directory and is not configurable.
            LOCAL_CDN_RESOURCE_PATH = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"app-assets/html/CdnResourceNotFound.html");
            CQT_CDN_DOMAIN = GetStringFromAppConfig("CQT_CDN_DOMAIN", true);
            // The URL must be built after CQT_CDN_DOMAIN is read on the line above. It always uses
            // the http scheme and the fixed /out/resource/ suffix around the configured domain.
            CQT_CDN_URL = @"http://" + CQT_CDN_DOMAIN + "/out/resource/";

        }

        /// <summary>
        /// Turns a configured path into one under the application base directory. It does this by
        /// removing leading backslashes and then calling Path.Combine. Only backslashes are
        /// stripped; a leading forward slash or a drive letter passes through unchanged.
        /// </summary>
        private string PathSettingValidation(string appConfig)
        {
            // The read uses the overload that takes true, like most path and URL reads in the
            // constructor.
            var appSetting = GetStringFromAppConfig(appConfig, true);

            // Path.Combine returns its second argument alone when that argument is rooted, and on
            // Windows a leading backslash makes it rooted. For example, with two leading
            // backslashes, "\\cache" loops twice to "cache" and then resolves under the base
            // directory instead of the drive root.
            while (appSetting.Length > 0 && appSetting.Substring(0, 1) == @"\")
            {
                appSetting = appSetting.Substring(1);
            }
            
            // If the trimmed setting is empty, the result is the base directory itself.
            // Path.Combine inserts a separator only when the base directory does not already end
            // with one.
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, appSetting);
        }
    }
}
