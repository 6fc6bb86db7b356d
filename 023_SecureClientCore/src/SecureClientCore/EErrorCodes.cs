using System;

namespace SecureClientCore
{
    /// <summary>
    /// Error Codes of all the Major Exceptions Thrown by the system.
    /// </summary>
    [Serializable]
    public enum EErrorCodes
    {
        /// <summary>
        /// Value is NULL
        /// </summary>
        NULL_VALUE = -1,

        /// <summary>
        /// Operation was successful
        /// </summary>
        Success = 0,

        /// <summary>
        /// Error Code has no documentation.
        /// </summary>
        OnlineUnknownError = 1,

        InvalidStatusChange = 115,

        ExamRequiresHumanMarkingError = 147,

        KeycodeRejectedFromServer_ExamCompleteOrVoided = 182,

        KeycodeRejectedFromServer_ExamInUse = 185,

        InValidDeliveryPlatform = 536,

        /// <summary>
        /// Unknown Error.
        /// </summary>
        UnknownError = 801,

        /// <summary>
        /// Unable To Decode Logging Level.
        /// </summary>
        UnableToDecodeLoggingLevel = 802,

        /// <summary>
        /// Communication Error.
        /// </summary>
        CommunicationError = 803,

        /// <summary>
        /// Key does not exist for application config.
        /// </summary>
        KeyDoesNotExistAppConfig = 804,

        /// <summary>
        /// Key has no value for application config.
        /// </summary>
        KeyHasNoValueAppConfig = 805,

        /// <summary>
        /// Key value is not an integer for application config.
        /// </summary>
        KeyValueIsNotAnIntegerAppConfig = 806,

        /// <summary>
        /// Error configuring Assessment Service.
        /// </summary>
        ErrorConfiguringAssessmentService = 807,

        /// <summary>
        /// Error Validating xml.
        /// </summary>
        ErrorValidatingXMLSchema = 808,

        /// <summary>
        /// Unknown Method request from UI
        /// </summary>
        UnknownMethodRequestFromUI = 809,

        /// <summary>
        /// Unable to parse attribute from command line, value is wrong or null.
        /// </summary>
        UnableToParseExamInstanceIdOrValueIsNull = 810,

        /// <summary>
        /// Unable to parse itemversion from command line, value is wrong or null.
        /// </summary>
        UnableToParseItemVersionOrValueIsNull = 811,

        /// <summary>
        /// Unable to unpack exam.
        /// </summary>
        UnableToUnpackExam = 812,

        /// <summary>
        /// Error opening SQLite Database.
        /// </summary>
        ErrorOpeningDatabase = 813,

        /// <summary>
        /// Error insering item in database.
        /// </summary>
        ErrorInsertingItemToDB = 814,

        /// <summary>
        /// Error Setting up exam for delivery.
        /// </summary>
        ErrorSettingUpExam = 815,

        /// <summary>
        /// Unable to unpack exam item.
        /// </summary>
        UnableToUnpackExamItem = 816,

        /// <summary>
        /// Error inserting exam structure.
        /// </summary>
        ErrorInsertingExamStructure = 817,

        /// <summary>
        /// Error inserting exam script.
        /// </summary>
        ErrorInsertingExamScript = 818,

        /// <summary>
        /// Error checking data exists for a given exam instance.
        /// </summary>
        ErrorCheckingExamExists = 819,

        /// <summary>
        /// Error removing database rows for a given exam instance.
        /// </summary>
        ErrorRemovingDatabaseItemsForExam = 820,

        /// <summary>
        /// Error dycrypting item file.
        /// </summary>
        ErrorDecryptingItemFile = 821,

        /// <summary>
        /// Error cleaning exam.
        /// </summary>
        ErrorCleaningExam = 822,

        /// <summary>
        /// Error setting the content has been downloaded flag.
        /// </summary>
        ErrorSettingContentDownloadFlag = 823,

        /// <summary>
        /// Error retrieving ExamState value.
        /// </summary>
        CouldNotRetrieveExamStateValue = 824,

        /// <summary>
        /// Error retrieving ExamPin value.
        /// </summary>
        CouldNotRetrieveExamPinValue = 825,

