/*
 * Turns named requests coming out of ActionScript into calls on the client's communications and
 * admin-communications services. HandleRequest does all of the work. A switch on the request name
 * picks the target method, reads that request's typed arguments by name and passes them on,
 * sometimes adding values taken from the command-line arguments. A few cases change an argument
 * first, such as a base64 decode or an int-to-bool compare. Any exception raised while reading
 * arguments or running the target is logged and sent back as error return data, so the caller
 * never sees an exception from this class.
 */
using System;
using System.IO;
using System.Xml;
using SecureClientCore.CommandLineArgs;
using SecureClientCore.Enums;
using SecureClientCore.Logging;
using SecureClientCore.Utility;
using Surpass.Common.Windows.UnmanagedDlls;

namespace SecureClientCore
{
    /// <summary>
    /// Holds the two injected service objects and the command-line arguments, and reads them again
    /// on every request, so whatever state those objects carry is shared across calls.
    /// </summary>
    public class CFlashCommunications
    {
        /// <summary>
        /// Receives every student-side request and every error return, including the error returns
        /// for requests meant for the admin service.
        /// </summary>
        private readonly ICommunications m_communications;
        /// <summary>
        /// Receives only the admin-console requests: exam lists, reports, uploads, deletions, PIN
        /// and duration changes, and USB packaging.
        /// </summary>
        private readonly IAdminCommunications m_adminCommunications;
        /// <summary>
        /// Used only in the catch blocks, to build the error payload. It is protected, so
        /// subclasses can reach it as well.
        /// </summary>
        protected readonly IHelperMethods m_helperMethods;
        /// <summary>
        /// Supplies the key code and the current key code parameters, which some cases use in place
        /// of values from the request.
        /// </summary>
        private readonly ICommandLineArgs m_commandLineArgs;

        /// <summary>
        /// Handles communication from Flash instances to C# code.
        /// </summary>
        public CFlashCommunications(ICommunications aCommunications, IAdminCommunications anAdminCommunications, ICommandLineArgs commandLineArgs)
        {
            m_communications = aCommunications;
            m_adminCommunications = anAdminCommunications;
            // Unlike the other three members, the helper methods object is built here rather than
            // passed in, so callers cannot supply their own.
            m_helperMethods = new CHelperMethods(new UnmanagedDllFactory());
            m_commandLineArgs = commandLineArgs;
        }

