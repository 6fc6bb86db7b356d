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

        /// <summary>
        /// The enum is Serializable, so depending on the serializer either the number or the name
        /// is stored. Renumbering or renaming a member can change how stored data reads back. Every
        /// member carries an explicit number; one added without a number would take the previous
        /// value plus one, so a member after InValidDeliveryPlatform would become 537.
        /// </summary>
        InvalidStatusChange = 115,

        /// <summary>
        /// ExamRequiresHumanMarkingError (147), UnableToGetScoreReportForHumanMarkedExam (3009) and
        /// CANT_SUBMIT_EXAM_HAS_HUMAN_MARKED_ITEMS_AND_NOT_IGNORE (9013) are three distinct values.
        /// A test for one never matches the others.
        /// </summary>
        ExamRequiresHumanMarkingError = 147,

        /// <summary>
        /// Rejected keycodes have several codes: 182 and 185 here, plus
        /// KeycodeRejected_ExamInRequiredCheckInState at 1259. A check for "keycode rejected" has
        /// to list each value it means to catch.
        /// </summary>
        KeycodeRejectedFromServer_ExamCompleteOrVoided = 182,

        /// <summary>
        /// 185 and 1259 both concern an exam already in use, but they are different values and
        /// compare unequal.
        /// </summary>
        KeycodeRejectedFromServer_ExamInUse = 185,

        /// <summary>
        /// Delivery platform problems have three separate codes: 536 here,
        /// ErrorGettingDeliveryPlatform (8012) and DELIVERYPLATFORMMISMATCH (9049). Handling one
        /// does not cover the others.
        /// </summary>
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

        /// <summary>
        /// No error: callers compare these with the server's result code and with the success code
        /// of BuildFullReturn, both 0.
        /// </summary>
        NOERROR = 0,
        /// <summary>
        /// Success, NOERROR, NO_ERROR and NoError all equal 0, so comparing against any of them
        /// gives the same result. A switch cannot list two of them as cases, because the compiler
        /// rejects duplicate case labels. ToString on 0 may return any one of the four names, so
        /// logs and name comparisons must not assume "Success".
        /// </summary>
        NO_ERROR = 0,
        /// <summary>
        /// Enum.Parse with ignoreCase set accepts "NOERROR" and "NoError" as the same text. Both
        /// give 0, so the result does not change. Enum.GetValues lists 0 once for each of the four
        /// names, so a loop over the values sees it four times.
        /// </summary>
        NoError = 0,

        /// <summary>
        /// Codes the callers raise and test by name only; numbered from 9001 in name order.
        /// </summary>
        ACCOUNT_LOCKED = 9001,
        /// <summary>
        /// From 9001 the numbers rise by one per member in name order, ending at 9235, so the next
        /// free number after the run is 9236. A new name placed in its sorted position must take
        /// its own number. Renumbering to keep the sequence would shift later members: a name
        /// inserted after ACCOUNT_LOCKED would push AdvDownloadOrAssetCallFailedWithInternetDown
        /// from 9002 to 9003 and change every stored or compared value after it.
        /// </summary>
        AdvDownloadOrAssetCallFailedWithInternetDown = 9002,
        AdvDownloadStatusRequestFailed = 9003,
        AliasingDefinitionFileLoadFailed = 9004,
        AliasingDefinitionFileNotFound = 9005,
        APPLICATION_TO_OPEN_FILE_NOT_INSTALLED = 9006,
        /// <summary>
        /// ApplicationNotLoginError (9007), ErrorLogin (9105) and
        /// ERROR_VALIDATION_INVALID_USERNAME_PASSWORD (9087) are distinct, so a login failure check
        /// must name each one it handles.
        /// </summary>
        ApplicationNotLoginError = 9007,
        AssessmentServiceException = 9008,
        AssessmentStructureParsingError = 9009,
        AuthenticationServiceBlocked = 9010,
        ByodEnabledForNonByodExam = 9011,
        ByodNotEnabledOnClient = 9012,
        CANT_SUBMIT_EXAM_HAS_HUMAN_MARKED_ITEMS_AND_NOT_IGNORE = 9013,
        /// <summary>
        /// CatastrophicError (9014), CriticalError (9032), EInternalError (9062),
        /// INTERNAL_SECURE_CLIENT_ERROR (9136) and InternalClientError (9137) are all different
        /// values.
        /// </summary>
        CatastrophicError = 9014,
        CCORE_CDN_VIDEODOWNLOAD_ERROR = 9015,
        CCORE_EXCEPTION_FOUND_ON_GET_ITEM_RESPONSE = 9016,
        CCS = 9017,
        CENTRECODEVALIDATIONFAILEDID = 9018,
        CENTREIDVALIDATIONFAILEDID = 9019,
        CFlashArguments_ALL = 9020,
        CFlashArguments_INT_ARG_PARSE_ERROR = 9021,
        ChangeAnswerNajorKey = 9022,
        CL_ERROR_CANNOT_CREATE_DIRECTORY = 9023,
        ClearLogEntriesFailed = 9024,
        COMMAND_INITIALIZATION_FAILED = 9025,
        /// <summary>
        /// Connection codes are spread across CommunicationError (803), ErrorNoInternetConnection
        /// (927), CONNECT_FAILED (9026), ConnectionNotAvailable (9027), ERR_NO_CONNECTION (9076),
        /// NO_CONNECTION (9175), NO_INTERNET_CONNECTION (9176) and Offline (9185). No two share a
        /// number, so a check that matches one does not match the others.
        /// </summary>
        CONNECT_FAILED = 9026,
        ConnectionNotAvailable = 9027,
        CONTENT_INITIALIZATION_FAILED = 9028,
        ContentNotDeleted = 9029,
        CouldNotDecrypt = 9030,
        CREATINGDOWNLOADSFOLDERFAILED = 9031,
        CriticalError = 9032,
        CSCS = 9033,
        CSDNP = 9034,
        CTRL_KEY_PRESSED_WHILE_OPENING_ATTACHMENT = 9035,
        CUSTOM_EDITOR_UNHANDLED_EXCEPTION = 9036,
        /// <summary>
        /// Database codes in this run (9037 to 9044, 9060, 9061, 9127, 9209, 9210) are separate
        /// from ErrorOpeningDatabase (813) and ErrorSqliteError (9108). Grouping them means listing
        /// each value.
        /// </summary>
        DATABASE_MESSED_UP = 9037,
        DataBaseCommands_Delete = 9038,
        DatabaseExceptionError = 9039,
        /// <summary>
        /// dataError and the members starting with a lower-case "e" keep that casing. Enum.Parse is
        /// case-sensitive unless told otherwise, so text must match these names exactly.
        /// </summary>
        dataError = 9040,
        DataSaveError = 9041,
        DB_FAILED_ON_INSERT = 9042,
        DB_FAILED_ON_SELECT = 9043,
        DB_READ_ERROR = 9044,
        DCOI = 9045,
        DECRYPTED_STRUCTURE_XML_REQUIRED = 9046,
        DEFERRERBATTERREXISTSCLIENTDOESNT = 9047,
        DELETE_UPLOADED_DOCUMENT_FAILED = 9048,
        DELIVERYPLATFORMMISMATCH = 9049,
        DRDP = 9050,
        DSAI = 9051,
        DTCOI = 9052,
        DTEE = 9053,
        /// <summary>
        /// E011_UNKNOWN_ERROR (9054), ERR_UNKNOWN (9078), Unknown (9222), UNKNOWN_ERROR (9223) and
        /// Unspecified (9224) differ from each other and from UnknownError (801) and
        /// OnlineUnknownError (1).
        /// </summary>
        E011_UNKNOWN_ERROR = 9054,
        EC_INVALID_CONFIGURATION = 9055,
        eCLocalExamInternetNotAvailable = 9056,
        EDataStorageError = 9057,
        EDataUploadFailed = 9058,
        EDC = 9059,
        EErrorDatabase = 9060,
        EErrorDatabaseSelectData = 9061,
        EInternalError = 9062,
        EInvalidToken = 9063,
        ELoadAssessmentException = 9064,
        /// <summary>
        /// eLocalExamAlreadySubmitted (9065) is a different value from ExamHasBeenSubmitted (830)
        /// and ExamWasSubmittedOnServer (875).
        /// </summary>
        eLocalExamAlreadySubmitted = 9065,
        eLocalExamNotDownloaded = 9066,
        eLocalExamStructureNotDownloaded = 9067,
        eLocalExistsValidateKeyCodeReturnInvalidTag = 9068,
        eLocalInvalidStructureXml = 9069,
        eLocalStorageKeyCodeNotFound = 9070,
        eLocalStructureXmlNotValid = 9071,
        eNotHtml5Device = 9072,
        ERR_CCORE = 9073,
        ERR_DETAILED_LOG = 9074,
        ERR_FAILED = 9075,
        ERR_NO_CONNECTION = 9076,
        /// <summary>
        /// Parsing codes do not share values: ERR_PROCESSING_XML (9077), ErrorParsingStructureXml
        /// (9106), GeneralXmlError (9128), InvalidXml (9146), ParsingError (9187) and
        /// XmlParsingException (9235).
        /// </summary>
        ERR_PROCESSING_XML = 9077,
        ERR_UNKNOWN = 9078,
        ERROR_APPLICATION_EXCEPTION = 9079,
        ERROR_CONTENT_ALREADY_EXISTS = 9080,
        ERROR_HTTP = 9081,
        ERROR_INVALID_SERVER_URL = 9082,
        ERROR_INVALID_STATE = 9083,
        ERROR_NO_EXAM_DURATION_WITH_EXPECTED_EXAM_END_TIME = 9084,
        /// <summary>
        /// ERROR_OTHER (9085), ERR_FAILED (9075) and ErrorGeneral (9100) are separate values even
        /// though each names a general failure.
        /// </summary>
        ERROR_OTHER = 9085,
        ERROR_PDF_WEB_BROWSER = 9086,
        ERROR_VALIDATION_INVALID_USERNAME_PASSWORD = 9087,
        /// <summary>
        /// Web service failures have four values: ERROR_WEBSERVICE (9088), WebServiceError (9232),
        /// WebServiceFailed (9233) and wsFailure (9234).
        /// </summary>
        ERROR_WEBSERVICE = 9088,
        ERROR_WHILE_RETRIEVING_ITEM_ATTRIBUTES = 9089,
        ERROR_WHILE_RETRIEVING_ITEM_FLAGGED = 9090,
        ERROR_WHILE_RETRIEVING_ITEM_RESPONSE = 9091,
        ERROR_WHILE_RETRIEVING_ITEM_USER_ATTEMPTED = 9092,
        ERROR_WHILE_RETRIEVING_ITEM_USER_MARK = 9093,
        ERROR_WHILE_RETRIEVING_ITEM_VIEWING_TIME = 9094,
        /// <summary>
        /// ERROR_WHILE_SETTING_PERMITTED_PROCESSES (9095) and SETTING_PERMITTED_PROCESSES_FAIL
        /// (9207) are distinct, so code testing either one must also test the other if both are
        /// meant.
        /// </summary>
        ERROR_WHILE_SETTING_PERMITTED_PROCESSES = 9095,
        ERROR_WHILE_UPDATING_ITEM_RESPONSE_INVALID_STRUCTURE = 9096,
        ERRORCHECKINGSCHEDULE = 9097,
        ErrorContentItemNotFound = 9098,
        ErrorDeletingJobContentFromDb = 9099,
        ErrorGeneral = 9100,
        ErrorGettingDataFromDatabase = 9101,
        ErrorItemRetrieval = 9102,
        ErrorItemsNotFound = 9103,
        ErrorJobNoItems = 9104,
        ErrorLogin = 9105,
        ErrorParsingStructureXml = 9106,
        ErrorSqliteDeleteDocuments = 9107,
        ErrorSqliteError = 9108,
        ErrorSqliteGetCompletionDate = 9109,
        ErrorSqliteGetXMLData = 9110,
        ErrorSqliteSetCompletionDate = 9111,
        ErrorSubmittingExamCandidateViolation = 9112,
        ESC_COMMS_ERROR = 9113,
        ESC_DOCUMENT_UPLOAD_FAILURE = 9114,
        ESC_FAILURE = 9115,
        ESC_INVALID_SERVER_ADDRESS = 9116,
        ESCOI = 9117,
        ETransientError = 9118,
        EXAM_PROCESSING_ERROR = 9119,
        ExamorKeyCodeNotFound = 9120,
        EXCEPTION_ERROR_OCCURED_ON_GETITEM = 9121,
        FAILED_TO_OPEN_ATTACHMENT = 9122,
        FallbackToDefaultBrowser = 9123,
        FileError = 9124,
        FileNotFound = 9125,
        FPZ = 9126,
        GENERAL_CORE_DB_ERROR = 9127,
        GeneralXmlError = 9128,
        GetLogEntriesDirtyFailed = 9129,
        GIAGP = 9130,
        HostNotFound = 9131,
        ICD = 9132,
        ICOI = 9133,
        /// <summary>
        /// This member takes the value of ERROR_VALIDATION_INVALID_USERNAME_PASSWORD (9087) and
        /// does not have its own number. The two names compare equal, a switch cannot hold both,
        /// and ToString on 9087 may give either name. Renumbering the member it points at moves
        /// this one too.
        /// </summary>
        INCORRECT_LOGIN_DETAILS = ERROR_VALIDATION_INVALID_USERNAME_PASSWORD,
        InsertExamError = 9135,
        INTERNAL_SECURE_CLIENT_ERROR = 9136,
        InternalClientError = 9137,
        INVALID_ITEMID_OR_INVALID_ITEMVERSION_FOR_SIMULATION = 9138,
        INVALID_STRUCTURE_XML = 9139,
        INVALID_XML_INPUT_PLEASE_CONTACT_ADMITTASTER = 9140,
        /// <summary>
        /// InvalidConfigFile (9141) is separate from EC_INVALID_CONFIGURATION (9055) and
        /// ErrorReadingConfigXml (918).
        /// </summary>
        InvalidConfigFile = 9141,
        InvalidExamSessionId = 9142,
        InvalidKeycodePleaseCheckKeycodeWasTypedCorrectlyAndTryAgain = 9143,
        /// <summary>
        /// InvalidParam (9144) and InvalidParameter (9145) are different values, so a test for one
        /// does not catch the other.
        /// </summary>
        InvalidParam = 9144,
        InvalidParameter = 9145,
        InvalidXml = 9146,
        IOFD = 9147,
        ISI = 9148,
        ItemSpaceInfoQueryError = 9149,
        ItemVariableException = 9150,
        IVME = 9151,
        KAS = 9152,
        LDEI = 9153,
        LDSD = 9154,
        /// <summary>
        /// LocalError (9155) and LocalErrors (9160) differ by one letter and by value. Parsing or
        /// comparing by name must use the exact one.
        /// </summary>
        LocalError = 9155,
        LocalErrorCacheAdaptiveItemFailure = 9156,
        LocalErrorCacheItemContentEncryption = 9157,
        LocalErrorCannotLoadTests = 9158,
        LocalErrorPackageItemFile = 9159,
        LocalErrors = 9160,
        LocalExamStructureCorrupt = 9161,
        LocalStorageCorrupt = 9162,
        LocalTested = 9163,
        LWCI = 9164,
        MarkedExamStyleProfile = 9165,
        MarkLogEntriesAsNotDirtyFailed = 9166,
        MASTERKEYCODEINITFAILURE = 9167,
        METHOD_FAIL_ERROR = 9168,
        /// <summary>
        /// The five MISSING_SURPASS members take 9169 to 9173 in name order, so the NAVIGATION
        /// names come before the STRUCTURE ones.
        /// </summary>
        MISSING_SURPASS_NAVIGATION_XML_CURRENT_ITEM = 9169,
        MISSING_SURPASS_NAVIGATION_XML_CURRENT_SECTION = 9170,
        MISSING_SURPASS_NAVIGATION_XML_DATA = 9171,
        MISSING_SURPASS_STRUCTURE_XML_CURRENT_SECTION = 9172,
        MISSING_SURPASS_STRUCTURE_XML_EXAM_ID_FOR_ANSWER_SECTION = 9173,
        ModifyPausedTimingsFailure = 9174,
        NO_CONNECTION = 9175,
        NO_INTERNET_CONNECTION = 9176,
        NO_ITEM_TO_UNZIP = 9177,
        NO_NPIPEXISTS_FOR_UPLOAD_EXCEPTION = 9178,
        NO_PDF_FILE_FOUND = 9179,
        NoExamSpecifiedForLaunchException = 9180,
        NoInternetToValidateDoSSD = 9181,
        NOT_APPLICABLE = 9182,
        NWCD = 9183,
        NWCI = 9184,
        Offline = 9185,
        ORACLE_ERROR_CORE_DB = 9186,
        ParsingError = 9187,
        PDCF = 9188,
        PriorToItemDelivery = 9189,
        QUERY_ERROR = 9190,
        QUERY_INITIALIZATION_FAILED = 9191,
        QueryFailed = 9192,
        RegistryError = 9193,
        RemoteMethodInvocationFailed = 9194,
        REQUEST_TIMED_OUT = 9195,
        RequestFromAdminConsoleNotCompleted = 9196,
        ResumeKeyForCandidateNajor = 9197,
        SA_ERROR_UNEXPECTED_ERROR = 9198,
        SAVESYNCFAILEDID = 9199,
        SCOIT = 9200,
        SecureClientDefaultPresentationXMLParseError = 9201,
        SecureExamFileWasCorrupted = 9202,
        SEG = 9203,
        ServerSystemTimeNotConfiguredForTimer = 9204,
        SERVICE_UNAVAILABLE = 9205,
        /// <summary>
        /// SetExamContentDownloadFlagError (9206) and ErrorSettingContentDownloadFlag (823) do not
        /// compare equal.
        /// </summary>
        SetExamContentDownloadFlagError = 9206,
        SETTING_PERMITTED_PROCESSES_FAIL = 9207,
        SODCD = 9208,
        SQLITE_ERROR_CORE_DB = 9209,
        SQLiteQueryFailure = 9210,
        SQLStatementFailed = 9211,
        SSXF = 9212,
        StoreItemError = 9213,
        /// <summary>
        /// SUBMITEXAMFAILEDID, SUBMITEXAMLOCKPATHHIT and SUBMITEXAMTHREADFAILED are 9214 to 9216.
        /// They are separate from ErrorSubmittingExamCandidateViolation (9112).
        /// </summary>
        SUBMITEXAMFAILEDID = 9214,
        SUBMITEXAMLOCKPATHHIT = 9215,
        SUBMITEXAMTHREADFAILED = 9216,
        TCPSERVERFAILED = 9217,
        UnableToCheckIfExamInClientAlreadyExist = 9218,
        UnderlyingServiceError = 9219,
        UnexpectedCandidateResponse = 9220,
        UnexpectedErrorOccuredInDataBaseQueries = 9221,
        Unknown = 9222,
        UNKNOWN_ERROR = 9223,
        Unspecified = 9224,
        UpdateExamContentError = 9225,
        UPDATEEXAMRESPONSELOCALFILEFAILEDID = 9226,
        UPLOADEXAMRESPONSESFAILEDID = 9227,
        UpsertStructureXmlError = 9228,
        /// <summary>
        /// USBMemoryStickFullError (9229) and MemoryStickHasRemoved (914) are different values.
        /// </summary>
        USBMemoryStickFullError = 9229,
        ValidateExamCurrentStateFailure = 9230,
        VIEW_StaleData = 9231,
        WebServiceError = 9232,
        WebServiceFailed = 9233,
        wsFailure = 9234,
        /// <summary>
        /// The run ends here at 9235. A trailing comma after the last member is allowed, so
        /// appending a member needs no edit to this line.
        /// </summary>
        XmlParsingException = 9235,
    }
}