        /// <summary>
        /// Error updating exam state.
        /// </summary>
        ErrorUpdatingExamState = 826,

        /// <summary>
        /// Error validating Keycode.
        /// </summary>
        ErrorValidatingKeycode = 827,

        /// <summary>
        /// The exam is not cached on the machine
        /// </summary>
        ExamIsNotCached = 828,

        /// <summary>
        /// The Exam does not have any content.
        /// </summary>
        ExamDoesNotHaveContent = 829,

        /// <summary>
        /// The Exam has been submitted.
        /// </summary>
        ExamHasBeenSubmitted = 830,

        /// <summary>
        /// Error in Exam Start Date.
        /// </summary>
        ErrorInExamStartDate = 831,

        /// <summary>
        /// Error in Exam End Date.
        /// </summary>
        ErrorInExamEndDate = 832,

        /// <summary>
        /// Error in Exam Start Time.
        /// </summary>
        ErrorInExamStartTime = 833,

        /// <summary>
        /// Error in Exam End Time.
        /// </summary>
        ErrorInExamEndTime = 834,

        /// <summary>
        /// Error converting from Date.
        /// </summary>
        ErrorConvertingFromDate = 835,

        /// <summary>
        /// Error converting to Date.
        /// </summary>
        ErrorConvertingToDate = 836,

        /// <summary>
        /// Exam is not in the correct window.
        /// </summary>
        ExamIsNotInTheCorrectWindow = 837,

        /// <summary>
        /// Error In Validating Pin
        /// </summary>
        ErrorValidatingPin = 838,

        /// <summary>
        /// Error retrieving Exam State
        /// </summary>
        ErrorGettingExmState = 839,

        /// <summary>
        /// Error retrieving Structure XML
        /// </summary>
        ErrorGettingStructureXml = 840,

        /// <summary>
        /// Set Exam UserNavigaion XML Error
        /// </summary>
        SetExamUserNavError = 841,

        /// <summary>
        /// Navigation Data Error
        /// </summary>
        NavigationDataError = 842,

        /// <summary>
        /// Assessment Node Error
        /// </summary>
        AssessmentNodeError = 843,

        /// <summary>
        /// Section Node Error
        /// </summary>
        SectionNodeError = 844,

        /// <summary>
        /// Error Updating the Structure XML
        /// </summary>
        ErrorUpdatingTheStructurexml = 845,

        /// <summary>
        /// Error In Setting Item Response
        /// </summary>
        ErrorSettingItemResponseData = 846,

        /// <summary>
        /// Error Configuring Membership Service
        /// </summary>
        ErrorConfiguringMembershipService = 847,

        /// <summary>
        /// Error Updating User
        /// </summary>
        ErrorUpdatingUser = 848,

        /// <summary>
        /// Can not find Item In Section
        /// </summary>
        UnableToFindTheItemNodeInTheSection = 849,

        /// <summary>
        /// Error Retrieving Item Attributes
        /// </summary>
        ErrorRetrievingItemAttributes = 850,

        /// <summary>
        /// Error Getting the Item Response
        /// </summary>
        ErrorGettingItemResponseData = 851,

        /// <summary>
        /// Error Getting The Current Section From ExamXmlData
        /// </summary>
        ErrorGettingTheCurrentSectionFromExamData = 852,

        /// <summary>
        /// Error In Validate User
        /// </summary>
        ErrorValidatingUser = 853,

        /// <summary>
        /// Error Getting Exams from local database
        /// </summary>
        ErrorGettingExamsFromDatabase = 854,

        /// <summary>
        /// Error setting nav data and stuff
        /// </summary>
        ErrorSetUserNavDataForSendingToServer = 855,

        /// <summary>
        /// Error deleting exams from local database
        /// </summary>
        ErrorDeletingExamsFromDatabase = 856,

        /// <summary>
        /// Error retrieving DirtyAttribute
        /// </summary>
        DirtyAttributeDoesNotExist = 857,

        /// <summary>
        /// Incorrect state to Set PIN.
        /// </summary>
        IncorrectStateForSetPIN = 858,

        /// <summary>
        /// Error Setting PIN in Database.
        /// </summary>
        ErrorSettingPINInDatabase = 859,

