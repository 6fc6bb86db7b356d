/*
 * Loads the client's settings once, at construction, into a flat set of properties that the rest
 * of the program reads through IConstants. The constructor pulls each value through the inherited
 * GetStringFromAppConfig, GetIntFromAppConfig and GetDoubleFromAppConfig readers, each keyed by a
 * mz.btt call. A few values are fixed in code or taken straight from mz.btt with no config lookup.
 * Integer settings become flags in two opposite ways, so the same stored number can mean on for
 * one property and off for another. Several paths are anchored at the application's base
 * directory, some through BuildPathFromAppDomain and some by a direct Path.Combine. Most setters
 * are private, so values are fixed once the constructor returns; SERVER_ROOT, DELIVERY_ROOT,
 * ENCRYPT_FLEX_CALLS and the public fields ITEMEXENSION and ZIPEXENSION are the exceptions.
 */
using ZALNOLIAConfiguration;
using System;
using System.IO;


namespace SecureClientCore.Utility
{
    /// <summary>
    /// Inherits the config readers from CConfigReader and exposes their results as IConstants. Each
    /// instance holds the settings as they were read when it was built, since nothing here reads
    /// config again later.
    /// </summary>
    public class CConstants : CConfigReader, IConstants
    {
        /// <summary>
        /// Public, writable fields set by field initializers, which run before the CConfigReader
        /// base constructor. Unlike the read-only members below, any caller can replace them.
        /// </summary>
        public string ITEMEXENSION = mz.btt(122316);
        public string ZIPEXENSION = mz.btt(122323);
        /// <summary>
        /// Read-only backing fields, assigned once by their initializers and published through the
        /// getter-only ENCRYPTEDITEMEXTENSION and FINBOX_CONTEXTKEY properties, so neither can
        /// change after construction.
        /// </summary>
        private readonly string m_ENCRYPTEDITEMEXTENSION = mz.btt(122326);
        private readonly string m_FINBOX_CONTEXTKEY = mz.btt(122332);
        /// <summary>
        /// Both roots have public setters, so unlike the private-set properties below they can be
        /// reassigned after construction; the constructor sets SERVER_ROOT from config.
        /// </summary>
        public virtual string SERVER_ROOT { get; set; }
        public virtual string DELIVERY_ROOT { get; set; }
        /// <summary>
        /// Virtual with a private setter: only this class's constructor writes the value, while a
        /// derived class may still override the getter; the same pattern holds for most properties
        /// down to SDP.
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
        /// Not read from config; it stays false unless a caller sets it through the public setter.
        /// </summary>
        public bool ENCRYPT_FLEX_CALLS { get; set; } = false;
        public virtual int MAXIMUM_SIZE_TO_ENCRYPT { get; private set; }
        public virtual string LOCAL_FILESTORAGE_PATH { get; private set; }
        public virtual string LOCAL_FILESTORAGE_PATH_FOR_ITEMS { get; private set; }
        public virtual double LOCAL_DAYS_TO_DELAY_SUBMITTED_EXAM_DELETION { get; private set; }
        public string ENCRYPTEDITEMEXTENSION { get { return m_ENCRYPTEDITEMEXTENSION; } }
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
        public string FINBOX_CONTEXTKEY { get { return m_FINBOX_CONTEXTKEY; } }
        public virtual string VIRTUALISATION_SETTING_APP_SETTING { get; private set; }
        public virtual string VIRTUALISATION_SETTING_SECURE_STRING { get; private set; }
        /// <summary>
        /// Unlike the properties above, these are not virtual, so a derived class cannot override
        /// them.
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
        /// <summary>
        /// Runs after the CConfigReader base constructor has finished, then reads every setting in
        /// sequence. Order matters only where one property is built from another, as CQT_CDN_URL is
        /// from CQT_CDN_DOMAIN. Nothing here catches exceptions, so a failing read escapes the
        /// constructor and no instance is created.
        /// </summary>
        public CConstants()
        {
            SERVER_ROOT = GetStringFromAppConfig(mz.btt(122243), false);
            SECUREASSESS_UI_INVIGILATE = GetStringFromAppConfig(mz.btt(122255), false);
            SECUREASSESS_APP_PATH = GetStringFromAppConfig(mz.btt(122280), false);
            // Convert.ToBoolean(int) gives true for any non-zero value, so a stored 1 or 2 turns
            // unified client mode on and only 0 turns it off.
            UNIFIED_CLIENT_MODE = Convert.ToBoolean(GetIntFromAppConfig(mz.btt(122302)));
            CMS_PORTAL = GetStringFromAppConfig(mz.btt(121938), false);
            CMS_PORTAL_API = GetStringFromAppConfig(mz.btt(121951), false);
            ROOT_URL = GetStringFromAppConfig(mz.btt(121964), false);
            INVIGILATESERVICE_URL = GetStringFromAppConfig(mz.btt(121975), false);
            INVIGILATESERVICE_TIMEOUT = GetIntFromAppConfig(mz.btt(121869));
            ASSESSMENTSERVICE_URL = GetStringFromAppConfig(mz.btt(121895), false);
            ASSESSMENTSERVICE_TIMEOUT = GetIntFromAppConfig(mz.btt(121917));
            ASSESSMENTSERVICE_SET_USER_NAVIGATION_AND_ITEM_RESPONSES_TIMEOUT = GetIntFromAppConfig(mz.btt(122071));
            ASSESSMENTSERVICE_MAXIMUM_RETRIES = GetIntFromAppConfig(mz.btt(122006));
            ASSESSMENTSERVICE_QUICK_TIMEOUT = GetIntFromAppConfig(mz.btt(122040));
            CENTRAL_URL = GetStringFromAppConfig(mz.btt(122712), false);
            Style_Profiles_Path = GetStringFromAppConfig(mz.btt(122724), false);
            MEMBERSHIPSERVICE_URL = GetStringFromAppConfig(mz.btt(122744), false);
            MEMBERSHIPSERVICE_TIMEOUT = GetIntFromAppConfig(mz.btt(122638));
            SERVER_URL = GetStringFromAppConfig(mz.btt(122664), false);
            CONTENT_URL = GetStringFromAppConfig(mz.btt(122677), false);
            SECUREFILEATTACH_LAUNCH_TIMEOUT_SECONDS = GetIntFromAppConfig(mz.btt(122817));
            LOGGING_LEVEL = GetStringFromAppConfig(mz.btt(122857), false);
            LOGGING_FILE_ARCHIVE_LIMIT = GetIntFromAppConfig(mz.btt(122871));
            MAX_AGE_OF_FILE_ARCHIVES_IN_MINUTES = GetIntFromAppConfig(mz.btt(122768));
            // Same non-zero-means-true conversion as UNIFIED_CLIENT_MODE.
            Logging_Info_Required_After_Obfuscation = Convert.ToBoolean(GetIntFromAppConfig(mz.btt(122804)));
            REQUESTDATA_SCHEMA_LOCATION = GetStringFromAppConfig(mz.btt(122460), false);
            MAXIMUM_SIZE_TO_ENCRYPT = GetIntFromAppConfig(mz.btt(122488));
            LOCAL_FILESTORAGE_PATH = GetStringFromAppConfig(mz.btt(122384), false);
            LOCAL_FILESTORAGE_PATH_FOR_ITEMS = GetStringFromAppConfig(mz.btt(122409), false);
            // Read as a double, so the property can hold a fractional number of days.
            LOCAL_DAYS_TO_DELAY_SUBMITTED_EXAM_DELETION = GetDoubleFromAppConfig(mz.btt(122568));
            TIME_TO_WAIT_FOR_CONNECTION_CHECK_IN_MILLISECONDS = GetIntFromAppConfig(mz.btt(122612));
            CONNECTION_CHECK_NUMBER_OF_RETRIES = GetIntFromAppConfig(mz.btt(122534));
            CONNECTION_CHECK_DEFAULT_TIMEOUT = GetIntFromAppConfig(mz.btt(119115));
            UPLOAD_USER_NAV_INTERVAL_IN_SECONDS = GetIntFromAppConfig(mz.btt(119146));
            UPLOAD_DIRTY_RESPONSES_TO_SERVER_INTERVAL_IN_MILLISECONDS = GetIntFromAppConfig(mz.btt(119054));
            CHECK_RUNNING_PROCESSES_INTERVAL_IN_MILLISECONDS = GetIntFromAppConfig(mz.btt(119240));
            VIEWER_WHITELIST_FILE_URL = GetStringFromAppConfig(mz.btt(119291), false);
            // Resolved through BuildPathFromAppDomain, which reads config and anchors the result
            // at the base directory. The next line instead combines the base directory with the
            // mz.btt result directly, with no config read.
            VIEWER_WHITELIST_FILE_PATH = BuildPathFromAppDomain(mz.btt(119189));
            VIEWER_NON_WHITELIST_HTML_PATH = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, mz.btt(119214));
            LOCAL_SYNC_DATABASE_PATH = GetStringFromAppConfig(mz.btt(118873), false);
            LOCAL_DATABASE_PATH = GetStringFromAppConfig(mz.btt(118896), false);
            LOCAL_DATABASE_MAX_SIZE = GetStringFromAppConfig(mz.btt(118788), false);
            DATABASE_RETRY_DELAY = GetIntFromAppConfig(mz.btt(118812));
            DATABASE_RETRY_COUNT = GetIntFromAppConfig(mz.btt(118835));
            LOCAL_DATABASE_FILE_WATCH_TIME_INTERVAL_MILLISECONDS = GetIntFromAppConfig(mz.btt(118982));
            LOCAL_UPLOADED_DOCUMENTS_CACHE_PATH = BuildPathFromAppDomain(mz.btt(119037));
            // Fixed in code rather than read from config: version 3.5 with service pack 1.
            SYSTEM_REQUIREMENT_SQL_COMPACT_SERVER_VERSION = 3.5;
            SYSTEM_REQUIREMENT_SQL_COMPACT_SERVER_SERVICEPACK = 1;
            // Unlike most int reads, this call passes a second argument, 500; the same
            // two-argument form appears for HTML_MARKING_MAX_DEGREES_PARALLELIZATION_DEFAULT
            // (150), HTML_SOURCE_MATERIAL_PADDING (45) and OFFICE_SIMULATION_ENABLED (0).
            EXAMS_READ_BATCH_SIZE = GetIntFromAppConfig(mz.btt(118939), 500);
            REPORTING_CLOSE_BOUNDARY_DESCRIPTION = GetStringFromAppConfig(mz.btt(118961), false);
            REPORTING_UnitMetaName = GetStringFromAppConfig(mz.btt(119636), false);
            REPORTING_LearningOutComeMetaName = GetStringFromAppConfig(mz.btt(119661), false);
            REPORTING_CloseBoundaryValue = GetDoubleFromAppConfig(mz.btt(119567));
            REPORTING_CloseBoundaryType = GetIntFromAppConfig(mz.btt(119594));
            // Inverted sense: the flag is true only when the stored integer is 0, so a stored 1
            // makes it false. This is the opposite of the Convert.ToBoolean reads above.
            SYSTEM_REQUIREMENT_TEST_TURN_ON = (GetIntFromAppConfig(mz.btt(119750)) == 0);
            SYSTEM_REQUIREMENT_MINIMUM_RAM = GetDoubleFromAppConfig(mz.btt(119782));
            SYSTEM_REQUIREMENT_MINIMUM_GRAPHICCARD_RAM = GetDoubleFromAppConfig(mz.btt(119687));
            SYSTEM_REQUIREMENT_MINIMUM_HARDDISK_FREE_SPACE = GetDoubleFromAppConfig(mz.btt(119728));
            SYSTEM_REQUIREMENT_MINIMUM_FLASH_VERSION = GetDoubleFromAppConfig(mz.btt(119393));
            SYSTEM_REQUIREMENT_MINIMUM_RESOLUTION = GetStringFromAppConfig(mz.btt(119304), false);
            SYSTEM_REQUIREMENT_MINIMUM_DOTNET_VERSION = GetDoubleFromAppConfig(mz.btt(119342));
            SYSTEM_REQUIREMENT_MINIMUM_DOTNET_SERVICEPACK = GetIntFromAppConfig(mz.btt(119512));
            SYSTEM_REQUIREMENT_MINIMUM_DOTNET_VERSION_UNIFIED_CLIENT = GetDoubleFromAppConfig(mz.btt(119430));
            SYSTEM_REQUIREMENT_MINIMUM_DOTNET_SERVICEPACK_UNIFIED_CLIENT = GetIntFromAppConfig(mz.btt(120129));
            SYSTEM_REQUIREMENT_MINIMUM_PROCESSOR_CLOCK_SPEED = GetDoubleFromAppConfig(mz.btt(120188));
            DOTNET_FRAMEWORK_VERSION_4DOT5_AND_HIGHER_DETAILS = GetStringFromAppConfig(mz.btt(120111), false);
            SYSTEM_REQUIREMENT_MINIMUM_NUMBER_OF_CORES_IN_THE_PROCESSOR = GetIntFromAppConfig(mz.btt(120289));
            LEARNING_OUTCOME_MINIMUM_TOTALMARK_FOR_HIGHER_SCORE_BOUNDARIES = GetIntFromAppConfig(mz.btt(120221));
            // Back to Convert.ToBoolean: any non-zero value sets these two flags, the reverse of
            // SYSTEM_REQUIREMENT_TEST_TURN_ON.
            ALLOW_GRAPHICS_CARD_CHECK_TO_IGNORE_UNKNOWN_VALUES = Convert.ToBoolean(GetIntFromAppConfig(mz.btt(119898)));
            FORCE_RUNNING_PROCESSES_CHECK = Convert.ToBoolean(GetIntFromAppConfig(mz.btt(119823)));
            PROCESS_MONITORING_INTERVAL = GetIntFromAppConfig(mz.btt(119853));
            BYOD_PROCESS_MONITORING_INTERVAL_SECONDS = GetIntFromAppConfig(mz.btt(120009));
            // Fixed at 30 in code; no config key is read.
            REMOTE_DESKTOP_MONITORING_INTERVAL_IN_SECONDS = 30;
            HTML_MARKING_MAX_DEGREES_PARALLELIZATION_DEFAULT = GetIntFromAppConfig(mz.btt(120048), 150);
            // The ternary is the same as a plain == 0 test: a stored 0 yields true and any other
            // value, such as 1, yields false. Every '== 0 ? true : false' assignment below follows
            // this zero-means-true rule.
            ASSUME_CONTENT_IS_IN_USE_AT_DELETION = GetIntFromAppConfig(mz.btt(119971)) == 0 ? true : false;
            // Called with one argument, unlike the string reads that pass false, so it relies on
            // the one-argument form of GetStringFromAppConfig.
            KEY_CODE_SUFIX_REF = GetStringFromAppConfig(mz.btt(120646));
            LOCAL_SYNC_GET_EXAM_DOWNLOADS_TIMER_INTERVAL = GetIntFromAppConfig(mz.btt(120667));
            MAX_JOB_DELAY_IN_SECONDS = GetIntFromAppConfig(mz.btt(120582));
            MIN_JOB_DELAY_IN_SECONDS = GetIntFromAppConfig(mz.btt(120609));
            ANTI_CHEAT_ENABLED = GetIntFromAppConfig(mz.btt(120632)) == 0 ? true : false;
            PROCESS_INVIGILATION_ENABLED = GetIntFromAppConfig(mz.btt(120781)) == 0 ? true : false;
            PROCESS_INVIGILATION_DELAY = GetIntFromAppConfig(mz.btt(120808));
            RESULTS_PERCENTAGE_SCORE_NUM_DECIMAL_PLACES = GetIntFromAppConfig(mz.btt(120709));
            GOOGLE_ANALYTICS_TRACKING_ID = GetStringFromAppConfig(mz.btt(120753), false);
            GOOGLE_ANALYTICS_ENABLED = GetIntFromAppConfig(mz.btt(120396)) == 0 ? true : false;
            NEVER_SHOW_TASKBAR_FOR_LOCKED_EXAM = GetIntFromAppConfig(mz.btt(120423)) == 0 ? true : false;
            AUTO_MARK_UNATTEMPTED_HUMAN_MARKED_QUESTIONS = GetIntFromAppConfig(mz.btt(120328)) == 0 ? true : false;
            CLEANUP_ON_START_ENABLED = GetIntFromAppConfig(mz.btt(120375)) == 0 ? true : false;
            CLEANUP_ON_EXIT_ENABLED = GetIntFromAppConfig(mz.btt(120526)) == 0 ? true : false;
            SYSTEM_REQUIREMENT_MINIMUM_GIRTH_FOR_SPLITSCREEN = GetIntFromAppConfig(mz.btt(120550));
            SPLITSCREEN_ENABLED = GetIntFromAppConfig(mz.btt(120473)) == 0 ? true : false;
            FLASH_CONTROL_WIDTH = GetIntFromAppConfig(mz.btt(120493));
            FLASH_CONTROL_HEIGHT = GetIntFromAppConfig(mz.btt(117057));
            DELIVERY_ENGINE_MINIMUM_CONTAINER_WIDTH = GetIntFromAppConfig(mz.btt(117076));
            // The configured string, read with the one-argument form as for KEY_CODE_SUFIX_REF, is
            // handed to GetEnumProperty<EDockPosition> to become a dock position.
            DELIVERY_ENGINE_DEFAULT_SPLIT_DOCK_POSITION = this.GetEnumProperty<EDockPosition>(GetStringFromAppConfig(mz.btt(117116)));
            SECUREFILEATTACH_LAUNCH_DELAY_MILLISECONDS = GetIntFromAppConfig(mz.btt(117032));
            SECUREFILEATTACH_LAUNCH_TIMEOUT_SECONDS = GetIntFromAppConfig(mz.btt(122817));
            HTML_SOURCE_MATERIAL_PADDING = GetIntFromAppConfig(mz.btt(117205), 45);
            // From here to VIRTUALISATION_SETTING_SECURE_STRING the properties hold the mz.btt
            // results themselves rather than values looked up in config, so editing the config
            // file does not change them.
            ENABLE_SCREEN_CAPTURING_APP_SETTING = (mz.btt(117232));
            ENABLE_SCREEN_CAPTURING_LOG_MESSAGE = (mz.btt(117128));
            ENABLE_WINDOWS_TEXT_EXPERIENCE_APP_SETTING = (mz.btt(117153));
            ENABLE_WINDOWS_TEXT_EXPERIENCE_SECURE_STRING = (mz.btt(117182));
            ENABLE_WINDOWS_TEXT_EXPERIENCE_LOG_MESSAGE = (mz.btt(116833));
            APPLICATIONS_BLACKLIST_BYPASS_APP_SETTING = (mz.btt(116744));
            APPLICATIONS_BLACKLIST_BYPASS_SECURE_STRING = (mz.btt(116774));
            APPLICATIONS_BLACKLIST_BYPASS_LOG_MESSAGE = (mz.btt(116937));
            VIRTUALISATION_SETTING_APP_SETTING = (mz.btt(116974));
            VIRTUALISATION_SETTING_SECURE_STRING = (mz.btt(116871));
            // Anchored at the base directory by BuildPathFromAppDomain, like the viewer whitelist
            // and uploaded-documents cache paths.
            CHROMIUM_DOWNLOAD_PATH = BuildPathFromAppDomain(mz.btt(117574));
            MP3_BIT_RATE_HTML = GetIntFromAppConfig(mz.btt(117599));
            // The comparison makes a returned 0 mean enabled and any other value disabled,
            // matching the zero-means-true flags above even though it is written without a
            // ternary.
            OFFICE_SIMULATION_ENABLED = GetIntFromAppConfig(mz.btt(117617), 0) == 0;
            // Like the strings set above, taken straight from mz.btt with no config lookup.
            SDP = (mz.btt(117515));
            // Combined directly with the base directory, skipping BuildPathFromAppDomain with its
            // config read and leading-character trimming.
            LOCAL_CDN_RESOURCE_PATH = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, mz.btt(117539));
            CQT_CDN_DOMAIN = GetStringFromAppConfig(mz.btt(117552), false);
            // Must follow the CQT_CDN_DOMAIN assignment, because it places that value between two
            // mz.btt strings. If the domain read returned null, C# string concatenation would
            // treat it as empty and join the two fixed parts directly.
            CQT_CDN_URL = mz.btt(117697) + CQT_CDN_DOMAIN + mz.btt(117704);
        }

        /// <summary>
        /// Reads a path string from config under the given key, trims leading characters while a
        /// particular character sits at index 3, and anchors the result at
        /// AppDomain.CurrentDomain.BaseDirectory. The constructor uses it for the viewer whitelist,
        /// uploaded-documents cache and Chromium download paths.
        /// </summary>
        private string BuildPathFromAppDomain(string propertyName)
        {
            // A null result here would make the Length check below throw NullReferenceException.
            string basePath = GetStringFromAppConfig(propertyName, false);

            // Each pass removes the first character, so the character that was at index 4 moves
            // into index 3 and is tested next. The length shrinks by one per pass, so the loop
            // always ends, at the latest when three characters remain. Example: a seven-character
            // string whose characters at indexes 3 and 4 match but whose index 5 does not loses
            // two leading characters and leaves five.
            while (basePath.Length > 3 && basePath.Substring(3, 1) == mz.btt(117706))
            {
                basePath = basePath.Substring(1);
            }

            // Path.Combine returns the trimmed value unchanged when it is rooted, such as an
            // absolute path, so only relative values end up under the base directory.
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, basePath);
        }
    }
}
