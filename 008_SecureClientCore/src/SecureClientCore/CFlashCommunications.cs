/*
 * Dispatches named requests from the page layer to the client's communications objects.
 * HandleRequest matches the request name against a fixed set of strings, reads typed arguments
 * from the request by name and forwards them either to the general communications object or to the
 * admin one. A few cases also read or change the keycode state held in the command-line arguments.
 * Unknown names are logged as warnings and otherwise ignored. Any exception raised during dispatch
 * is logged and turned into an error return, built by the helper methods and handed back through
 * the general communications object.
 */
using SecureClientCore.Enums;
using SecureClientCore.Logging;
using SecureClientCore.Utility;
using SecureClientCore.Model;
using SecureClientCore.Data;
using System;
using SecureClientCore.Json;
using Surpass.Common.Windows.UnmanagedDlls;
using SecureClientCore.CommandLineArgs;

namespace SecureClientCore
{
    /// <summary>
    /// CFlashCommunications class.
    /// </summary>
    /// <remarks>
    /// Object instance of this class receives the flash request to handle.
    /// Based upon the type of flash request method corresponding to it in the SecureClient class is called.  
    /// </remarks>
    public class CFlashCommunications
    {
        #region "Private Members"

        /// <summary>
        /// Member variable of ICommunications.
        /// </summary>
        private readonly ICommunications m_communications;

        /// <summary>
        /// Member variable of IAdminCommunications.
        /// </summary>
        private readonly IAdminCommunications m_adminCommunications;

        /// <summary>
        /// Member variable of IHelperMethods.
        /// </summary>
        protected readonly IHelperMethods m_helperMethods;

        /// <summary>
        /// Member variable of ICommandLineArgs.
        /// </summary>
        private readonly SecureClientCore.CommandLineArgs.ICommandLineArgs m_commandLineArgs;

        #endregion


        #region "Constructor"

        /// <summary>
        /// Stores the three collaborators exactly as passed, with no null checks. The helper
        /// methods are not injected but built here, and within this class they are used only by
        /// HandleRequest's catch blocks to shape error returns.
        /// </summary>
        public CFlashCommunications(ICommunications aCommunications, IAdminCommunications anAdminCommunications, SecureClientCore.CommandLineArgs.ICommandLineArgs commandLineArgs)
        {
            m_communications = aCommunications;
            m_adminCommunications = anAdminCommunications;
            m_commandLineArgs = commandLineArgs;

            // The factory is created fresh for each instance and passed straight to
            // CHelperMethods; no field keeps its own reference to it.
            IUnmanagedDllFactory unmanagedDllFactory = new UnmanagedDllFactory();
            m_helperMethods = new CHelperMethods(unmanagedDllFactory);
        }
        #endregion