        /// <summary>
        /// Cannot Open Download because offline
        /// </summary>
        CannotOpenDownloadBecauseOffline = 860,

        /// <summary>
        /// Error getting student XML from database
        /// </summary>
        ErrorGettingStudentXMLFromDatabase = 861,

        /// <summary>
        /// Error setting date for completion in database
        /// </summary>
        ErrorSettingCompletionDateInDatabase = 862,

        /// <summary>
        /// Error retrieving completion date from database
        /// </summary>
        ErrorGettingCompletionDateFromDatabase = 863,

        /// <summary>
        /// Error no connection
        /// </summary>
        CantUploadExamsWithNoConnection = 864,

        ///<summary>
        ///Error submitting exam for admin console
        ///</summary>
        ErrorSubmittingExamForAdminConsole = 866,

        ///<summary>
        ///Invalid exam instance ID
        ///</summary>
        InvalidExamInstanceIdForAdminDownload = 867,

        ///<summary>
        ///ErrorDownloadingExamForAdminPanel
        ///</summary>
        ErrorDownloadingExamForAdminPanel = 868,

        ///<summary>
        ///ErrorSettingUpExamForAdminPanelDownload
        ///</summary>
        ErrorSettingUpExamForAdminPanelDownload = 869,

        /// <summary>
        /// Error no connection
        /// </summary>
        CannotDownloadExamsWithNoConnection = 870,

        /// <summary>
        /// Error getting centre XML from database
        /// </summary>
        ErrorGettingCentreXMLFromDatabase = 871,

        /// <summary>
        /// Error Configuring Invigilate Service
        /// </summary>
        ErrorConfiguringInvigilateService = 872,

        /// <summary>
        /// Error Starting Advanced Exam
        /// </summary>
        ErrorStartingAdvExam = 873,

        /// <summary>
        /// The exam was voided on the server
        /// </summary>
        ExamWasVoidedOnServer = 874,

        /// <summary>
        /// The exam was submitted on the server
        /// </summary>
        ExamWasSubmittedOnServer = 875,

        /// <summary>
        /// The exam is awaiting marking on the server
        /// </summary>
        ExamIsAwaitingMarkingOnServer = 876,

        /// <summary>
        /// The exam was marked on the server
        /// </summary>
        ExamWasMarkedOnServer = 877,

        /// <summary>
        /// The exam is awaiting verification on the server
        /// </summary>
        ExamIsAwaitingVerificationOnServer = 878,

        /// <summary>
        /// The exam script was verified on the server
        /// </summary>
        ExamScriptIsVerifiedOnServer = 879,

        /// <summary>
        /// The exam was archived on the server
        /// </summary>
        ExamWasArchivedOnServer = 880,

        /// <summary>
        /// The exam is started on the server
        /// </summary>
        ExamIsStartedOnServer = 881,

        /// <summary>
        /// The exam content has not downloaded.
        /// </summary>
        ErrorGettingItemContentId = 882,

        /// <summary>
        /// Error Inserting Item ContentId allocated to a Keycode
        /// </summary>
        ErrorInsertingItemContentIdKeycodeLink = 883,

        /// <summary>
        /// Error getting Item ContentIds allocated for a Keycode
        /// </summary>
        ErrorGettingItemContentIdsForKeycode = 884,

        /// <summary>
        /// Error getting Keycodes allocated to a Item ContentIds
        /// </summary>
        ErrorGettingKeycodesForItemContentId = 885,

        /// <summary>
        /// Error deleting the Keycode Item link
        /// </summary>
        ErrorDeletingTheKeycodeItemLink = 886,

        /// <summary>
        /// Error getting the item id.
        /// </summary>
        ErrorGettingItemIdAttribute = 887,

        /// <summary>
        /// Error getting the item version number.
        /// </summary>
        ErrorGettingItemVersionAttribute = 888,

        /// <summary>
        /// No item package was found.
        /// </summary>
        ItemPackageIsNull = 889,

        /// <summary>
        /// Error getting the exam structure.
        /// </summary>
        ErrorGettingExamStructure = 890,

