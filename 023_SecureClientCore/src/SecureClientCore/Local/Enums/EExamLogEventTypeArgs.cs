namespace SecureClientCore.Local.Enums
{
    /// <summary>
    /// Values are explicit and not contiguous: 25 to 98 and 163 are unused. New members need
    /// a chosen free number, and renumbering changes the meaning of any integer already stored or
    /// sent.
    /// </summary>
    public enum EExamLogEventTypeArgs
    {
        /// <summary>
        /// Unknown is 0, so default(EExamLogEventTypeArgs) reads as Unknown.
        /// </summary>
        Unknown = 0,
        /// <summary>
        /// No event to log: the interaction logs skip it, so it is never stored.
        /// </summary>
        None = -1,
        MCQ_QuestionType = 10,
        GapFill_QuestionType = 11,
        /// <summary>
        /// Interaction types the delivered item reports (read as numbers from its XML), placed
        /// beside the question types and clear of EIgnoreQuestionTypes (1, 2, 4, 20).
        /// </summary>
        SimSeek = 12,
        PressButton = 13,
        EndItem = 14,
        Callback = 15,
        CallbackRetry = 16,
        ClientEval = 17,
        Unload = 18,
        CubeSimSeek = 19,
        CubeCallback = 21,
        FlashCall = 22,
        FlashTrack = 23,
        StartPlayerCallbackMismatch = 24,
        Misc_QuestionType = 99,
        ButtonClicked = 100,
        DialogBoxOpened = 101,
        DialogBoxClosed = 102,
        ToolOpened = 103,
        ToolClosed = 104,
        SubmittedEvent = 105,
        PUV = 106,
        CommandLineKeyCodeEvent = 107,
        ValidateKeyCodeEvent = 108,
        ExamScriptDownloadedEvent = 109,
        AllItemsAndToolsDownloaded = 110,
        EnterPinEvent = 111,
        DirtyDataSubmitted = 112,
        ResilienceMode = 113,
        StrikeThrough = 114,
        RemoveStrikeThrough = 115,
        SectionSelectorOpened = 116,
        SectionSelectorClosed = 117,
        SectionSelectorSectionWasSelected = 118,
        SectionSelectorTimeExpired = 119,
        ExternalTool = 120,
        ExternalToolOpenedByUser = 121,
        ExternalToolClosedByUser = 122,
        ExternalToolClosedBySystem = 123,
        SectionStart = 124,
        SectionEnd = 125,
        ScheduledBreakStarted = 126,
        ScheduledBreakEnded = 127,
        ScheduledBreakExpired = 128,
        UnScheduledBreakStarted = 129,
        UnScheduledBreakEnded = 130,
        UnScheduledBreakExpired = 131,
        ResumeCodeSuccess = 132,
        ResumeCodeFailure = 133,
        Security = 134,
        Closing = 135,
        Power = 136,
        UnexpectedProcessStarted = 137,
        UnexpectedProcessStopped = 138,
        ExpectedProcessStarted = 139,
        ExpectedProcessStopped = 140,
        VirtualDesktopMode = 141,
        NonVirtualDesktopMode = 142,
        DirtyDataSubmissionFailure = 143,
        /// <summary>
        /// Events the client itself logs.
        /// </summary>
        ErrorEvent = 144,
        InformationMessage = 145,
        SystemEvent = 146,
        ExamComplete = 147,
        Detail = 148,
        ErrorMessage = 149,
        Info = 150,
        Warning = 151,
        SuccessSubmissionSecureClient = 152,
        CandidateUIEvent = 153,
        SystemMessage = 154,
        ProctorWarning = 155,
        Application = 156,
        TOOL = 157,
        EELET_SIMULATION = 158,
        LAUNCHED_PLAYER_OPENED = 159,
        LAUNCHED_PLAYER_WINDOW_CLOSED = 160,
        STANDARD_CALCULATOR_OPENED = 161,
        STANDARD_CALCULATOR_CLOSED = 162,
        ScreenCapturingEnabled = 164,
    }
}