        /// <summary>
        /// HandleRequest method.
        /// </summary>
        /// <param name="request">The flash request.</param>
        /// <remarks>
        /// Method which handles all flash requests, deferring to private method for each type. 
        /// </remarks>
        public void HandleRequest(CFlashRequest request)
        {
            // Every case, including each argument read, runs inside this try. Any exception thrown
            // while reading arguments, in a downstream call, or from a null request therefore ends
            // in one of the two catch blocks below rather than reaching the caller.
            try
            {
                #region Switch requests
                // This is a C# string switch, so matching is exact, ordinal and case-sensitive:
                // "quit" would not reach the Quit case. A null name matches no case and falls to
                // default.
                switch (request.Name)
                {
                    #region Common
                    // Close ends only the token named in the token argument; it raises no quit
                    // event.
                    case "Close":
                        m_communications.DestroyToken(request.Arguments.GetStringArg("token"));
                        break;

                    // Quit passes an empty redirect string, unlike ForceQuit, which forwards the
                    // page's quitRedirectUrl. The three quit-style cases differ only in exit type
                    // and redirect.
                    case "Quit":
                        m_communications.RaiseQuitEvent(EExitType.UserInitiatedExit, "");
                        break;

                    case "ForceQuit":
                        // When allowNewKeycode is true, every keycode held in the command-line
                        // arguments is cleared before RaiseQuitEvent is called, so the list is
                        // already empty when that call runs. When it is false, the keycodes are
                        // left untouched.
                        bool allowNewKeycodeArg = request.Arguments.GetBoolArg("allowNewKeycode");
                        if (allowNewKeycodeArg)
                        {
                            //Remove the Existing keycode to allow new Keycode
                            m_commandLineArgs.MultipleKeyCodes.KeyCodes.Clear();
                        }
                        // quitRedirectUrl is read only after the clearing. If that read throws,
                        // the keycodes stay cleared and no quit event is raised.
                        m_communications.RaiseQuitEvent(EExitType.PageInitiatedExit, request.Arguments.GetStringArg("quitRedirectUrl"));
                        break;

                    case "ContinueWithExamDownload":
                        m_communications.RaiseQuitEvent(EExitType.QuitAndRedirectToBrowserEvent, "");
                        break;

                    // Removal runs in a fixed order. The settings manager's local exam files go
                    // first, then the assessment delivery file, then the keycode is set back to
                    // the command-line value and the UI language is applied again. An exception at
                    // any step skips the steps after it.
                    case "DeleteExamFiles":
                        CClientSettingsManager.DeleteExamFilesLocally();

                        // The existence check skips the delete when no delivery file is present,
                        // so the keycode and language reset still run in that case.
                        if (System.IO.File.Exists(m_communications.AssessmentDeliveryPath))
                        {
                            System.IO.File.Delete(m_communications.AssessmentDeliveryPath);
                        }

                        m_communications.SetKeyCode(m_commandLineArgs.KeyCode);
                        m_communications.SetLanguageInUi();

                        break;

                    case "ShowAudioSettings":
                        m_communications.ShowAudioSettings();
                        break;

                    case "GetStyleProfileManifest":
                        // Keycode, folder and index all come from the request here; unlike
                        // ValidateKeyCode, no command-line keycode parameters are passed.
                        m_communications.DownloadStyleProfileManifestXML(request.Arguments.GetStringArg("keyCode"), request.Arguments.GetStringArg("folder"), request.Arguments.GetIntArg("index"));
                        break;

                    // ValidateKeyCode and AcceptKeyCode take the keycode parameters from the
                    // command-line arguments rather than from the request. They therefore act on
                    // whatever keycode context those arguments hold at the moment of the call.
                    case "ValidateKeyCode":
                        m_communications.ValidateKeycode(request.Arguments.GetStringArg("keyCode"), request.Arguments.GetStringArg("folder"), request.Arguments.GetBoolArg("isSet"), m_commandLineArgs.CurrentKeycodeParams);
                        break;

                    case "AcceptKeyCode":
                        // The response argument carries Base64 text of UTF-8 bytes and is decoded
                        // before use. For example, "SGk=" gives the bytes 0x48 0x69, which decode
                        // to "Hi". Text that is not valid Base64 makes Convert.FromBase64String
                        // throw a FormatException; the general catch reports it as a system error,
                        // and AcceptKeycode is never called.
                        String escapedResponse = request.Arguments.GetStringArg("response");
                        string decoding = System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(escapedResponse));
                        m_communications.AcceptKeycode(request.Arguments.GetStringArg("keyCode"), request.Arguments.GetStringArg("folder"), request.Arguments.GetBoolArg("isSet"), m_commandLineArgs.CurrentKeycodeParams, decoding);
                        break;

                    case "SetAccessibilitySettings":
                        this.m_communications.SetColourPreference(request.Arguments.GetStringArg("BackgroundColour"), request.Arguments.GetStringArg("ForegroundColour"));
                        break;

                    case "GetExamData":
                        // AllowAsyncCalls is switched on before the download and is not reset
                        // anywhere in this method, so it stays on for later requests as well.
                        this.m_communications.AllowAsyncCalls = true;
                        // The userData argument is read twice. Its first child supplies the
                        // postcode through the fixed eforms/validation/validation/cPostCode path,
                        // and its inner XML is passed whole to DownloadExam. Any exception from
                        // the postcode lookup reaches the general catch before the download
                        // starts.
                        var userData = request.Arguments.GetFirstChildOfArgument("userData");
                        var postcode = userData.SelectSingleNode("eforms/validation/validation/cPostCode").InnerText;
                        this.m_communications.DownloadExam(postcode,
                            request.Arguments.GetStringArg("keyCode"),
                            request.Arguments.GetStringArg("token"),
                            request.Arguments.GetStringArg("Language"),
                            request.Arguments.GetIntArg("centreSyncId"),
                            request.Arguments.GetInnerXmlArg("userData"),
                            request.Arguments.GetInnerXmlArg("customData"));
                        break;

                    case "ConfirmCandidateDetails":
                        // The pin is read as an integer, while the token, keycode and folder stay
                        // strings; SubmitExam and GetStyleProfileReportUrl read pin the same way.
                        this.m_communications.ConfirmCandidateDetails(
                            request.Arguments.GetStringArg("token"),
                            request.Arguments.GetIntArg("pin"),
                            request.Arguments.GetStringArg("keyCode"),
                            request.Arguments.GetStringArg("folder"));
                        break;
                    #endregion

                    #region QTI JS Host
                    case "GetExamScript":
                        // Like the keycode cases above, GetExamScript draws its keycode parameters
                        // from the command-line arguments, not from the request.
                        m_communications.GetExamScript(m_commandLineArgs.CurrentKeycodeParams);
                        break;

                    // GetExamInstanceStatus, GetResultForExamInstance and
                    // GetExamSummaryFeedbackResultForExamInstance read no arguments from the
                    // request at all.
                    case "GetExamInstanceStatus":
                        m_communications.GetExamInstanceStatus();
                        break;

                    case "ValidatePin":
                        // The pin arrives in an argument named secure; SetPinForExam reads its pin
                        // under the same name.
                        m_communications.ValidatePin(request.Arguments.GetStringArg("secure"));
                        break;

                    case "ValidateResumeCode":
                        m_communications.ValidateResumeCode(request.Arguments.GetStringArg("resumeCode"));
                        break;

                    case "SetExamUserNavigationAndItemResponses":
                        // This case and SetCandidateUIEventInLogs both forward the inner XML of an
                        // argument named xmlObject unchanged, without parsing it here.
                        m_communications.SetExamUserNavigationAndItemResponses(request.Arguments.GetInnerXmlArg("xmlObject"));
                        break;

                    case "SetCandidateUIEventInLogs":
                        m_communications.SetCandidateUIEventInLogs(request.Arguments.GetInnerXmlArg("xmlObject"));
                        break;

                    case "GetItemResponse":
                        // The item is identified by item ID, its current index and the folder;
                        // GetNextQuestion reads the same currentindex argument name.
                        m_communications.GetItemResponse(
                            request.Arguments.GetStringArg("itemid"),
                            request.Arguments.GetIntArg("currentindex"),
                            request.Arguments.GetStringArg("folder"));
                        break;

                    case "SubmitExam":
                        m_communications.SubmitExam(request.Arguments.GetStringArg("token"),
                            request.Arguments.GetIntArg("pin"),
                            request.Arguments.GetStringArg("folder"));
                        break;

                    case "GetResultForExamInstance":
                        m_communications.GetResultForExamInstance();
                        break;

                    case "GetExamSummaryFeedbackResultForExamInstance":
                        m_communications.GetExamSummaryFeedbackResultForExamInstance();
                        break;

                    case "GetSystemTime":
                        m_communications.GetSystemTime(request.Arguments.GetStringArg("token"));
                        break;

                    case "PrepareItemForDelivery":
                        m_communications.PrepareItemForDelivery(
                            request.Arguments.GetStringArg("itemId"),
                            request.Arguments.GetIntArg("itemIndex"),
                            request.Arguments.GetBoolArg("shouldShuffleAnswers"),
                            request.Arguments.GetBoolArg("shouldPreserveAnswerOrder"));
                        break;

                    case "GetExamsForConsole":
                        // Several admin-console requests from here on go to the admin
                        // communications object. ValidateUser, GetClientInformation and
                        // ShowAdminConsole still go to the general one.
                        this.m_adminCommunications.GetExamsForConsole();
                        break;

                    case "GetReportForExams":
                        this.m_adminCommunications.GetReportForExams(request.Arguments.GetInnerXmlArg("examKeys"));
                        break;

                    case "GetPDFReportForExams":
                        // hasImageFilePath is read as a string, not a bool, and is passed on
                        // unchanged along with the other three arguments.
                        this.m_adminCommunications.GetPDFReportForExams(request.Arguments.GetInnerXmlArg("examKeys"), request.Arguments.GetStringArg("filePath"), request.Arguments.GetStringArg("logoPath"), request.Arguments.GetStringArg("hasImageFilePath"));
                        break;

                    case "ValidateUser":
                        m_communications.ValidateUser(request.Arguments.GetStringArg("username"), request.Arguments.GetStringArg("password"));
                        break;

                    case "ShowDownloadExamsWindow":
                        this.m_adminCommunications.ShowDownloadExamsWindow(request.Arguments.GetStringArg("username"), request.Arguments.GetStringArg("token"));
                        break;

                    case "DeleteExams":
                        this.m_adminCommunications.DeleteExams(request.Arguments.GetInnerXmlArg("patrols"));
                        break;

                    case "UploadCachedExam":
                        // Only InvigilateToken is filled in; every other member of the token set
                        // keeps its default value. The two literal flags after the patrols node
                        // are fixed for this request.
                        UploadExamsTokenSet tokens = new UploadExamsTokenSet();
                        tokens.InvigilateToken = request.Arguments.GetStringArg("token");
                        this.m_adminCommunications.UploadCachedExam(tokens,
                            request.Arguments.GetFirstChildOfArgument("patrols"),
                            false,
                            true);
                        break;

                    case "UploadFailedCachedExam":
                        // UploadFailedCachedExam receives the token as a plain string instead of
                        // wrapped in a token set, together with the same patrols node.
                        this.m_adminCommunications.UploadFailedCachedExam(
                            request.Arguments.GetStringArg("token"),
                            request.Arguments.GetFirstChildOfArgument("patrols"));
                        break;

                    case "SubmitExamsFromAdminConsole":
                        this.m_adminCommunications.SubmitExamsFromAdminConsole(request.Arguments.GetFirstChildOfArgument("patrols"));
                        break;

                    case "SetPinForExam":
                        this.m_adminCommunications.SetPinForExam(
                            request.Arguments.GetStringArg("folder"),
                            request.Arguments.GetStringArg("secure"));
                        break;

                    case "UpdateExamDuration":
                        // ExtendBy arrives as a string and is not parsed here, so any check on its
                        // value happens inside UpdateExamDuration.
                        this.m_adminCommunications.UpdateExamDuration(
                        request.Arguments.GetStringArg("folder"),
                        request.Arguments.GetStringArg("ExtendBy"),
                        request.Arguments.GetStringArg("UniqueKey"));
                        break;

                    case "GetClientInformation":
                        this.m_communications.GetClientInformationForFlash();
                        break;

                    case "UploadDocument":
                        this.m_communications.UploadDocument(
                            request.Arguments.GetStringArg("docFilePath"),
                            request.Arguments.GetStringArg("itemId"),
                            request.Arguments.GetStringArg("uploadedDrawingName"),
                            request.Arguments.GetIntArg("itemIndex"),
                            request.Arguments.GetStringArg("uploadConfigSettings"));
                        break;

                    case "UploadDiagram":
                        this.m_communications.UploadDiagram(
                            request.Arguments.GetIntArg("insertDrawingSequenceNo"),
                            request.Arguments.GetStringArg("itemId"),
                            request.Arguments.GetIntArg("itemIndex"),
                            request.Arguments.GetStringArg("uploadImageFolderPath"),
                            request.Arguments.GetIntArg("saveDrawingSequenceNo"),
                            request.Arguments.GetXmlArg("xmlNode"));
                        break;

                    case "DownloadDiagram":
                        this.m_communications.DownloadDiagram(request.Arguments.GetIntArg("requestedDrawingSequenceNo"),
                           request.Arguments.GetStringArg("viewImageFolderPath"),
                           request.Arguments.GetStringArg("itemId"),
                           request.Arguments.GetIntArg("itemIndex"));
                        break;

                    case "DownloadAttachedFile":
                        this.m_communications.DownloadAttachedFile(request.Arguments.GetStringArg("uploadImageFolderPath"),
                            request.Arguments.GetStringArg("fileName"));
                        break;

                    case "GetDocumentListForItem":
                        this.m_communications.GetDocumentListForItem(request.Arguments.GetStringArg("itemID"),
                            request.Arguments.GetIntArg("itemIndex"));
                        break;

                    case "RenameDocument":
                        // RenameDocument, DeleteDocument and DownloadDocument all identify the
                        // stored document by item ID, item index and save drawing sequence number.
                        this.m_communications.RenameDocument(request.Arguments.GetStringArg("itemID"),
                            request.Arguments.GetIntArg("itemIndex"),
                            request.Arguments.GetIntArg("saveDrawingSequenceNo"),
                            request.Arguments.GetStringArg("newDrawingName"));
                        break;

                    case "DeleteDocument":
                        this.m_communications.DeleteUploadedDocument(request.Arguments.GetStringArg("itemID"),
                            request.Arguments.GetIntArg("itemIndex"),
                            request.Arguments.GetIntArg("saveDrawingSequenceNo"));
                        break;

                    case "DownloadDocument":
                        this.m_communications.DownloadFileFormUploadManager(request.Arguments.GetStringArg("itemID"),
                            request.Arguments.GetIntArg("itemIndex"),
                            request.Arguments.GetIntArg("saveDrawingSequenceNo"),
                            request.Arguments.GetStringArg("uploadImageFolderPath"));
                        break;

                    case "PackageToUsb":
                        this.m_adminCommunications.PackageToUsb();
                        break;

                    case "GetExamInstanceStatusFromKeycode":
                        this.m_communications.GetExamInstanceStatusFromKeycode(request.Arguments.GetStringArg("keyCode"), request.Arguments.GetStringArg("folder"));
                        break;

                    case "GetFeedbackAndMarkerMarkScheme":
                        this.m_communications.GetMarkSchemeDocumentForItem(request.Arguments.GetStringArg("itemID"), request.Arguments.GetIntArg("itemIndex"));
                        break;

                    case "GetWordReplacements":
                    case "GetSymbolReplacements":
                        // Two names share this case through the empty case label. isWordRep is
                        // true only for GetWordReplacements, so GetSymbolReplacements calls the
                        // same method with false.
                        var isWordRep = request.Name == "GetWordReplacements" ? true : false;
                        this.m_communications.GetAliasTermsForDelivery(request.Arguments.GetStringArg("resultsFilePath"), isWordRep);
                        break;

                    case "UploadAsset":
                        this.m_communications.UploadAsset(request.Arguments.GetStringArg("itemId"), request.Arguments.GetIntArg("saveDrawingSequenceNo"), request.Arguments.GetIntArg("itemIndex"), request.Arguments.GetStringArg("url"), 0);
                        break;

                    case "GetDownloadAssetPath":
                        this.m_communications.GetDownloadAssetPath(request.Arguments.GetStringArg("itemId"), request.Arguments.GetIntArg("requestedDrawingSequenceNo"), request.Arguments.GetIntArg("itemIndex"));
                        break;

                    case "SecureFileAttach":
                        this.m_communications.SecureFileAttach(request.Arguments.GetStringArg("fileName"), request.Arguments.GetStringArg("filePath"), request.Arguments.GetStringArg("encrFlag"), request.Arguments.GetIntArg("chunkSize"), request.Arguments.GetBoolArg("isSecureAssessmentDelivery"));
                        break;

                    case "PreNavigateRequest":
                        this.m_communications.PreNavigateRequest(request.Arguments.GetIntArg("EndIndex"));
                        break;

                    case "KillAllProcesses":
                        this.m_communications.KillAllProcesses(request.Arguments.GetInnerXmlArg("processNames"));
                        break;

                    #endregion

                    #region SecureCloudSync

                    case "GetSecureClientInfoObject":
                        // Passes its own request name as a fixed string and reads no arguments
                        // from the request.
                        this.m_communications.GetSecureClientInfoObject("GetSecureClientInfoObject");
                        break;

                    case "ValidateSyncUser":
                        this.m_communications.ValidateSyncUser(request.Arguments.GetStringArg("securityToken"), request.Arguments.GetStringArg("syncUsername"), request.Arguments.GetStringArg("syncPassword"));
                        break;

                    case "GetSyncCentreCodes":
                        // The request name differs from the method it calls; the id argument is
                        // read as an integer.
                        this.m_communications.GetCentreSyncInfoFromId(request.Arguments.GetIntArg("id"));
                        break;

                    case "GetSyncIDsUsingCentreSuffix":
                        this.m_communications.GetCentreSyncIdsFromSuffixId(request.Arguments.GetStringArg("securityToken"));
                        break;

                    case "ValidateSyncCentreCode":
                        this.m_communications.ValidateSyncCentreCode(request.Arguments.GetStringArg("securityToken"), request.Arguments.GetStringArg("syncCentreCode"), request.Arguments.GetIntArg("centreSyncId"));
                        break;

                    case "ValidateSyncCentreId":
                        this.m_communications.ValidateSyncCentreId(request.Arguments.GetStringArg("securityToken"), request.Arguments.GetIntArg("syncID"), request.Arguments.GetIntArg("centreSyncId"));
                        break;

                    case "SaveOrUpdateSync":
                        // isAutoSyncOn arrives as an integer and becomes a bool by comparison with
                        // zero: 0 gives false, and 1 or any other non-zero value gives true.
                        // ToggleAutoSync below passes the same argument on as the raw integer.
                        this.m_communications.SaveOrUpdateSync(request.Arguments.GetStringArg("securityToken"), request.Arguments.GetIntArg("centreSyncId"), request.Arguments.GetIntArg("syncID"), request.Arguments.GetIntArg("isAutoSyncOn") != 0, request.Arguments.GetIntArg("autoSyncInterval"));
                        break;

                    case "ToggleAutoSync":
                        this.m_communications.ToggleAutoSync(request.Arguments.GetIntArg("isAutoSyncOn"));
                        break;
                    #endregion

                    #region QI Reports
                    case "GetStyleProfileReportUrl":
                        this.m_communications.GetStyleProfileReportUrl(request.Arguments.GetIntArg("pin"), request.Arguments.GetStringArg("folder"), request.Arguments.GetStringArg("token"));
                        break;

                    case "ShowStyleProfileReport":
                        this.m_communications.ShowStyleProfileReport(request.Arguments.GetStringArg("reportFolder"));
                        break;

                    #endregion

                    #region SyncDm
                    case "GetNextQuestion":
                        // currentindex is read into a local first and then passed with the itemId
                        // argument.
                        int examSequenceNumber = request.Arguments.GetIntArg("currentindex");

                        this.m_communications.GetNextQuestion(examSequenceNumber, request.Arguments.GetStringArg("itemId"));
                        break;

                    case "ExamTotalTimeIsComplete":
                        // Reads no arguments and only sets ExamTotalTimeIsComplete to false on the
                        // communications object.
                        this.m_communications.ExamTotalTimeIsComplete = false;
                        break;
                    #endregion

                    #region Admin Console
                    case "ShowAdminConsole":
                        // Goes through the general communications object, not the admin one,
                        // despite the admin console name.
                        this.m_communications.ShowAdminConsole();
                        break;
                    #endregion
                    default:
                        // Unknown names only produce a logged warning. BuildReturnDataOnError is
                        // not called for them, so no error return is built.
                        Logger.GetInstance().LogWarning("CFlashCommunications::HandleRequest->Unknown command, see inner data for name" + request.Name, "CFlashCommunications.cs", "HandleRequest");
                        break;
                }
                #endregion

            }
            catch (CCoreException ex)
            {
                // Log it with its proper type and data
                Logger.GetInstance().LogException(ex, "CFlashCommunications.cs", "HandleRequest");

                // A CCoreException keeps its own message and ErrorCode in the return built by
                // BuildFullReturn and handed to BuildReturnDataOnError. This catch must stay above
                // the general one, because C# rejects a catch for a derived type placed after a
                // catch for its base.
                m_communications.BuildReturnDataOnError(m_helperMethods.BuildFullReturn(ex.Message, ex.ErrorCode));
            }
            catch (Exception ex)
            {
                // Log it but with no specific Core Data
                Logger.GetInstance().LogException(ex, "CFlashCommunications.cs", "HandleRequest");

                // Any other exception keeps its message but is reported with the SYSTEM_ERROR code
                // cast to int. An exception thrown inside either catch block, including one from
                // BuildReturnDataOnError, is not caught here and leaves HandleRequest.
                m_communications.BuildReturnDataOnError(m_helperMethods.BuildFullReturn(ex.Message, (int)ECoreDataCodes.SYSTEM_ERROR));
            }
        }
    }
}