        /// <summary>
        /// No items to download.
        /// </summary>
        ThereAreNoItemsToDownload = 891,
        
        /// <summary>
        /// Error retrieving exams collection
        /// </summary>
        ErrorGettingExams = 892,

        /// <summary>
        /// Error deleting exams collection
        /// </summary>
        ErrorDeletingExams = 893,

        /// <summary>
        /// Error setting PIN
        /// </summary>
        ErrorSettingPIN = 894,

        /// <summary>
        /// Timed Exam summary error
        /// </summary>
        ErrorCreatingReport = 895,

        /// <summary>
        /// Timed Exam Breakdown error
        /// </summary>
        ErrorCreatingReportBreakdown = 896,

        /// <summary>
        /// Update Duration error
        /// </summary>
        ErrorUpdatingDuration = 897,

        /// <summary>
        /// Exam was requested when it is not in the window.
        /// </summary>
        ExamOutsideWindow = 898,

        /// <summary>
        /// Error confirming the local candidate details
        /// </summary>
        ErrorConfirmingLocalCandidateDetails = 899,

        /// <summary>
        /// The exam has been marked as Exam Prepared for SecureClientUpload.
        /// The status will be set to Completed by the asynchronous SecureClient service.
        /// </summary>
        ExamIsExamPreparedForSecureClientUpload = 900,

        /// <summary>
        /// The Exam has been locked on the server.
        /// </summary>
        ExamLockedOnServer = 901,

        /// <summary>
        /// Error getting Documents
        /// </summary>
        ErrorGettingDocuments = 902,

        /// <summary>
        /// Error getting Document ID
        /// </summary>
        ErrorGettingDocumentId = 903,

        /// <summary>
        /// Error getting Document Item ID
        /// </summary>
        ErrorGettingDocumentItemId = 904,

        /// <summary>
        /// Error getting Document Name
        /// </summary>
        ErrorGettingDocumentName = 905,

        /// <summary>
        /// Error getting Document Uploaded Date
        /// </summary>
        ErrorGettingDocumentUploadedDate = 906,

        /// <summary>
        /// Cannot Download Document because offline
        /// </summary>
        CannotDownloadDocumentWithNoConnection = 907,

        /// <summary>
        /// The Document does not have any content.
        /// </summary>
        DocumentContentIsNull = 908,

        /// <summary>
        /// Error getting Document ContentID
        /// </summary>
        ErrorGettingDocumentContentId = 909,

        /// <summary>
        /// Error inserting Document to database
        /// </summary>
        ErrorInsertingDocumentToDB = 910,

        /// <summary>
        /// Unable to unpack Document.
        /// </summary>
        UnableToUnpackDocument = 911,

        /// <summary>
        /// Error setting up Document
        /// </summary>
        ErrorSettingUpDocument = 912,

        /// <summary>
        /// Communications during the upload were interrupted.
        /// </summary>
        CommunicationErrorOnSubmit = 913,

        /// <summary>
        /// Memory Stick has been removed.
        /// </summary>
        MemoryStickHasRemoved = 914,

        /// <summary>
        /// This exam can not be pre-cached.
        /// </summary>
        UnableToPreCacheThisExam = 915,

        /// <summary>
        /// Can not pre-cache exam as no Pin or Exams Manager has been set.
        /// </summary>
        UnableToPreCacheThisExamAsNoPIN = 916,

        /// <summary>
        /// Unable to migrate Database
        /// </summary>
        UnableToMigrateDatabase = 917,

        /// <summary>
        /// Error reading config xml
        /// </summary>
        ErrorReadingConfigXml = 918,

        /// <summary>
        /// Error loading alias files
        /// </summary>
        ErrorLoadingAliasFiles = 919,

        /// <summary>
        /// Unable To Load Config Xml (Cannot find files you have no config)
        /// </summary>
        UnableToLoadConfigXml = 920,

        /// <summary>
        /// Unable to modify Database Column
        /// </summary>
        UnableToModifyDatabaseColumn = 921,

        /// <summary>
        /// Unable to grade offline
        /// </summary>
        UnableToGetMarkSchemeDetailsWhenOffline = 922,

        /// <summary>
        /// There is no pdf format available for this item.
        /// </summary>
        NotPdfFormatAvailable = 923,