        /// <summary>
        /// Handles one request synchronously. Argument getters are called inside each case, so a
        /// missing or malformed argument throws inside the try and becomes an error return rather
        /// than escaping.
        /// </summary>
        public void HandleRequest(Utility.CFlashRequest request)
        {
            try
            {
                // Entry point for calls out of ActionScript.
                switch (request.Name)
                {
                    // Only writes a log entry and calls nothing, so the request sends back no
                    // data.
                    case "VerifyIsAlive":
                        Logger.GetInstance().LogInfo(EMessageOrigin.FlashAS, "VerifyIsAlive", "Is alive");
                        break;
                    case "UserClosedWindow":
                        // Passes the invigilate token from the request, so the token that is
                        // destroyed is the one the window was using.
                        m_communications.DestroyToken(request.Arguments.GetStringArg("invigilateToken"));
                        break;
                    case "UniadminLoaded":
                        // The assessment delivery file is removed before the key code and language
                        // are set. Only then, in that order, does the admin UI get its key code
                        // and language.
                        if (File.Exists(m_communications.AssessmentDeliveryPath))
                        {
                            File.Delete(m_communications.AssessmentDeliveryPath);
                        }
                        // The key code comes from the command line that started the client, not
                        // from the request, which carries no arguments for this case.
                        m_communications.SetKeyCode(m_commandLineArgs.KeyCode);
                        m_communications.SetLanguageInUi();
                        break;
                    case "ShowAudioSettings":
                        m_communications.ShowAudioSettings();
                        break;
                    case "DownloadStyleProfileManifestXML":
                        // The system check results arrive as an int and are passed along as they
                        // are, next to the key code and its hash.
                        m_communications.DownloadStyleProfileManifestXML(
                            request.Arguments.GetStringArg("keycode"), request.Arguments.GetStringArg("keycodeHash"),
                            request.Arguments.GetIntArg("systemCheckResults"));
                        break;
                    case "ValidateKeycode":
                        // Whether the total-time check is skipped is decided by the request. The
                        // key code parameters always come from the command line.
                        m_communications.ValidateKeycode(request.Arguments.GetStringArg("keycode"),
                                                         request.Arguments.GetStringArg("keycodeHash"),
                                                         request.Arguments.GetBoolArg("ignoreTotalTimeCheck"), m_commandLineArgs.CurrentKeycodeParams);
                        break;
                    case "AcceptKeycode":
                        // The notification arrives as base64-encoded UTF-8 text. For example,
                        // "SGk=" decodes to the bytes 0x48 0x69 and then to "Hi".
                        string encodedKeycodeMessage = request.Arguments.GetStringArg("keycodeNotification");
                        // Text that is not valid base64 makes FromBase64String throw a
                        // FormatException, which the general catch reports with code 42.
                        // AcceptKeycode is then never called.
                        string decodedKeycodeMessage = System.Text.Encoding.UTF8.GetString(System.Convert.FromBase64String(encodedKeycodeMessage));
                        m_communications.AcceptKeycode(request.Arguments.GetStringArg("keycode"), request.Arguments.GetStringArg("keycodeHash"), request.Arguments.GetBoolArg("ignoreTotalTimeCheck"), m_commandLineArgs.CurrentKeycodeParams, decodedKeycodeMessage);
                        break;
                    case "SetColourPreference":
                        m_communications.SetColourPreference(request.Arguments.GetStringArg("groupName"), request.Arguments.GetStringArg("colour"));
                        break;
                    case "DownloadExam":
                        // The flag is cleared before any argument is read, so it is already false
                        // if reading the candidate details throws, and nothing in this method
                        // changes it back.
                        m_communications.AllowAsyncCalls = false;//Disable async calls because all requests after disable applying ID number, potentially overwriting other user download.
                        // The candidate reference is read from the first child node of
                        // candidateDetail. If that child has no candidateRef element,
                        // SelectSingleNode returns null, InnerText throws, and the general catch
                        // turns it into an error return.
                        XmlNode candidateXmlNode = request.Arguments.GetFirstChildOfArgument("candidateDetail");
                        string candidateReference = candidateXmlNode.SelectSingleNode("candidateRef").InnerText;

                        // candidateDetail is used twice: once as a node to find the reference, and
                        // again as an inner XML string sent to DownloadExam together with the
                        // package version list.
                        m_communications.DownloadExam(candidateReference,
                                                      request.Arguments.GetStringArg("examRef"),
                                                      request.Arguments.GetStringArg("invigilateToken"),
                                                      request.Arguments.GetStringArg("bookingInstanceId"),
                                                      request.Arguments.GetIntArg("allowedDuration"),
                                                      request.Arguments.GetInnerXmlArg("candidateDetail"),
                                                      request.Arguments.GetInnerXmlArg("currentExamPackageVersions"));
                        break;
                    case "ConfirmCandidateDetails":
                        // Unlike most student calls, this one carries the exam instance id as an
                        // int alongside the token, key code and hash.
                        m_communications.ConfirmCandidateDetails(request.Arguments.GetStringArg("invigilateToken"),
                                                                 request.Arguments.GetIntArg("examInstanceId"),
                                                                 request.Arguments.GetStringArg("keycode"),
                                                                 request.Arguments.GetStringArg("keycodeHash"));
                        break;
                    case "GetExamScript":
                        // GetExamScript takes no request arguments at all. The exam is chosen only
                        // by the key code parameters from the command line.
                        m_communications.GetExamScript(m_commandLineArgs.CurrentKeycodeParams);
                        break;
                    case "GetExamInstanceStatus":
                        m_communications.GetExamInstanceStatus();
                        break;
                    case "ValidatePin":
                        m_communications.ValidatePin(request.Arguments.GetStringArg("pin"));
                        break;
                    case "ValidateResumeCode":
                        m_communications.ValidateResumeCode(request.Arguments.GetStringArg("resumeCode"));
                        break;
                    case "SetExamUserNavigationAndItemResponses":
                        // Responses and UI events are passed on as raw inner XML strings, so
                        // parsing them is left to the communications service.
                        m_communications.SetExamUserNavigationAndItemResponses(request.Arguments.GetInnerXmlArg("examResponse"));
                        break;
                    case "SetCandidateUIEventInLogs":
                        m_communications.SetCandidateUIEventInLogs(request.Arguments.GetInnerXmlArg("candidateUIEdit"));
                        break;
                    case "GetItemResponse":
                        // The item is named by both a text reference and a numeric id, plus the
                        // key code hash.
                        m_communications.GetItemResponse(request.Arguments.GetStringArg("itemRef"), request.Arguments.GetIntArg("itemId"), request.Arguments.GetStringArg("keycodeHash"));
                        break;
                    case "SubmitExam":
                        // Submitting needs the token, the exam instance id and the hash together.
                        // Any argument that fails to read stops the submit before it starts.
                        m_communications.SubmitExam(request.Arguments.GetStringArg("invigilateToken"), request.Arguments.GetIntArg("examInstanceId"), request.Arguments.GetStringArg("keycodeHash"));
                        break;
                    case "GetResultForExamInstance":
                        m_communications.GetResultForExamInstance();
                        break;
                    case "GetExamSummaryFeedbackResultForExamInstance":
                        m_communications.GetExamSummaryFeedbackResultForExamInstance();
                        break;
                    case "GetSystemTime":
                        m_communications.GetSystemTime(request.Arguments.GetStringArg("invigilateToken"));
                        break;
                    case "PrepareItemForDelivery":
                        // The two page flags tell the service whether this page is the first or
                        // the last of a multi-page item.
                        m_communications.PrepareItemForDelivery(request.Arguments.GetStringArg("itemCodePart"), request.Arguments.GetIntArg("itemId"),
                            request.Arguments.GetBoolArg("isFirstPageOfItem"), request.Arguments.GetBoolArg("isLastPageOfItem"));
                        break;
                    case "GetExamsForConsole":
                        // From here the admin-console requests go to the admin service, while a
                        // few cases in between, such as ValidateUser, still go to the student-side
                        // service.
                        m_adminCommunications.GetExamsForConsole();
                        break;
                    case "GetReportForExams":
                        m_adminCommunications.GetReportForExams(request.Arguments.GetInnerXmlArg("exams"));
                        break;
                    case "GetPDFReportForExams":
                        // The report input is inner XML. Timezone, node and exam are passed on as
                        // plain strings.
                        m_adminCommunications.GetPDFReportForExams(request.Arguments.GetInnerXmlArg("inputElement"),
                            request.Arguments.GetStringArg("timezone"), request.Arguments.GetStringArg("node"), request.Arguments.GetStringArg("exam"));
                        break;
                    case "ValidateUser":
                        m_communications.ValidateUser(request.Arguments.GetStringArg("username"), request.Arguments.GetStringArg("password"));
                        break;
                    case "ShowDownloadExamsWindow":
                        m_adminCommunications.ShowDownloadExamsWindow(request.Arguments.GetStringArg("AccessToken"), request.Arguments.GetStringArg("InvigilateToken"));
                        break;
                    case "DeleteExams":
                        m_adminCommunications.DeleteExams(request.Arguments.GetInnerXmlArg("sampleXml"));
                        break;
                    case "UploadCachedExam":
                        // Only the invigilate token is filled in on the token set. Any other
                        // members it has are left at their defaults.
                        var uploadTokenSet = new UploadExamsTokenSet() { InvigilateToken = request.Arguments.GetStringArg("invigilateToken") };
                        // sampleXml is passed as its first child node here, not as an inner XML
                        // string as it is for DeleteExams. The two bools control submitting and
                        // registry upload.
                        m_adminCommunications.UploadCachedExam(uploadTokenSet, request.Arguments.GetFirstChildOfArgument("sampleXml"), request.Arguments.GetBoolArg("submitExam"), request.Arguments.GetBoolArg("uploadToRegistry"));
                        break;
                    case "UploadFailedCachedExam":
                        m_adminCommunications.UploadFailedCachedExam(request.Arguments.GetStringArg("invigilateToken"), request.Arguments.GetFirstChildOfArgument("sampleXml"));
                        break;
                    case "SubmitExamsFromAdminConsole":
                        m_adminCommunications.SubmitExamsFromAdminConsole(request.Arguments.GetFirstChildOfArgument("sampleXml"));
                        break;
                    case "SetPinForExam":
                        m_adminCommunications.SetPinForExam(request.Arguments.GetStringArg("keycodeHash"), request.Arguments.GetStringArg("pin"));
                        break;
                    case "UpdateExamDuration":
                        // The duration and start date-time stay strings here, so any parsing
                        // happens in the admin service.
                        m_adminCommunications.UpdateExamDuration(request.Arguments.GetStringArg("keycodeHash"), request.Arguments.GetStringArg("examDuration"), request.Arguments.GetStringArg("examStartDateTime"));
                        break;
                    case "GetClientInformationForFlash":
                        m_communications.GetClientInformationForFlash();
                        break;
                    case "UploadDocument":
                        // The upload location argument is named cdatagUploadLocation and is passed
                        // through under that name.
                        m_communications.UploadDocument(request.Arguments.GetStringArg("path"), request.Arguments.GetStringArg("itemCodePart"),
                            request.Arguments.GetStringArg("invigilateToken"), request.Arguments.GetIntArg("examInstanceId"), request.Arguments.GetStringArg("cdatagUploadLocation"));
                        break;
                    case "UploadDiagram":
                        // subItems is read with GetXmlArg, the only case that uses that getter,
                        // while diagramCount, itemId and examInstanceId are ints.
                        m_communications.UploadDiagram(request.Arguments.GetIntArg("diagramCount"), request.Arguments.GetStringArg("itemCodePart"),
                            request.Arguments.GetIntArg("itemId"), request.Arguments.GetStringArg("extensionType"), request.Arguments.GetIntArg("examInstanceId"), request.Arguments.GetXmlArg("subItems"));
                        break;
                    case "DownloadDiagram":
                        m_communications.DownloadDiagram(request.Arguments.GetIntArg("diagramCount"), request.Arguments.GetStringArg("customerDiagramName"),
                            request.Arguments.GetStringArg("itemCodePart"), request.Arguments.GetIntArg("itemId"));
                        break;
                    case "DownloadAttachedFile":
                        m_communications.DownloadAttachedFile(request.Arguments.GetStringArg("customerDiagramName"), request.Arguments.GetStringArg("diagramFileRef"));
                        break;
                    case "GetDocumentListForItem":
                        m_communications.GetDocumentListForItem(request.Arguments.GetStringArg("itemCodePart"), request.Arguments.GetIntArg("itemId"));
                        break;
                    case "RenameDocument":
                        // Renaming, deleting and downloading an uploaded document each pick the
                        // file by item code part, item id and diagram count.
                        m_communications.RenameDocument(request.Arguments.GetStringArg("itemCodePart"), request.Arguments.GetIntArg("itemId"), request.Arguments.GetIntArg("diagramCount"),
                            request.Arguments.GetStringArg("customerDiagramName"));
                        break;
                    case "DeleteUploadedDocument":
                        m_communications.DeleteUploadedDocument(request.Arguments.GetStringArg("itemCodePart"), request.Arguments.GetIntArg("itemId"),
                            request.Arguments.GetIntArg("diagramCount"));
                        break;
                    case "DownloadFileFormUploadManager":
                        m_communications.DownloadFileFormUploadManager(request.Arguments.GetStringArg("itemCodePart"), request.Arguments.GetIntArg("itemId"),
                            request.Arguments.GetIntArg("diagramCount"), request.Arguments.GetStringArg("customerDiagramName"));
                        break;
                    case "PackageToUsb":
                        // Takes no arguments. Everything about the USB package is left to the
                        // admin service.
                        m_adminCommunications.PackageToUsb();
                        break;
                    case "GetExamInstanceStatusFromKeycode":
                        // This case reads the hash from keycodeHashValue rather than the
                        // keycodeHash name the other cases use.
                        m_communications.GetExamInstanceStatusFromKeycode(request.Arguments.GetStringArg("keycode"), request.Arguments.GetStringArg("keycodeHashValue"));
                        break;
                    case "GetMarkSchemeDocumentForItem":
                        m_communications.GetMarkSchemeDocumentForItem(request.Arguments.GetStringArg("itemCodePart"), request.Arguments.GetIntArg("itemId"));
                        break;
                    // Both request names share one body. For example, the name
                    // GetSubjectAliasTermsForDelivery gives isSubjectAlias true, and
                    // GetGlobalAliasTermsForDelivery gives false, with the same ISO code argument.
                    case "GetSubjectAliasTermsForDelivery":
                    case "GetGlobalAliasTermsForDelivery":
                        bool isSubjectAlias = request.Name == "GetSubjectAliasTermsForDelivery";
                        m_communications.GetAliasTermsForDelivery(request.Arguments.GetStringArg("isoCode"), isSubjectAlias);
                        break;
                    case "UploadAsset":
                        // The retry count comes from the request as an int, so each retry is a
                        // fresh request that passes its own count.
                        m_communications.UploadAsset(request.Arguments.GetStringArg("itemCodePart"), request.Arguments.GetIntArg("examInstanceId"),
                                                     request.Arguments.GetIntArg("itemId"), request.Arguments.GetStringArg("type"), request.Arguments.GetIntArg("retry"));
                        break;
                    case "GetDownloadAssetPath":
                        m_communications.GetDownloadAssetPath(request.Arguments.GetStringArg("itemCodePart"), request.Arguments.GetIntArg("examInstanceId"),
                                                              request.Arguments.GetIntArg("itemId"));
                        break;
                    case "SecureFileAttach":
                        m_communications.SecureFileAttach(request.Arguments.GetStringArg("sourceHostPath"), request.Arguments.GetStringArg("fileName"), request.Arguments.GetStringArg("itemCodePart"),
                            request.Arguments.GetIntArg("itemId"), request.Arguments.GetBoolArg("isRegularAttachmentTypeAllowed"));
                        break;
                    case "PreNavigateRequest":
                        m_communications.PreNavigateRequest(request.Arguments.GetIntArg("itemId"));
                        break;
                    case "KillAllProcesses":
                        // The process names arrive as an inner XML string and are handed over as
                        // they are.
                        m_communications.KillAllProcesses(request.Arguments.GetInnerXmlArg("processNames"));
                        break;
                    case "GetSecureClientInfoObject":
                        // The request's own name is passed as a literal string, not read from the
                        // request.
                        m_communications.GetSecureClientInfoObject("GetSecureClientInfoObject");
                        break;
                    case "ValidateSyncUser":
                        m_communications.ValidateSyncUser(request.Arguments.GetStringArg("serverHostWithProtocol"), request.Arguments.GetStringArg("username"), request.Arguments.GetStringArg("password"));
                        break;
                    case "GetCentreSyncInfoFromId":
                        m_communications.GetCentreSyncInfoFromId(request.Arguments.GetIntArg("centreSyncId"));
                        break;
                    case "GetCentreSyncIdsFromSuffixId":
                        m_communications.GetCentreSyncIdsFromSuffixId(request.Arguments.GetStringArg("serverHostWithProtocol"));
                        break;
                    case "ValidateSyncCentreCode":
                        m_communications.ValidateSyncCentreCode(request.Arguments.GetStringArg("serverHostWithProtocol"), request.Arguments.GetStringArg("centreCode"), request.Arguments.GetIntArg("syncType"));
                        break;
                    case "ValidateSyncCentreId":
                        m_communications.ValidateSyncCentreId(request.Arguments.GetStringArg("serverHostWithProtocol"), request.Arguments.GetIntArg("centreSyncId"), request.Arguments.GetIntArg("syncType"));
                        break;
                    case "SaveOrUpdateSync":
                        // clearCache is an int, and only the value 1 counts as true. So 0 and 2
                        // both give false, and a missing argument throws through the getter.
                        m_communications.SaveOrUpdateSync(request.Arguments.GetStringArg("serverHostWithProtocol"), request.Arguments.GetIntArg("syncType"), request.Arguments.GetIntArg("centreSyncId"), request.Arguments.GetIntArg("clearCache") == 1, request.Arguments.GetIntArg("syncSettingId"));
                        break;
                    case "ToggleAutoSync":
                        // Here the same clearCache argument goes through as the raw int, with no
                        // compare.
                        m_communications.ToggleAutoSync(request.Arguments.GetIntArg("clearCache"));
                        break;
                    case "GetStyleProfileReportUrl":
                        m_communications.GetStyleProfileReportUrl(request.Arguments.GetIntArg("examInstanceId"), request.Arguments.GetStringArg("keycodeHash"), request.Arguments.GetStringArg("invigilateToken"));
                        break;
                    case "ShowStyleProfileReport":
                        m_communications.ShowStyleProfileReport(request.Arguments.GetStringArg("evidencelyticsUrl"));
                        break;
                    case "GetNextQuestion":
                        // The direction is passed as an int, together with the current item code
                        // part.
                        int direction = request.Arguments.GetIntArg("direction");
                        m_communications.GetNextQuestion(direction, request.Arguments.GetStringArg("itemCodePart"));
                        break;
                    case "ExamTotalTimeIsComplete":
                        // Only sets a property on the communications service, and calls no method.
                        m_communications.ExamTotalTimeIsComplete = true;
                        break;
                    case "ShowAdminConsole":
                        m_communications.ShowAdminConsole();
                        break;
                    case "TerminateBrowserInstance":
                        // Closing the browser instance is reported as a quit with the Cancelled
                        // exit type.
                        m_communications.RaiseQuitEvent(EExitType.Cancelled);
                        break;
                    case "MinimizeClient":
                        m_communications.ShowMinimizeClientWindow();
                        break;
                    case "RestoreClient" :
                        m_communications.ShowMainScreen();
                        break;

                    // An unknown name is only logged as a warning. The caller gets no error return
                    // data, unlike the exception paths below.
                    default:
                        Logger.GetInstance().LogWarning("Received unrecognised request from ActionScript: " + request.Name, "CFlashCommunications", "HandleRequest", 457);
                        break;
                }
            }
            catch (CCoreException cce)
            {
                Logger.GetInstance().LogException(cce, "CFlashCommunications", "HandleRequest", 243);
                // The error payload is built from the exception message and its code, and then
                // handed to the student-side service even when the failing request was an admin
                // one.
                m_communications.BuildReturnDataOnError(m_helperMethods.BuildFullReturn(cce.Message, cce.ErrorCode));
            }
            catch (Exception e)
            {
                Logger.GetInstance().LogException(e, "CFlashCommunications", "HandleRequest", 1000);
                // Any other failure, such as a bad base64 string or a missing XML node, is
                // reported with the message and a fixed error code of 42.
                m_communications.BuildReturnDataOnError(m_helperMethods.BuildFullReturn(e.Message, 42));
            }
        }
    }

}
