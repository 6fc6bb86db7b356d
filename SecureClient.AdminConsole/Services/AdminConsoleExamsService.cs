/*
 * Runs the admin console's exam operations: downloading exams after a permission check, listing
 * local exams, building PDF candidate reports, uploading cached exams and deleting exams. A
 * download goes from DownloadExamsAsync through CheckPermissionsAsync to
 * DownloadExamsInternalAsync, which runs on a pool thread and reports through the started,
 * permissions-check and progress events. An upload builds an Exams XML node, subscribes
 * AdminCommunicationsReturnData to ReturnData and calls UploadCachedExam. That handler
 * unsubscribes itself, parses the reply and raises OnUploadExamsFinished. Download and upload
 * results reach callers through events rather than return values.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;
using SecureClient.AdminConsole.Extensions;
using SecureClient.AdminConsole.Interfaces;
using SecureClient.AdminConsole.Models;
using SecureClient.AdminConsole.Responses;
using SecureClient.AdminConsole.SecureAssessCommunication;
using SecureClient.AdminConsole.SecureAssessCommunication.ResponseModels;
using SecureClientCore;
using SecureClientCore.Local;
using SecureClientCore.Logging;
using SecureClientCore.RestApiClient;
using SecureClientCore.Utility;

namespace SecureClient.AdminConsole.Services
{
    public class AdminConsoleExamsService : IAdminConsoleExamsService
    {
        private readonly ILocalExam _localExam;
        private readonly ICLocalAdmin _localAdmin;
        private readonly IAdminCommunications _adminCommunications;
        private readonly ICommunications _communications;
        private readonly IHelperMethods _helper;
        private readonly IAdminConsoleRestExamService _restExamService;

        /// <summary>
        /// Hashed together with each exam's invigilate id and keycode. The resulting hash goes to
        /// both ValidateKeycodeSync and DownloadExam, so changing this value changes every hash
        /// sent.
        /// </summary>
        private readonly string Salt = "<SALT_PLACEHOLDER>";

        public AdminConsoleExamsService(
            ICLocalAdmin localAdmin,
            IAdminCommunications adminCommunications,
            ICommunications communications, 
            IHelperMethods helper, 
            ILocalExam localExam,
            IAdminConsoleRestExamService restExamService
        )
        {
            _localAdmin = localAdmin;
            _adminCommunications = adminCommunications;
            _communications = communications;
            _helper = helper;
            _localExam = localExam;
            _restExamService = restExamService;
        }

        /// <summary>
        /// Most download events are raised from the pool thread started in DownloadExamsAsync. The
        /// exception is the permissions-check event when no exam is permitted, which is raised
        /// after the awaited permission check.
        /// </summary>
        public event OnUploadExamsFinishedEventHandler OnUploadExamsFinished;
        public event OnDownloadExamsProgressEventHandler OnDownloadExamsProgress;
        public event OnDownloadExamsPermissionsCheckEventHandler OnDownloadExamsPermissionsCheck;
        public event OnDownloadExamsStartedEventHandler OnDownloadExamsStarted;
        
        /// <summary>
        /// The list holds entries separated by ':', each written as keycode¬invigilateId. For
        /// example, "ABC¬12:DEF¬34" gives the dictionary {12: ABC, 34: DEF}. A null list gives an
        /// empty dictionary, which still goes through the permission check.
        /// </summary>
        public async Task DownloadExamsAsync(string list, string username, string token)
        {
            var examList = new Dictionary<int, string>();
            var listOfExamsForWhichThereIsNoPermits = new List<string>();
            if (list != null)
            {
                var listItems = list.Split(':');
                foreach (var listItem in listItems)
                {
                    var examData = listItem.Split('¬');
                    // Invigilate ids become dictionary keys, so a repeated id throws from Add. An
                    // entry with no '¬' throws on examData[1]. The id is parsed with the current
                    // culture.
                    examList.Add(int.Parse(examData[1], CultureInfo.CurrentCulture), examData[0]);
                }
            }

            // If the REST call throws ApiException, CheckPermissionsAsync returns a response whose
            // Return is null. Every exam is then treated as not permitted.
            var permissionsResponse = await CheckPermissionsAsync(examList, token).ConfigureAwait(false);
            // Iterates over a ToList copy because entries are removed from examList inside the
            // loop, and changing a Dictionary while enumerating it directly would throw.
            foreach (var exam in examList.ToList())
            {
                if (permissionsResponse.Return == null || !permissionsResponse.Return.Contains(exam.Key))
                {
                    examList.Remove(exam.Key);
                    // Skipped keycodes are reported in upper case, so they can differ in case from
                    // the input.
                    listOfExamsForWhichThereIsNoPermits.Add(exam.Value.ToUpperInvariant());
                }
            }

            // if some exams do have permissions
            if (examList.Any())
            {
                // start downloading
                await Task.Run(() =>
                {
                    // Started fires before the permissions-check event, so listeners see the
                    // download begin and then learn which exams were skipped.
                    OnDownloadExamsStarted?.Invoke();

                    if (OnDownloadExamsPermissionsCheck != null && listOfExamsForWhichThereIsNoPermits.Any())
                    {
                        OnDownloadExamsPermissionsCheck.Invoke(listOfExamsForWhichThereIsNoPermits);
                    }

                    Thread.CurrentThread.IsBackground = true;
                    // This call runs synchronously inside the Task.Run delegate. The awaited task
                    // therefore completes only after every permitted exam has been downloaded and
                    // the final progress event has fired.
                    DownloadExamsInternalAsync(examList, username);
                }).ConfigureAwait(false);
            }
            else if (OnDownloadExamsPermissionsCheck != null && listOfExamsForWhichThereIsNoPermits.Any())
            {
                // With no permitted exam, nothing is downloaded and OnDownloadExamsStarted never
                // fires; only the skipped list is reported.
                OnDownloadExamsPermissionsCheck.Invoke(listOfExamsForWhichThereIsNoPermits);
            }
        }

        /// <summary>
        /// Reads the exams XML from the local admin store and maps each return/Exams/Exam element
        /// to an ExamDto. XDocument.Parse throws on text that is not XML.
        /// </summary>
        public IEnumerable<ExamDto> GetAllExams()
        {
            var examsXml = _localAdmin.GetExams();
            var exams = XDocument.Parse(examsXml).Root.Elements("return").Elements("Exams").Elements("Exam");
            var result = new List<ExamDto>();

            foreach (var exam in exams)
            {
                // Only the exact text "1" in BYOD blanks the PIN; any other value keeps the stored
                // PIN.
                var pin = string.Equals(exam.ReadElementValueSafe("BYOD"), "1", StringComparison.Ordinal) ? string.Empty : exam.ReadElementValueSafe("PIN");

                // Blank dates stay empty; other dates are parsed with the current culture and
                // rewritten as day/month/four-digit year. State must name an EExamStates member or
                // its number, or Enum.Parse throws. RequiresHumanMarking is true only when that
                // element converts to 1.
                var examDto = new ExamDto
                {
                    Id = exam.ReadElementValueSafe("ID"),
                    Keycode = exam.ReadElementValueSafe("Keycode"),
                    Pin = pin,
                    ExamName = exam.ReadElementValueSafe("AssessmentName"),
                    CentreName = exam.ReadElementValueSafe("CentreName"),
                    QualificationName = exam.ReadElementValueSafe("QualificationName"),
                    StartDate = string.IsNullOrWhiteSpace(exam.ReadElementValueSafe("StartDate")) ? string.Empty : DateTime.Parse(exam.ReadElementValueSafe("StartDate")).ToString("dd/MM/yyyy"),
                    EndDate = string.IsNullOrWhiteSpace(exam.ReadElementValueSafe("EndDate")) ? string.Empty : DateTime.Parse(exam.ReadElementValueSafe("EndDate")).ToString("dd/MM/yyyy"),
                    StartTime = exam.ReadElementValueSafe("StartTime"),
                    EndTime = exam.ReadElementValueSafe("EndTime"),
                    CandidateName = exam.ReadElementValueSafe("CandidateName"),
                    CandidateRef = exam.ReadElementValueSafe("CandidateRef"),
                    Uln = exam.ReadElementValueSafe("Uln"),
                    Duration = ConvertToNullableInt(exam.ReadElementValueSafe("Duration")),
                    State = (EExamStates)Enum.Parse(typeof(EExamStates), exam.ReadElementValueSafe("State")),
                    RequiresHumanMarking = ConvertToNullableInt(exam.ReadElementValueSafe("RequiresHumanMarking")) == 1
                };

                result.Add(examDto);
            }

            return result;
        }

        /// <summary>
        /// Sets the delivery path on the shared admin communications object, marks each listed
        /// exam's HTML locally, then requests one PDF covering all the keycodes. Keycodes must not
        /// be null, because the foreach would throw.
        /// </summary>
        public void GenerateCandidateReport(ReportSettings settings, string deliveryPath)
        {
            _adminCommunications.AssessmentDeliveryPath = deliveryPath;
            foreach (var examKeycode in settings.Keycodes)
            {
                _localExam.MarkHtmlExam(examKeycode);
            }
            // The keycodes travel as serialized XML, while the three flags go as separate "1" or
            // "0" strings because ReportSettings marks them XmlIgnore.
            _adminCommunications.GetPDFReportForExams(XmlHelper.SerializeToXml(settings), settings.ShowSummary ? "1" : "0", settings.ShowBreakdown ? "1" : "0", settings.ShowResultsSlips ? "1" : "0");
        }

        /// <summary>
        /// Checks the token set, builds an Exams element with one Exam element per keycode and
        /// starts the upload. The outcome arrives later through OnUploadExamsFinished: either at
        /// once with ApplicationNotLoginError, or from AdminCommunicationsReturnData when the reply
        /// comes back.
        /// </summary>
        public void UploadExams(UploadExamsTokenSet tokenSet, IEnumerable<string> keycodes, string saUrl, string suffix)
        {
            // AssessmentService.asmx is appended with no separator, so saUrl must already end with
            // one.
            var invigilateServiceUrl = saUrl = saUrl  + "AssessmentService.asmx";

            // A missing token set or a blank invigilate token reports a not-logged-in error
            // through the finished event and returns without contacting the server.
            if (tokenSet == null || string.IsNullOrEmpty(tokenSet.InvigilateToken.Trim()))
            {
                var pErrResponse = new UploadExamsResponse();
                pErrResponse.AddError(new Errors.SecureClientError(EErrorCodes.ApplicationNotLoginError));
                CallEvent(pErrResponse);
                return;
            }
            var examsNode = new XmlDocument();
            var rootNode = examsNode.CreateNode(XmlNodeType.Element, "Exams", string.Empty);
            // Each keycode becomes the text of its own Exam node, in input order; an empty
            // sequence gives an empty Exams node.
            foreach (var keycode in keycodes)
            {
                var child = examsNode.CreateNode(XmlNodeType.Element, "Exam", string.Empty);
                child.InnerText = keycode;
                rootNode.AppendChild(child);
            }

            // The handler is subscribed before the upload starts, so a reply raised during
            // UploadCachedExam is still caught. The handler removes itself after its first reply.
            _adminCommunications.ReturnData += AdminCommunicationsReturnData;
            // Positional arguments: encryption off, create the assessment service, and no
            // invigilate service URL.
            _adminCommunications.UploadCachedExam(tokenSet, rootNode, false, true, invigilateServiceUrl, suffix, null);
        }

        /// <summary>
        /// Follows the same flow as UploadExams, but also forwards the given invigilateServiceUrl.
        /// The saUrl-derived address is passed as url.
        /// </summary>
        public void UploadFailedExams(UploadExamsTokenSet tokenSet, IEnumerable<string> keycodes, string saUrl, string suffix, string invigilateServiceUrl)
        {
            var invigilateService = saUrl = saUrl + "AssessmentService.asmx";

            if (tokenSet == null || string.IsNullOrEmpty(tokenSet.InvigilateToken.Trim()))
            {
                var pErrResponse = new UploadExamsResponse();
                pErrResponse.AddError(new Errors.SecureClientError(EErrorCodes.ApplicationNotLoginError));
                CallEvent(pErrResponse);
                return;
            }
            var examsNode = new XmlDocument();
            var rootNode = examsNode.CreateNode(XmlNodeType.Element, "Exams", string.Empty);
            foreach (var keycode in keycodes)
            {
                var child = examsNode.CreateNode(XmlNodeType.Element, "Exam", string.Empty);
                child.InnerText = keycode;
                rootNode.AppendChild(child);
            }

            // Uses the same one-shot subscription as UploadExams; the handler unsubscribes on its
            // first reply.
            _adminCommunications.ReturnData += AdminCommunicationsReturnData;
            _adminCommunications.UploadCachedExam(
                token: tokenSet,
                examsNode: rootNode,
                enableEncryption: false,
                createAssessmentService: true,
                url: invigilateService,
                suffix: suffix,
                invigilateServiceUrl: invigilateServiceUrl);
        }

        /// <summary>
        /// Turns the keycodes into an array for the local admin store; ToArray throws on a null
        /// sequence.
        /// </summary>
        public void DeleteExams(IEnumerable<string> keycodes)
        {
            _localAdmin.DeleteExams(keycodes.ToArray());
        }

        /// <summary>
        /// Runs synchronously, downloading each permitted exam in the dictionary's enumeration
        /// order and raising a progress event after each one. For example, three exams give
        /// progress events with CurrentCount 1, 2 and 3, then a final event with Message "success".
        /// </summary>
        private void DownloadExamsInternalAsync(Dictionary<int, string> list, string username)
        {
            var response = new DownloadExamsResponse();
            response.TotalCount = list.Count;
            response.Message = "in-progress";
            foreach (var listItem in list)
            {
                var keycode = listItem.Value;
                var invigilateId = listItem.Key;
                // The hash input is the id's text followed directly by the keycode. For example,
                // id 12 with keycode ABC hashes "12ABC" with the salt.
                var hashedData = _helper.HashStringUTF8(invigilateId.ToString() + keycode, Salt);
                var validateKeycodeResult = _communications.ValidateKeycodeSync(keycode, hashedData, true, null);

                // KEEP validateKeycodeResult as a valid xml at all times
                var xmlDoc = new XmlDocument();
                // LoadXml throws if the reply is not XML. That ends the loop, so later exams are
                // not downloaded and no success event fires.
                xmlDoc.LoadXml(validateKeycodeResult);

                // '//' searches the whole document. If there is no token element, tokenNode is
                // null and DownloadExam receives a null token.
                var tokenNode = xmlDoc.SelectSingleNode("//token");
                var returnNode = xmlDoc.SelectSingleNode("//return");

                // Passes only the return element's XML when one is present, and otherwise the full
                // reply text.
                var validateResponse = returnNode == null ? validateKeycodeResult : xmlDoc.ImportNode(returnNode, true).OuterXml;

                _communications.AllowAsyncCalls = false;
                _communications.DownloadExam(username, keycode, tokenNode?.InnerText, hashedData, invigilateId, examDetails: validateResponse, clientInfo: string.Empty);

                // The same response object is updated and re-sent each time, so a listener that
                // keeps a reference sees later counts, not a snapshot.
                response.CurrentCount++;
                response.DownloadedKecodes.Add(keycode);
                OnDownloadExamsProgress?.Invoke(response);
            }
			
			// The closing event fires only when a listener is subscribed, and it reuses the same
			// object with Message changed.
			if (OnDownloadExamsProgress != null)
			{
				response.Message = "success";
                OnDownloadExamsProgress.Invoke(response);
			}
        }

        #region Private Methods

        /// <summary>
        /// Handles one upload reply. It unsubscribes first so it runs once per subscription, then
        /// builds an ExamUploadDto from each exam element. If the result element's errorCode is not
        /// "0", it adds an error. It then raises the finished event.
        /// </summary>
        private void AdminCommunicationsReturnData(string returnData)
        {
            _adminCommunications.ReturnData -= AdminCommunicationsReturnData;

            var response = new UploadExamsResponse();
            var xDoc = XDocument.Parse(returnData);

            // Matches elements named exam, with no namespace, at any depth.
            var examsNodes = xDoc.Descendants().Where(i => i.Name == "exam");

            foreach (var examNode in examsNodes)
            {
                // Every listed attribute must be present, because Attribute returns null for a
                // missing one and .Value would then throw.
                var examDto = new ExamUploadDto
                {
                    Keycode = examNode.Attribute("keycode").Value,
                    Result = examNode.Attribute("result").Value,
                    ErrorCode = Convert.ToInt32(examNode.Attribute("errorCode").Value),
                    ExamName = examNode.Attribute("examName").Value,
                    QualificationName = examNode.Attribute("qualificationName").Value,
                    CandidateName = examNode.Attribute("candidateName").Value,
                    Message = examNode.Value,
                };

                response.AddExam(examDto);
            }

            // Only the first element named result is read, and its errorCode is compared as text.
            var resultNode = xDoc.Descendants().FirstOrDefault(i => i.Name == "result");
            var resultError = resultNode.Attribute("errorCode").Value;
            if (resultError != "0")
            {
                // Enum.Parse accepts either a member name or its number, so "3" maps to the
                // EErrorCodes member whose value is 3.
                var err = (EErrorCodes)Enum.Parse(typeof(EErrorCodes), resultError);
                response.AddError(new Errors.SecureClientError(err));
            }

            CallEvent(response);
        }
        /// <summary>
        /// Sends the invigilate ids to the REST service and returns its reply. An ApiException is
        /// logged and replaced by an empty response; any other exception reaches
        /// DownloadExamsAsync.
        /// </summary>
        private async Task<SecureAssessResponse<List<int>>> CheckPermissionsAsync(Dictionary<int, string> examList, string token)
        {
            try
            {
                return await _restExamService.CheckPermissionsForDownloadExamsAsync(token, new List<int>(examList.Keys)).ConfigureAwait(false);
            }
            catch (ApiException e)
            {
                Logger.GetInstance().LogCriticalError(e.CustomErrorMessage, nameof(CheckPermissionsAsync));
                return new SecureAssessResponse<List<int>> { };
            }
        }

        /// <summary>
        /// Trims before converting, so "  7 " gives 7 and a blank string gives null; non-numeric
        /// text throws from Convert.ToInt32.
        /// </summary>
        private int? ConvertToNullableInt(string value)
        {
            return string.IsNullOrEmpty(value.Trim()) ? (int?)null : Convert.ToInt32(value.Trim());
        }

        /// <summary>
        /// The single place the finished event is raised, used both for early login errors and for
        /// parsed server replies.
        /// </summary>
        private void CallEvent(UploadExamsResponse response)
        {
            OnUploadExamsFinished?.Invoke(response);
        }

        #endregion
    }
}