        /// <summary>
        /// Unable to upload docs to server
        /// </summary>
        UploadDocumentsFailure = 924,

        /// <summary>
        /// Unable to upload Failed exams.
        /// </summary>
        FailedToUploadFailedExam = 925,
        
        /// <summary>
        /// Error updating exam timing data
        /// </summary>
        ErrorUpdatingExamTimingData = 926,

        /// <summary>
        /// Error no network connection
        /// </summary>
        ErrorNoInternetConnection = 927,

        /// <summary>
        /// The structurexml has been tampered with as the ScheduledDuration has no value. Hence the exam cannot start.
        /// </summary>
        ScheduledDurationInStructureXmlHasNoValue = 928,

        /// <summary>
        /// The structurexml has been tampered with as the ScheduledDuration attribute was not found. Hence the exam cannot start.
        /// </summary>
        ScheduledDurationInStructureXmlCouldNotBeFound = 929,

        /// <summary>
        /// Error setting exam deletion date
        /// </summary>
        ErrorSettingExamDeletionDate = 930,

        /// <summary>
        /// Error getting exams for deletion
        /// </summary>
        ErrorGettingExamsForDeletion = 931,

        /// <summary>
        /// Error in deleting doc from exams
        /// </summary>
        ErrorDeletingDocumentFromExam = 932,

        /// <summary>
        /// Error getting document central id
        /// </summary>
        ErrorGettingDocumentCentralId = 933,

        /// <summary>
        /// Error in parsing source material xml.
        /// </summary>
        SourceMaterialXmlParsingError = 934,

        /// <summary>
        /// Error getting the office path.
        /// </summary>
        OfficePathError = 935,

        /// <summary>
        /// Error in getting files list xml.
        /// </summary>
        ErrorGettingFilesListXml = 936,

        /// <summary>
        /// Error setting files list xml.
        /// </summary>
        ErrorSettingFilesListXml = 937,

        /// <summary>
        /// Error Marking the Html pages.
        /// </summary>
        ErrorMarkingHtmlPages = 938,

        /// <summary>
        /// Error In setting the item for encryption.
        /// </summary>
        ErrorSettingUpExamItemEncryption = 939,

        /// <summary>
        /// Error retrieving Exam Pin
        /// </summary>
        ErrorGettingExamPin = 940,

        /// <summary>
        /// Candidate Unable to resume exam. Exam status is “In Use”
        /// </summary>
        KeycodeRejected_ExamInRequiredCheckInState = 1259,

        /// <summary>
        /// Error packaging the item for uploading
        /// </summary>
        UnableToPackExamItem = 1816,

        /// <summary>
        /// Error in encrypting the item file.
        /// </summary>
        ErrorEncryptingItemFile = 1821,

        /// <summary>
        /// Error getting ItemContent using Advanced Encryption
        /// </summary>
        ErrorGettingItemContentAdvancedEncryption = 1882,

        /// <summary>
        /// Unable to create Assessment Service From Factory
        /// </summary>
        SyncUnableToMakeAssessmentServiceFromFactory = 3000,

        /// <summary>
        /// Unable to create Invigilate Service From Factory
        /// </summary>
        SyncUnableToMakeInvigilateServiceFromFactory = 3001,

        /// <summary>
        /// User does not have permission or is not a sync admin user.
        /// </summary>
        SyncUserDoesNotHavePermissionToBeSyncAdmin = 3002,

        /// <summary>
        /// No exam pre-cached for keycode, routing to web
        /// </summary>
        SyncPreCachedExamNotFoundForKeycode = 3003,

        /// <summary>
        /// The sync job did not have all pre-conditions met.
        /// </summary>
        SyncJobTriedToRunWithoutAllRequiredProperties = 3004,

        /// <summary>
        /// Error inserting candidate interaction log
        /// </summary>
        ErrorInsertingCandidateInteractionLog = 3005,

        /// <summary>
        /// Error getting candidate interaction log
        /// </summary>
        ErrorGettingCandidateInteractionLog = 3006,

        /// <summary>
        /// Error updating candidate interaction log
        /// </summary>
        ErrorUpdatingCandidateInteractionLog = 3007,

