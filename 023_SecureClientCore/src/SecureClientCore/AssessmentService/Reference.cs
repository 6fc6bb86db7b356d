namespace SecureClientCore.AssessmentService {
    using System.Diagnostics;
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System;
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9221.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://zalnolia.com/secureassess/")]
    public enum ELoggingLevel {
        
        /// <remarks/>
        Critical,
        
        /// <remarks/>
        Error,
        
        /// <remarks/>
        Warning,
        
        /// <remarks/>
        Info,
        
        /// <remarks/>
        Debug,
        
        /// <remarks/>
        MarkerExamSession,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9221.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://zalnolia.com/secureassess/")]
    public enum EErrorCodes {
        
        /// <remarks/>
        Success,
        
        /// <remarks/>
        UnknownError,
        
        /// <remarks/>
        UserValidationFailed,
        
        /// <remarks/>
        InvalidToken,
        
        /// <remarks/>
        DataDoesNotExist,
        
        /// <remarks/>
        CannotCreateData,
        
        /// <remarks/>
        ConnectionStringNotFoundInAppConfig,
        
        /// <remarks/>
        StringInputTooLong,
        
        /// <remarks/>
        DatabaseError,
        
        /// <remarks/>
        OperationFailed,
        
        /// <remarks/>
        IncorrectInput,
        
        /// <remarks/>
        NotImplementedYet,
        
        /// <remarks/>
        KeyDoesNotExistAppConfig,
        
        /// <remarks/>
        KeyHasNoValueAppConfig,
        
        /// <remarks/>
        KeyValueIsNotAnIntegerAppConfig,
        
        /// <remarks/>
        KeyHasNoValueClientConfig,
        
        /// <remarks/>
        WebException,
        
        /// <remarks/>
        UnableToObtainEncryptedItem,
        
        /// <remarks/>
        ItemFromCentralServerFailedCheckSum,
        
        /// <remarks/>
        ItemFromIBFailedCheckSum,
        
        /// <remarks/>
        TooFewSettingNodesInConfigFile,
        
        /// <remarks/>
        ItemBankError,
        
        /// <remarks/>
        ErrorExtractingMetadataFromItems,
        
        /// <remarks/>
        UnableToGenerateItemListForReport,
        
        /// <remarks/>
        UnableToGenerateMetadataForReport,
        
        /// <remarks/>
        UnableToRetrieveItemXml,
        
        /// <remarks/>
        UnableToRetrieveItemIDAttribute,
        
        /// <remarks/>
        MissingItemMetadataInReport,
        
        /// <remarks/>
        ProblemReturningItemDataFromIB,
        
        /// <remarks/>
        ErrorInItemBuilder,
        
        /// <remarks/>
        ErrorGettingExamDetails,
        
        /// <remarks/>
        ErrorDecryptingXmlForUploadResults,
        
        /// <remarks/>
        ExamInstanceIDInUploadedXmlIsNull,
        
        /// <remarks/>
        ExamInstanceIDInUploadedXmlIsLessThanOrEqualToZero,
        
        /// <remarks/>
        ErrorCallingStoredProcedure,
        
        /// <remarks/>
        UnableToGenerateKeycode,
        
        /// <remarks/>
        ErrorGettingQualificationsFromItemBank,
        
        /// <remarks/>
        ErrorEncryptingToken,
        
        /// <remarks/>
        ErrorDecryptingToken,
        
        /// <remarks/>
        InvalidFilePath,
        
        /// <remarks/>
        ErrorProcessingGeneratedItemList,
        
        /// <remarks/>
        InvalidProgramName,
        
        /// <remarks/>
        UpdatesFolderDoesNotExist,
        
        /// <remarks/>
        CallToUnimplementedMethodInExamDeliveryDummyClass,
        
        /// <remarks/>
        InvalidVersionSelection,
        
        /// <remarks/>
        DirectoryIsInaccessibleForDeletion,
        
        /// <remarks/>
        UnableToGenerateAnalysisReport,
        
        /// <remarks/>
        InvalidContactType,
        
        /// <remarks/>
        UnableToCreateRole,
        
        /// <remarks/>
        CannotFindSpecifiedCentre,
        
        /// <remarks/>
        UnableToRetrieveRoles,
        
        /// <remarks/>
        InsufficientPermissions,
        
        /// <remarks/>
        RoleDoesNotExist,
        
        /// <remarks/>
        UnableToRetrieveQualificationsForUser,
        
        /// <remarks/>
        UnableToRetrieveGrantableRoles,
        
        /// <remarks/>
        FilterConversionError,
        
        /// <remarks/>
        UnknownItemBankError,
        
        /// <remarks/>
        UnableToLogIntoItemBank,
        
        /// <remarks/>
        UnableToObtainExamsFromItemBank,
        
        /// <remarks/>
        NewUserMustHaveAtLeastOneRole,
        
        /// <remarks/>
        OneOrMoreQualificationsRequiredForOperation,
        
        /// <remarks/>
        InvalidStatusChange,
        
        /// <remarks/>
        RequestingUserDoesNotHaveQualification,
        
        /// <remarks/>
        UserCreatedButUnableToEmailDetails,
        
        /// <remarks/>
        ItemFromIB3IsNull,
        
        /// <remarks/>
        ItemFromIB3FailsChecksum,
        
        /// <remarks/>
        ItemFromIB3UnavailableDueToUpstreamError,
        
        /// <remarks/>
        DownLoadExamItemsCompleteFailure,
        
        /// <remarks/>
        DownLoadExamItemsPartialSuccess,
        
        /// <remarks/>
        UnableToUnpackExamItem,
        
        /// <remarks/>
        UnableToStoreExamItem,
        
        /// <remarks/>
        UnableToSendEmail,
        
        /// <remarks/>
        EmailAddressRequiredForNonBasePermission,
        
        /// <remarks/>
        UnableToDecodeLoggingLevel,
        
        /// <remarks/>
        IncorrectUserId,
        
        /// <remarks/>
        CannotCreateRetiredUser,
        
        /// <remarks/>
        UserBeingGivenARoleAtACentreToWhichTheyDoNotBelong,
        
        /// <remarks/>
        NeedQualificationToBeAbleToAssignIt,
        
        /// <remarks/>
        UnableToGrantRemoveRole,
        
        /// <remarks/>
        UsernameMustBeSupplied,
        
        /// <remarks/>
        ReportNotEmailed,
        
        /// <remarks/>
        CannotRemoveUserFromGlobal,
        
        /// <remarks/>
        UnableToBuildListOfNeededQualifications,
        
        /// <remarks/>
        CurrentFilterInputError,
        
        /// <remarks/>
        ParentFilterInputError,
        
        /// <remarks/>
        IncorrectExamState,
        
        /// <remarks/>
        StringInputIsNull,
        
        /// <remarks/>
        StringInputIsEmpty,
        
        /// <remarks/>
        InvalidReturnString,
        
        /// <remarks/>
        XmlInvalid,
        
        /// <remarks/>
        UnableToObtainErrorCode,
        
        /// <remarks/>
        ResultCouldNotBeObtained,
        
        /// <remarks/>
        ExamRequiresHumanMarkingError,
        
        /// <remarks/>
        UnableToObtainCentreIds,
        
        /// <remarks/>
        KeyCodeNotValid,
        
        /// <remarks/>
        AtLeastOneQualificationNeeded,
        
        /// <remarks/>
        NoCandidatesToImport,
        
        /// <remarks/>
        PasswordChangedButNoConfirmationEmail,
        
        /// <remarks/>
        UserNameOrPasswordNotValidated,
        
        /// <remarks/>
        UnableToPackExamItem,
        
        /// <remarks/>
        UnableToEncryptExamItem,
        
        /// <remarks/>
        UnableToMoveExamItemComponents,
        
        /// <remarks/>
        UnableToDeleteUnencyptedExamItemComponents,
        
        /// <remarks/>
        BadlyFormattedURLsuppliedInProxyDetails,
        
        /// <remarks/>
        BadlyFormattedPortSuppliedInProxyDetails,
        
        /// <remarks/>
        BadlyFormattedUserNameSuppliedInProxyDetails,
        
        /// <remarks/>
        BadlyFormattedPasswordSuppliedInProxyDetails,
        
        /// <remarks/>
        UnableToGenerateHtmlContentForItem,
        
        /// <remarks/>
        StateChangeError,
        
        /// <remarks/>
        FileNotFound,
        
        /// <remarks/>
        LoginRejectedSystemFailedSelfTests,
        
        /// <remarks/>
        KeycodeRejected_ExamCompleteOrVoided,
        
        /// <remarks/>
        KeycodeRejected_ExamLockedAwaitingExamWindow,
        
        /// <remarks/>
        KeycodeRejected_ExamIsOffline,
        
        /// <remarks/>
        KeycodeRejected_ExamIsCurrentlyInUse,
        
        /// <remarks/>
        UnableToAddTokenToDataBase,
        
        /// <remarks/>
        PrintingPreparationError,
        
        /// <remarks/>
        ExamVersionsDoNotHaveCommonVersion,
        
        /// <remarks/>
        ErrorValidatingUsersForExamModifyValidation,
        
        /// <remarks/>
        KeyValueIsNotADoubleAppConfig,
        
        /// <remarks/>
        RequestForItemMetaDataFailed_ItemsReturnedNotSameAsRequested,
        
        /// <remarks/>
        RequestForItemMetaDataFailed_MetaInfoMissingOnOneOrMoreItems,
        
        /// <remarks/>
        ResultsFailedToRelease,
        
        /// <remarks/>
        ExamsFailedToBeRemarked,
        
        /// <remarks/>
        TooManyCandidatesInCsv,
        
        /// <remarks/>
        AtLeastOneCandidateMustBeSelected,
        
        /// <remarks/>
        UnableToCreateOpenAssessUser,
        
        /// <remarks/>
        UnableToValidateOpenAssessUser,
        
        /// <remarks/>
        UnableToValidateOpenAssessCreatorUser,
        
        /// <remarks/>
        NoQualificationsAvailableAtOpenAssessCentre,
        
        /// <remarks/>
        UnableToCreateOpenAssessUserXml,
        
        /// <remarks/>
        UnableToScheduleExamForOpenAssessUser,
        
        /// <remarks/>
        UnableToObtainExamInstanceStatus,
        
        /// <remarks/>
        NoExamsAvailable,
        
        /// <remarks/>
        UnableToConnectToTheItemBank,
        
        /// <remarks/>
        CentreOnStop,
        
        /// <remarks/>
        InvalidCentreCode,
        
        /// <remarks/>
        InvalidCACode,
        
        /// <remarks/>
        CACodeNotOffered,
        
        /// <remarks/>
        UnknownExternalError,
        
        /// <remarks/>
        ClientIPConflict,
        
        /// <remarks/>
        HashDoesNotMatchInput,
        
        /// <remarks/>
        InvalidDateFormat,
        
        /// <remarks/>
        InvalidQualification,
        
        /// <remarks/>
        InvalidCentre,
        
        /// <remarks/>
        InvalidQualificationForCentre,
        
        /// <remarks/>
        invalidExamReference,
        
        /// <remarks/>
        invalidCandidateReferenceForCohortAndQualification,
        
        /// <remarks/>
        NoVersionAvailAbleforMatchedUser,
        
        /// <remarks/>
        InvalidExtraTime,
        
        /// <remarks/>
        invalidPageNumber,
        
        /// <remarks/>
        invalidCentreOrExam,
        
        /// <remarks/>
        candidateAlreadyRegistered,
        
        /// <remarks/>
        candidateNotAllowedForResit,
        
        /// <remarks/>
        pinNumberLength,
        
        /// <remarks/>
        invalidItemResponseLevel,
        
        /// <remarks/>
        invalidExamDate,
        
        /// <remarks/>
        invalidExamTime,
        
        /// <remarks/>
        centreNotSetOffline,
        
        /// <remarks/>
        InvalidIntegerEthnicOriginCode,
        
        /// <remarks/>
        examNotSetOffline,
        
        /// <remarks/>
        UnableToDownloadContentPackage,
        
        /// <remarks/>
        AssessmentXmlIsInvalid,
        
        /// <remarks/>
        UnableToDownloadContentPackageAsContentIsNotReady,
        
        /// <remarks/>
        UnableToFindItemForContentPackage,
        
        /// <remarks/>
        UnableToCreateContentPackage,
        
        /// <remarks/>
        BadlyFormedPsychometricReference,
        
        /// <remarks/>
        CandidateSelfSchedulingNotEnabled,
        
        /// <remarks/>
        UnableToValidateExistingCandidateDetailsForSelfScheduling,
        
        /// <remarks/>
        UnableToValidateCandidateSelfScheduleCreatorUser,
        
        /// <remarks/>
        UnableToScheduleExamForCandidateSelfScheduleUser,
        
        /// <remarks/>
        UnableToRetrieveCentreDataForExamInstanceId,
        
        /// <remarks/>
        InvalidUserID,
        
        /// <remarks/>
        QualificationReferenceMissing,
        
        /// <remarks/>
        TimeOut,
        
        /// <remarks/>
        CentreCodeAlreadyExists,
        
        /// <remarks/>
        UnableToValidateXmlAgainstSchema,
        
        /// <remarks/>
        InvalidXmlFormat,
        
        /// <remarks/>
        ExceededAllowedNodeLimitForMethod,
        
        /// <remarks/>
        CentreRefDoesNotExist,
        
        /// <remarks/>
        QualificationRefDoesNotExist,
        
        /// <remarks/>
        CentreQualificationAssociationDoesNotExist,
        
        /// <remarks/>
        CentreQualificationAssociationAlreadyExists,
        
        /// <remarks/>
        CandidateReferenceDoesNotExist,
        
        /// <remarks/>
        CandidateIdDoesNotExist,
        
        /// <remarks/>
        QualAndExamRefCombinationDoesNotExist,
        
        /// <remarks/>
        CandidateNotScheduledForExam,
        
        /// <remarks/>
        InvalidTimeFormat,
        
        /// <remarks/>
        ExamDatesNotWithinAvailableWindow,
        
        /// <remarks/>
        ExamTimesNotWithinAvailableWindow,
        
        /// <remarks/>
        ExamNotAvailableOffline,
        
        /// <remarks/>
        ExamNotAvailableOnline,
        
        /// <remarks/>
        ExamNotLive,
        
        /// <remarks/>
        NoInvigilatedExamVersionForAttemptPinSet,
        
        /// <remarks/>
        CandidateNotRegisteredWithQualification,
        
        /// <remarks/>
        CandidateNotRegisteredAtCentre,
        
        /// <remarks/>
        CandidateSatExamWithinResitTime,
        
        /// <remarks/>
        NoExamVersionAvailableForCandidates,
        
        /// <remarks/>
        ExamDatesInvalid,
        
        /// <remarks/>
        CandidateAlreadyScheduledForExam,
        
        /// <remarks/>
        ExamsAlreadyDownloaded,
        
        /// <remarks/>
        NoExamVersionAvailableForCandidate,
        
        /// <remarks/>
        CandidateIdOrRefMustBeProvided,
        
        /// <remarks/>
        CandidateQualificationAssociationDoesNotExist,
        
        /// <remarks/>
        CandidateCentreAssociationDoesNotExist,
        
        /// <remarks/>
        CandidateCentreAssociationAlreadyExists,
        
        /// <remarks/>
        CandidateQualificationAssociationAlreadyExists,
        
        /// <remarks/>
        OpenAssessQualificationOrExamReferencesError,
        
        /// <remarks/>
        XmlErrorForExceptionHandling,
        
        /// <remarks/>
        LocalConnectionProblem,
        
        /// <remarks/>
        UserAccountExpired,
        
        /// <remarks/>
        CandidateUlnDoesNotExist,
        
        /// <remarks/>
        ErrorCheckingQualificationAndCentre,
        
        /// <remarks/>
        ErrorGettingQualLevel,
        
        /// <remarks/>
        AuditDatabaseError,
        
        /// <remarks/>
        UnknownKeyCodeForSetExportedStatusForExamSessions,
        
        /// <remarks/>
        InvalidWarehouseState,
        
        /// <remarks/>
        ErrorMovingState,
        
        /// <remarks/>
        AssessmentIsNotValid,
        
        /// <remarks/>
        FailedSchemaValidation,
        
        /// <remarks/>
        ErrorGettingQualificationReferencesFromXml,
        
        /// <remarks/>
        ErrorGettingCentreReferencesFromXml,
        
        /// <remarks/>
        ErrorCheckingQualificationPermissions,
        
        /// <remarks/>
        ErrorCheckingCentrePermissions,
        
        /// <remarks/>
        ErrorSchedulingExam,
        
        /// <remarks/>
        UnknownPackageType,
        
        /// <remarks/>
        UnableToFindAssessmentDeliveyFiles,
        
        /// <remarks/>
        NegativeNewStateNotYetImplemented,
        
        /// <remarks/>
        ErrorAddingMarkSchemeDocToDB,
        
        /// <remarks/>
        UnableToCreatePackage,
        
        /// <remarks/>
        UnableToGetItemForPackage,
        
        /// <remarks/>
        UnableToUnpackZipFile,
        
        /// <remarks/>
        ErrorWhenGettingExamContent,
        
        /// <remarks/>
        ProblemBuildingUserIDListFromXml,
        
        /// <remarks/>
        UsernameAlreadyExists,
        
        /// <remarks/>
        CandidateReferenceAlreadyExists,
        
        /// <remarks/>
        ULNAlreadyExists,
        
        /// <remarks/>
        MarkSchemeDocumentTypeInvalid,
        
        /// <remarks/>
        MarkSchemeDocumentError,
        
        /// <remarks/>
        CannotEditALockedExam,
        
        /// <remarks/>
        ExamDoesNotExist,
        
        /// <remarks/>
        RUI_QualificationDoesNotExist,
        
        /// <remarks/>
        RUI_CentreReferenceDoesNotExist,
        
        /// <remarks/>
        RUI_RoleIDDoesNotExistOrIsNotAvailableAtCentrelevel,
        
        /// <remarks/>
        RUI_UserDoesNotHavePermissionToAssignRole,
        
        /// <remarks/>
        RUI_UserDoesNotHavePermissionToAssignUserToCentre,
        
        /// <remarks/>
        RUI_UserDoesNotHavePermissionToAssignQualification,
        
        /// <remarks/>
        RUI_HashedPasswordsAreNotSupportedInThisInstanceOfSecureAssess,
        
        /// <remarks/>
        RUI_InputXMLisNotValidAgainstTheSchema,
        
        /// <remarks/>
        RUI_GlobalCentreIsNotSupported,
        
        /// <remarks/>
        RUI_InvalidClientAuthentication,
        
        /// <remarks/>
        RUI_TheSpecifiedUsernameDoesNotExist,
        
        /// <remarks/>
        RUI_InvalidExpiryDate,
        
        /// <remarks/>
        RUI_InvalidForenameSupplied,
        
        /// <remarks/>
        RUI_InvalidSurnameSupplied,
        
        /// <remarks/>
        RUI_InvalidDateOfBirth,
        
        /// <remarks/>
        RUI_InvalidGenderSupplied,
        
        /// <remarks/>
        RUI_InvalidAddressLine1Supplied,
        
        /// <remarks/>
        RUI_CountryNotFoundInLookupTable,
        
        /// <remarks/>
        RUI_NoQualificationsSpecifiedForNewUser,
        
        /// <remarks/>
        RUI_NoCentresSpecifiedForNewUser,
        
        /// <remarks/>
        RUI_UserCentreAndRoleAlreadyExists,
        
        /// <remarks/>
        IntegrationInputExceedsMaximumLoadIndex,
        
        /// <remarks/>
        ExamSessionNotSubmitted,
        
        /// <remarks/>
        HumanMarkingAlreadyCompleted,
        
        /// <remarks/>
        ExamSessionDoesNotExist,
        
        /// <remarks/>
        UserDoesntExist,
        
        /// <remarks/>
        ExamNotHumanMarkingComplete,
        
        /// <remarks/>
        ExamNotInAwaitingMarkingState,
        
        /// <remarks/>
        ExamAlreadySubmitted,
        
        /// <remarks/>
        CandidateCouldNotBeValidated,
        
        /// <remarks/>
        KeyCodeDoesNotExist,
        
        /// <remarks/>
        ExamIsNotAtMarkScript,
        
        /// <remarks/>
        DeleteCentreHasExams,
        
        /// <remarks/>
        DeleteUserIsScheduler,
        
        /// <remarks/>
        DeleteUserHasExams,
        
        /// <remarks/>
        MissingKeycodeInResponseImport,
        
        /// <remarks/>
        IncorrectNumberOfItemsOnLine,
        
        /// <remarks/>
        MissingKeycode,
        
        /// <remarks/>
        MissingQuestionNumber,
        
        /// <remarks/>
        InvalidQuestionNumber,
        
        /// <remarks/>
        NonConsecutiveQuestionNumbers,
        
        /// <remarks/>
        InvalidKeycode,
        
        /// <remarks/>
        InsufficientPermissionsForQualificationAndCentre,
        
        /// <remarks/>
        ExamInIncorrectState,
        
        /// <remarks/>
        IncorrectNumberOfItemsInImport,
        
        /// <remarks/>
        UnsupportedType,
        
        /// <remarks/>
        MoreThanOneMCQ,
        
        /// <remarks/>
        NoMultipleChoice,
        
        /// <remarks/>
        FailedToLoadPageXml,
        
        /// <remarks/>
        AnswerOptionDoesNotMatch,
        
        /// <remarks/>
        MoreThanOneCorrectAnswerInMCQ,
        
        /// <remarks/>
        MissingMark,
        
        /// <remarks/>
        InvalidMark,
        
        /// <remarks/>
        MarkGreaterThanTotalMark,
        
        /// <remarks/>
        NoImportDataFound,
        
        /// <remarks/>
        ExamNotSetToBeManuallyUploaded,
        
        /// <remarks/>
        ExamSetToBeManuallyUploaded,
        
        /// <remarks/>
        PDFVersionOfReportNotAvailable,
        
        /// <remarks/>
        CannotSetQualificationsExternally,
        
        /// <remarks/>
        ExamNotInLocalScanRemovedTable,
        
        /// <remarks/>
        ExamIDKeycodeAndVersionDoNotMatch,
        
        /// <remarks/>
        ScheduledExamIsLocked,
        
        /// <remarks/>
        ScheduledExamHasMultipleExamSessions,
        
        /// <remarks/>
        KeycodeRejected_ExamStartedOnDifferentDeliveryPlatform,
        
        /// <remarks/>
        TooManySelectedItems,
        
        /// <remarks/>
        CompletionDateWrongFormat,
        
        /// <remarks/>
        NotEnoughSelectedItems,
        
        /// <remarks/>
        DangerousHtmlSymbolsDetected,
        
        /// <remarks/>
        DuplicateQuestionNumbers,
        
        /// <remarks/>
        WrongDeliveryPlatform,
        
        /// <remarks/>
        KeycodeRejected_HtmlExamStartedOnFlashPlatform,
        
        /// <remarks/>
        UnableToAuthenticateDevice,
        
        /// <remarks/>
        WarehouseExamSessionIdDoesNotExist,
        
        /// <remarks/>
        CandidateIsNotScheduledForAnExam,
        
        /// <remarks/>
        DuplicateCandidate,
        
        /// <remarks/>
        WarehouseExamSessionInIncorrectState,
        
        /// <remarks/>
        LanguagesSectionDoesNotExistInClientSettings,
        
        /// <remarks/>
        NoLanguageNodeFoundInLanguagesSectionInClientSettings,
        
        /// <remarks/>
        LanguageCodeDoesNotExist,
        
        /// <remarks/>
        InvalidTokenForExamInstance,
        
        /// <remarks/>
        UnableToAddTokenForExamInstanceToDataBase,
        
        /// <remarks/>
        LocalScanDisabled,
        
        /// <remarks/>
        LocalScanExamSessionNotFound,
        
        /// <remarks/>
        ExamSessionNotAtLocalScanState,
        
        /// <remarks/>
        LocalScanExamSessionNotSetToExportPending,
        
        /// <remarks/>
        LocalScanExamSessionAlreadySetToExportPending,
        
        /// <remarks/>
        LocalScanExamSessionNotSetToReadyForPrint,
        
        /// <remarks/>
        InvalidExamDeliveryMechanism,
        
        /// <remarks/>
        PaperResponseUploadDisabled,
        
        /// <remarks/>
        InvalidFormatForLocalScanImageXml,
        
        /// <remarks/>
        KeyValueIsNotATimeSpanAppConfig,
        
        /// <remarks/>
        NewDurationIsTooSmall,
        
        /// <remarks/>
        DurationExceededExamValidWindow,
        
        /// <remarks/>
        UploadFileSizeExceeded,
        
        /// <remarks/>
        UserAssociationsNotEnabled,
        
        /// <remarks/>
        UserAssociationsSelectionInvalid,
        
        /// <remarks/>
        UserAssociationsBreaksRules,
        
        /// <remarks/>
        InvalidNewPassword,
        
        /// <remarks/>
        CannotSetSamePassword,
        
        /// <remarks/>
        ExamDoesntHaveItemsWithFeedback,
        
        /// <remarks/>
        FeedbackCommentIsEmpty,
        
        /// <remarks/>
        FeedbackCommentIsTooLong,
        
        /// <remarks/>
        FeedbackCommentIsTooShort,
        
        /// <remarks/>
        DocumentDoesNotExist,
        
        /// <remarks/>
        ChangingCentreFailed,
        
        /// <remarks/>
        ChangingWarehousedCentreFailed,
        
        /// <remarks/>
        ExamWasAlreadyWarehousedChangeCentreFailed,
        
        /// <remarks/>
        InsufficientPermissionsForNewCentre,
        
        /// <remarks/>
        InsufficientPermissionsForExamUserAssociations,
        
        /// <remarks/>
        IvalidNoOfColumnsInCSV,
        
        /// <remarks/>
        IvalidValuesInCSV,
        
        /// <remarks/>
        TooFewCandidatesInCsv,
        
        /// <remarks/>
        CandidateCentreAndQualificationAssociationAlreadyExists,
        
        /// <remarks/>
        ExamAndVersionCombinationDoesNotExist,
        
        /// <remarks/>
        ExamAndVersionCombinationDoesNotExistForCandidateVersions,
        
        /// <remarks/>
        ExamAndVersionCombinationDoesNotExistForCandidateSelectedVersion,
        
        /// <remarks/>
        ExamInProgress,
        
        /// <remarks/>
        CannotResitExamYet,
        
        /// <remarks/>
        InvalideValue,
        
        /// <remarks/>
        CannotScheduleCandidateForExam_AccountRetired,
        
        /// <remarks/>
        CannotScheduleCandidateForExam_AccountExpired,
        
        /// <remarks/>
        UnsupportedFileType,
        
        /// <remarks/>
        CandidateHasAlreadyPassedExam,
        
        /// <remarks/>
        CandidateHasReachedMaximumNumberOfResits,
        
        /// <remarks/>
        UnabletoObtainStyleProfileInfo,
        
        /// <remarks/>
        DuplicateDemographicName,
        
        /// <remarks/>
        UnableToRetrieveDemographics,
        
        /// <remarks/>
        UnableToRetrieveCompleteResult,
        
        /// <remarks/>
        FailedToCompileCustomScoreReport,
        
        /// <remarks/>
        UnableToGetScoreReportForHumanMarkedExam,
        
        /// <remarks/>
        UnableToMapUserMarkToScaleScore,
        
        /// <remarks/>
        NoStudentsRegisteredForQualification,
        
        /// <remarks/>
        ExamsAreNotAllowedToBeScheduledOverMultipleDays,
        
        /// <remarks/>
        SchedulingRequiresPurchaseOrderNumber,
        
        /// <remarks/>
        TheStartOrEndDatesAreNotWithinMaximumAdvanceSchedule,
        
        /// <remarks/>
        ExamVersionDatesNotWithinAvailableWindow,
        
        /// <remarks/>
        TagTypeOrTagValueAlreadyExist,
        
        /// <remarks/>
        IncorrectNumericRestriction,
        
        /// <remarks/>
        ValueNotFitIntoNumericRestriction,
        
        /// <remarks/>
        AssigningMultipleTagsIsNotAllowed,
        
        /// <remarks/>
        ErrorSavingSectionSelectorViewingTime,
        
        /// <remarks/>
        RequiredElementNotFound,
        
        /// <remarks/>
        XmlPathInvalid,
        
        /// <remarks/>
        InvalidVoidReasonOnStatusChange,
        
        /// <remarks/>
        ErrorGettingExternallyOptimisedAssessmentIdsFromItemBank,
        
        /// <remarks/>
        ErrorReturnedFromExternalOptimiser,
        
        /// <remarks/>
        PaperPlusSynchronizationFault,
        
        /// <remarks/>
        OfflineInProgressExamCannotBeChangedToOnline,
        
        /// <remarks/>
        OnlineExamCannotBeChangedToOffline,
        
        /// <remarks/>
        ExternalAdaptiveGetItemPoolError,
        
        /// <remarks/>
        Malpractice,
        
        /// <remarks/>
        ShowToCentreError,
        
        /// <remarks/>
        CandidateReviewCannotBeMarkedExternallyOrExportToSecureMarker,
        
        /// <remarks/>
        FileIsInaccessibleForDeletion,
        
        /// <remarks/>
        FailedToLocateDocumentStoreFolder,
        
        /// <remarks/>
        ExternalAdaptiveTestFormDataError,
        
        /// <remarks/>
        UnableToObtainTestFormContentFromIB,
        
        /// <remarks/>
        MarkSchemeFileIsInaccessibleForDeletion,
        
        /// <remarks/>
        KeycodeRejected_ExamInRequiredCheckInState,
        
        /// <remarks/>
        CheckExamsStateError,
        
        /// <remarks/>
        TestSessionFileCanNotBeRead,
        
        /// <remarks/>
        TestSessionFileNotFound,
        
        /// <remarks/>
        ScannedResponsesItemIsNotSupportedOrDoesNotExist,
        
        /// <remarks/>
        ScannedResponsesIsWholeScriptMarkingOnNotSet,
        
        /// <remarks/>
        ScannedResponsesIncorrectCompletionDate,
        
        /// <remarks/>
        ErrorReadingConfigs,
        
        /// <remarks/>
        UnableToStoreExamItemIntoBlobStorage,
        
        /// <remarks/>
        LanguageIsInvalidForAssessment,
        
        /// <remarks/>
        SecureClientHandshakeFailed,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9221.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://zalnolia.com/secureassess/")]
    public enum EResponseType {
        
        /// <remarks/>
        DefaultMode,
        
        /// <remarks/>
        Submit,
        
        /// <remarks/>
        Normal,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.9221.0")]
    public delegate void PingCompletedEventHandler(object sender, PingCompletedEventArgs e);
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.9221.0")]
    public delegate void GetExamScriptCompletedEventHandler(object sender, GetExamScriptCompletedEventArgs e);
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.9221.0")]
    public delegate void SetExamUserNavigationAndItemResponsesCompletedEventHandler(object sender, SetExamUserNavigationAndItemResponsesCompletedEventArgs e);
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.9221.0")]
    public delegate void GetSystemTimeCompletedEventHandler(object sender, GetSystemTimeCompletedEventArgs e);
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.9221.0")]
    public delegate void GetGAMeasurementIDFromConfigurationCompletedEventHandler(object sender, GetGAMeasurementIDFromConfigurationCompletedEventArgs e);
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.9221.0")]
    public delegate void LogMessageCompletedEventHandler(object sender, LogMessageCompletedEventArgs e);
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.9221.0")]
    public delegate void SubmitExamForHtmlCompletedEventHandler(object sender, SubmitExamForHtmlCompletedEventArgs e);
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.9221.0")]
    public delegate void SubmitExamCompletedEventHandler(object sender, SubmitExamCompletedEventArgs e);
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.9221.0")]
    public delegate void GetSectionPercentageCompletedEventHandler(object sender, GetSectionPercentageCompletedEventArgs e);
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.9221.0")]
    public delegate void GetResultForExamInstanceCompletedEventHandler(object sender, GetResultForExamInstanceCompletedEventArgs e);
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.9221.0")]
    public delegate void GetAvailableLanguagesCompletedEventHandler(object sender, GetAvailableLanguagesCompletedEventArgs e);
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.9221.0")]
    public delegate void GetItemLanguageVersionsCompletedEventHandler(object sender, GetItemLanguageVersionsCompletedEventArgs e);
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.9221.0")]
    public delegate void GetAliasTermsForExamCompletedEventHandler(object sender, GetAliasTermsForExamCompletedEventArgs e);
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.9221.0")]
    public delegate void InitialiseAliasTermsCompletedEventHandler(object sender, InitialiseAliasTermsCompletedEventArgs e);
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.9221.0")]
    public delegate void GetItemResultCompletedEventHandler(object sender, GetItemResultCompletedEventArgs e);
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.9221.0")]
    public delegate void GetStyleProfileByIDCompletedEventHandler(object sender, GetStyleProfileByIDCompletedEventArgs e);
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.9221.0")]
    public delegate void GetExamInstanceStatusCompletedEventHandler(object sender, GetExamInstanceStatusCompletedEventArgs e);
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.9221.0")]
    public delegate void MarkExamForQualityReviewCompletedEventHandler(object sender, MarkExamForQualityReviewCompletedEventArgs e);
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.9221.0")]
    public delegate void GetExamScriptForSecureClientCompletedEventHandler(object sender, GetExamScriptForSecureClientCompletedEventArgs e);
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.9221.0")]
    public delegate void GetExamScriptForSecureClient_v2CompletedEventHandler(object sender, GetExamScriptForSecureClient_v2CompletedEventArgs e);
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.9221.0")]
    public delegate void SetExamUserNavigationAndItemResponsesForSecureClientResilianceCompletedEventHandler(object sender, SetExamUserNavigationAndItemResponsesForSecureClientResilianceCompletedEventArgs e);
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.9221.0")]
    public delegate void SetExamUserNavigationAndItemResponsesForSecureClientResiliance_v2CompletedEventHandler(object sender, SetExamUserNavigationAndItemResponsesForSecureClientResiliance_v2CompletedEventArgs e);
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.9221.0")]
    public delegate void SetExamUserNavigationAndItemResponsesForSecureClientAdminCompletedEventHandler(object sender, SetExamUserNavigationAndItemResponsesForSecureClientAdminCompletedEventArgs e);
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.9221.0")]
    public delegate void SetExamUserNavigationAndItemResponsesForSecureClientAdminHTMLCompletedEventHandler(object sender, SetExamUserNavigationAndItemResponsesForSecureClientAdminHTMLCompletedEventArgs e);
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.9221.0")]
    public delegate void GetTokenFromSessionCompletedEventHandler(object sender, GetTokenFromSessionCompletedEventArgs e);
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.9221.0")]
    public delegate void SetExamStatusInProgressForSecureClientCompletedEventHandler(object sender, SetExamStatusInProgressForSecureClientCompletedEventArgs e);
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.9221.0")]
    public delegate void SetExamStatusInProgressForSecureClientHTMLCompletedEventHandler(object sender, SetExamStatusInProgressForSecureClientHTMLCompletedEventArgs e);
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.9221.0")]
    public delegate void GetAllPermissionsForTokenCompletedEventHandler(object sender, GetAllPermissionsForTokenCompletedEventArgs e);
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.9221.0")]
    public delegate void GetFileAttachItemsDataCompletedEventHandler(object sender, GetFileAttachItemsDataCompletedEventArgs e);
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.9221.0")]
    public delegate void ResetQualityReviewExamCompletedEventHandler(object sender, ResetQualityReviewExamCompletedEventArgs e);
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.9221.0")]
    public delegate void GetExamSummaryFeedbackResultForExamInstanceCompletedEventHandler(object sender, GetExamSummaryFeedbackResultForExamInstanceCompletedEventArgs e);
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.9221.0")]
    public delegate void GetSectionSummaryFeedbackResultForExamInstanceCompletedEventHandler(object sender, GetSectionSummaryFeedbackResultForExamInstanceCompletedEventArgs e);
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.9221.0")]
    public delegate void RenameDocumentCompletedEventHandler(object sender, RenameDocumentCompletedEventArgs e);
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.9221.0")]
    public delegate void GetNextItemCompletedEventHandler(object sender, GetNextItemCompletedEventArgs e);
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.9221.0")]
    public delegate void GetDocumentListForItemCompletedEventHandler(object sender, GetDocumentListForItemCompletedEventArgs e);
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.9221.0")]
    public delegate void GetDocumentListForItemHtmlCompletedEventHandler(object sender, GetDocumentListForItemHtmlCompletedEventArgs e);
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.9221.0")]
    public delegate void GetExamItemsExtraInfoForSecureClientCompletedEventHandler(object sender, GetExamItemsExtraInfoForSecureClientCompletedEventArgs e);
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.9221.0")]
    public delegate void GetNextItemForBranchingSectionCompletedEventHandler(object sender, GetNextItemForBranchingSectionCompletedEventArgs e);
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.9221.0")]
    public delegate void GetExamInstanceStatusFromKeycodeCompletedEventHandler(object sender, GetExamInstanceStatusFromKeycodeCompletedEventArgs e);
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.9221.0")]
    public delegate void GetUserDetailCompletedEventHandler(object sender, GetUserDetailCompletedEventArgs e);
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.9221.0")]
    public delegate void GetTestScoringDetailsCompletedEventHandler(object sender, GetTestScoringDetailsCompletedEventArgs e);
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.9221.0")]
    public delegate void GetItemResponseCompletedEventHandler(object sender, GetItemResponseCompletedEventArgs e);
}