        /// <summary>
        /// Error clearing candidate interaction logs
        /// </summary>
        ErrorClearingCandidateInteractionLog = 3008,

        /// <summary>
        /// Courtesy error message for human marked exam
        /// </summary>
        UnableToGetScoreReportForHumanMarkedExam = 3009,

        /// <summary>
        /// Error uploading candidate interaction logs
        /// </summary>
        ErrorUploadingCandidateInteractionLog = 3010,

        /// <summary>
        /// Error creating candidate interaction log
        /// </summary>
        ErrorCreatingCandidateInteractionLog = 3011,

        /// <summary>
        /// Throw when a Task Threw a Derived Secure Client Exception
        /// </summary>
        DeferredSecureClientError = 4000,
        
        /// <summary>
        /// Error getting next question
        /// </summary>
        ErrorGettingBranchingQuestion = 4001,

        /// <summary>
        /// Error setting exam extension time
        /// </summary>
        ErrorSettingExamExtensionTimeMin = 4002,

        /// <summary>
        /// Error getting exam extension time;
        /// </summary>
        ErrorGettingExamExtensionTimeMin = 4003,
        
        /// <summary>
        /// BYOD mode required but its disabled.
        /// </summary>
        BYODModeRequiredButDisabled = 5000,

        /// <summary>
        /// BYOD mode not required but is enabled.
        /// </summary>
        BYODModeNotRequiredButEnabled = 5001,

        /// <summary>
        /// Unable to deliver the attachment
        /// </summary>
        OpenAttachmentFailure = 8008,

        /// <summary>
        /// Universal Safe Mode File Association, Unable to deliver the attachment
        /// </summary>
        OpenAttachmentSafeModeFailure = 8011,

        /// <summary>
        ///  Unable to deliver the attachment as the file could not be opened using the application, CDISPLAY.EXE
        /// </summary>
        OpenAttachmentCOMFailure = 8013,

        /// <summary>
        /// Unable to deliver the attachment as the file is not supported, File Type Warning
        /// </summary>
        FileTypeWarning = 8009,

        /// <summary>
        /// Unable to Upload Attachment
        /// </summary>
        UploadAttachmentFailure = 8010,

        /// <summary>
        /// Unable to deliver the attachment as the delivery platform is not yet set.
        /// </summary>
        ErrorGettingDeliveryPlatform = 8012,

        /// <summary>
        /// Error comparing userName/password for admin console.
        /// </summary>
        ErrorComparingUserPasswordForAdminConsole = 8014,

        /// <summary>
        /// User Tried to log in with wrong username or password.
        /// </summary>
        UserNotAuthorized = 8015,

        /// <summary>
        /// Admin console access denied.
        /// </summary>
        AdminConsoleForbidden = 8016,

        /// <summary>
        /// Filename contains special characters.
        /// </summary>
        FileNameWithSpecialCharacters = 8017,

        /// <summary>
        /// Custom Editor Simulator Error
        /// </summary>
        CustomEditorSimulatorError = 8018,

        /// <summary>
        /// Error processing volume data.
        /// </summary>
        VolumeDataError = 8019,

        /// <summary>
        /// Unable to unzip a html package file.
        /// </summary>
        UnableToUnzipHtmlPackageFile = 8020,

        /// <summary>
        /// Error occurred in checking exams state.
        /// </summary>
        CheckExamsStateError = 8021,

        /// <summary>
        /// Error in getting the Document Type Id.
        /// </summary>
        ErrorGettingDocumentTypeId = 8022,

        /// <summary>
        /// Error getting Audio ChunkId
        /// </summary>
        ErrorGettingAudioChunkId = 8023,

        /// <summary>
        /// Error getting Audio content
        /// </summary>
        ErrorGettingAudioChunkContent = 8024,

        /// <summary>
        /// Error getting Audio attempt
        /// </summary>
        ErrorGettingAudioChunkAttempt = 8025,

        /// <summary>
        /// Error inserting audio chunk to database           
        /// </summary>
        ErrorInsertingAudioChunkToDB = 8026,

        /// <summary>
        /// Cannot Download Audio because offline
        /// </summary>
        CannotDownloadAudioWithNoConnection = 8027,

        /// <summary>
        /// Error setting up Audio
        /// </summary>
        ErrorSettingUpAudio = 8028,

        /// <summary>
        /// Error getting configurations
        /// </summary>
        ErrorGetConfigurations = 8029,

        /// <summary>
        /// Error setting configuration value.
        /// </summary>
        ErrorSettingConfigurationValue = 8030,

        /// <summary>
        /// Error inserting configuration.
        /// </summary>
        ErrorInsertingConfiguration = 8031,

        /// <summary>
        /// Error getting configuration value.
        /// </summary>
        ErrorGetConfigurationValue = 8032,

        /// <summary>
        /// Error initialising secure assess settings storage.
        /// </summary>
        ErrorSecureAssessSettingsStorageInitialize = 8033,

        /// <summary>
        /// Error Getting Items
        /// </summary>
        ErrorGetItems = 8034,

        /// <summary>
        /// Error setting distribution method
        /// </summary>
        ErrorSetDistributionMethod = 8035,

        /// <summary>
        /// SqliteMigrationArgumentNullValue.
        /// </summary>
        SqliteMigrationArgumentNullValue = 8036,

        /// <summary>
        /// SqliteMigrationUnknownError.
        /// </summary>
        SqliteMigrationUnknownError = 8037,

        /// <summary>
        /// Unable to find table or column.
        /// </summary>
        SqliteMigrationTableOrColumnNotExist = 8038,

        /// <summary>
        /// SqliteMigrationErrorReadingLegacyTable.
        /// </summary>
        SqliteMigrationErrorReadingLegacyTable = 8039,

        /// <summary>
        /// SqliteMigrationErrorCreatingSqliteDatabase.
        /// </summary>
        SqliteMigrationErrorCreatingSqliteDatabase = 8040,

        /// <summary>
        /// SqliteMigrationErrorClosingSqliteConnection.
        /// </summary>
        SqliteMigrationErrorClosingSqliteConnection = 8041,

        /// <summary>
        /// SqliteMigrationUnableToUpgradeLegacyDatabase.
        /// </summary>
        SqliteMigrationUnableToUpgradeLegacyDatabase = 8042,

        /// <summary>
        /// SqliteMigrationUnableToModifyDatabaseColumn.
        /// </summary>
        SqliteMigrationUnableToModifyDatabaseColumn = 8043,

        /// <summary>
        /// SqliteMigrationErrorReadingFile.
        /// </summary>
        SqliteMigrationErrorReadingFile = 8044,

        /// <summary>
        /// SqliteMigrationErrorUpgradingCompactEditionEngine.
        /// </summary>
        SqliteMigrationErrorUpgradingCompactEditionEngine = 8045,

        /// <summary>
        /// SqliteMigrationErrorRetievingSdfVersion.
        /// </summary>
        SqliteMigrationErrorRetievingSdfVersion = 8046,

        /// <summary>
        ///  SqliteMigrationKeyHasNoValueAppConfig.
        /// </summary>
        SqliteMigrationKeyHasNoValueAppConfig = 8047,

        /// <summary>
        /// SqliteMigrationKeyValueIsNotAnIntegerAppConfig.
        /// </summary>
        SqliteMigrationKeyValueIsNotAnIntegerAppConfig = 8048,

        /// <summary>
        /// Error downloading cdn files.
        /// </summary>
        CDNFileDownloadFailure = 8049,

        /// <summary>
        /// Error in processing a html package file.
        /// </summary>
        UnableToProcessHtmlPackageFile = 8050,

        /// <summary>
        /// The candidate cannot login due to lockout for keycode
        /// </summary>
        LockedOutForKeycode = 8051,

        /// <summary>
        /// The candidate cannot login due to lockout for pin
        /// </summary>
        LockedOutForPin = 8052,

        /// <summary>
        /// Windows Speech to Text Suggestions are enabled
        /// </summary>
        WindowsTextSuggestionsAreEnabled = 8053,

        /// <summary>
        /// A forbidden application is running
        /// </summary>
        ForbiddenApplicationIsRunning = 8054,
    }
}
