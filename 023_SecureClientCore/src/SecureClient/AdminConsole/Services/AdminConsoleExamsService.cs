/*
 * Handles exam management for the admin console: remote download with a permission check, a
 * listing of locally stored exams, candidate reports, uploads and deletion. DownloadExamsAsync
 * parses a keycode and exam id list and asks the REST service which ids the token may download. It
 * reports the refused keycodes, then downloads the rest one at a time on a worker thread, raising
 * progress events. Both upload methods build an XML node of keycodes, subscribe a handler to the
 * shared admin communications ReturnData event and hand the node over. That handler parses the
 * reply, unsubscribes itself and raises OnUploadExamsFinished. GetAllExams maps the local admin
 * XML rows to ExamDto objects.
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
        readonly ILocalExam _localExam;
        readonly ICLocalAdmin _localAdmin;
        readonly IAdminCommunications _adminCommunications;
        readonly ICommunications _communications;
        readonly IHelperMethods _helper;
        /// <summary>
        /// Salt given to the helper's UTF-8 hash when building each exam's verification value;
        /// changing it changes every verification string sent to ValidateKeycodeSync and
        /// DownloadExam.
        /// </summary>
        readonly string Salt = "SofiaAndRosie";
        readonly IAdminConsoleRestExamService _restExamService;

        public AdminConsoleExamsService(ICLocalAdmin localAdmin, IAdminCommunications adminCommunications, ICommunications communications, IHelperMethods helper, ILocalExam localExam, IAdminConsoleRestExamService restExamService)
        {
            _localAdmin = localAdmin;
            _adminCommunications = adminCommunications;
            _localExam = localExam;
            _communications = communications;
            _restExamService = restExamService;
            _helper = helper;
        }

        public event OnUploadExamsFinishedEventHandler OnUploadExamsFinished;
        public event OnDownloadExamsProgressEventHandler OnDownloadExamsProgress;
        public event OnDownloadExamsPermissionsCheckEventHandler OnDownloadExamsPermissionsCheck;
        public event OnDownloadExamsStartedEventHandler OnDownloadExamsStarted;

        /// <summary>
        /// Entries are joined by '*' and each is "keycode,examId", so "AB12,7*CD34,9" yields {7:
        /// "AB12", 9: "CD34"}. A null list gives an empty dictionary, but the permission check
        /// still runs. A repeated exam id makes Dictionary.Add throw, and an entry without a comma
        /// fails on the index.
        /// </summary>
        public async Task DownloadExamsAsync(string list, string username, string token)
        {
            var examList = new Dictionary<int, string>();

            if (list != null)
            {
                string[] splitValues = list.Split('*');
                for (var examIndex = 0; examIndex < splitValues.Length; examIndex++)
                {
                    string[] keycodeAndExamId = splitValues[examIndex].Split(',');
                    // The exam id is the key and the keycode the value; a non-numeric id makes
                    // int.Parse throw a FormatException.
                    examList.Add(int.Parse(keycodeAndExamId[1], CultureInfo.CurrentCulture), keycodeAndExamId[0]);
                }
            }

            var response = await CheckPermissionsAndFilterOutKeycodesWithNoRightsAsync(examList, token).ConfigureAwait(false);

            var listOfKeycodes = new List<string>();
            // Iterates a ToList copy because removing entries from the dictionary while
            // enumerating it directly would throw. Every id missing from the allowed list is
            // dropped, and its keycode is kept in upper case for the permissions-check event.
            foreach (var examKeycode in examList.ToList())
            {

                if (response.Return.Contains(examKeycode.Key) == false)
                {
                    examList.Remove(examKeycode.Key);
                    listOfKeycodes.Add(examKeycode.Value.ToUpperInvariant());
                }
            }

            // If any exam survives, the started and permissions-check events and the whole
            // download run on a thread-pool thread, and this await finishes only after every exam
            // is processed. Otherwise only the refused keycodes are reported, on the caller's
            // thread.
            if (examList.Any())
                await Task.Run(() =>
                {

                    OnDownloadExamsStartedEventHandler started = this.OnDownloadExamsStarted;
                    if (started != null)
                        started();
                    OnDownloadExamsPermissionsCheckEventHandler permissionsCheck = this.OnDownloadExamsPermissionsCheck;
                    if (permissionsCheck != null && listOfKeycodes.Any())
                        permissionsCheck(listOfKeycodes);
                    // Marks the worker thread as background so it does not keep the process alive
                    // while downloads run.
                    Thread.CurrentThread.IsBackground = true;
                    this.DownloadExams(examList, username);
                }).ConfigureAwait(false);
            else if (this.OnDownloadExamsPermissionsCheck != null && listOfKeycodes.Any())
                this.OnDownloadExamsPermissionsCheck.Invoke(listOfKeycodes);
        }

        /// <summary>
        /// An ApiException is logged as critical and turned into a default response, so
        /// DownloadExamsAsync carries on with the filtering step. Other exception types propagate
        /// to the caller.
        /// </summary>
        private async Task<SecureAssessResponse<List<int>>> CheckPermissionsAndFilterOutKeycodesWithNoRightsAsync(Dictionary<int, string> examList, string token)
        {
            try
            {
                var result = await _restExamService.CheckPermissionsForDownloadExamsAsync(token, new List<int>(examList.Keys)).ConfigureAwait(false);
                return result;
            }
            catch (ApiException ex)
            {
                Logger.GetInstance().LogCriticalError(ex.CustomErrorMessage, "SecureClient.AdminConsole.Services.AdminConsoleExamsService", "CheckPermissionsAndFilterOutKeycodesWithNoRightsAsync",
                    103);
                return new SecureAssessResponse<List<int>>();
            }
        }

        public IEnumerable<ExamDto> GetAllExams()
        {

            // Rows are read from Root/messages/row/Qualification; rows outside that path are
            // ignored.
            var examsDocument = XDocument.Parse(_localAdmin.GetExams());

            var exams = examsDocument.Root.Elements("messages").Elements("row").Elements("Qualification");

            var result = new List<ExamDto>();

            foreach (var exam in exams)
            {
                // The pin is blanked only when Exam_Pin_Hidden is "1", compared
                // case-insensitively.
                var hidePin = string.Equals(exam.ReadElementValueSafe("Exam_Pin_Hidden"), "1", StringComparison.OrdinalIgnoreCase);
                var pin = hidePin ? string.Empty : exam.ReadElementValueSafe("ExamPin");

                // Blank dates become empty strings. Other dates go through DateTime.Parse with the
                // current culture and are rewritten as yyyy-MM-dd. An Exam_State that names no
                // EExamStates member makes Enum.Parse throw. RequiresHumanMarking is true only
                // when Qualification_Mark_Status converts to exactly 1.
                var examToAdd = new ExamDto
                {
                    Id = exam.ReadElementValueSafe("Exam_Id"),
                    Keycode = exam.ReadElementValueSafe("Exam_Keycode"),
                    Pin = pin,
                    ExamName = exam.ReadElementValueSafe("Exam_Name"),
                    CentreName = exam.ReadElementValueSafe("Centre_Name"),
                    QualificationName = exam.ReadElementValueSafe("Qualification_Name"),
                    StartDate = string.IsNullOrWhiteSpace(exam.ReadElementValueSafe("Exam_Start_Date")) ? string.Empty : DateTime.Parse(exam.ReadElementValueSafe("Exam_Start_Date")).ToString("yyyy-MM-dd"),
                    EndDate = string.IsNullOrWhiteSpace(exam.ReadElementValueSafe("Exam_End_Date")) ? string.Empty : DateTime.Parse(exam.ReadElementValueSafe("Exam_End_Date")).ToString("yyyy-MM-dd"),
                    StartTime = exam.ReadElementValueSafe("Exam_Start_Time"),
                    EndTime = exam.ReadElementValueSafe("Exam_End_Time"),
                    CandidateName = exam.ReadElementValueSafe("EU_Name"),
                    CandidateRef = exam.ReadElementValueSafe("EU_Candidate_Ref"),
                    Uln = exam.ReadElementValueSafe("Learner_ULN"),
                    Duration = ConvertToNullableIntOrNull(exam.ReadElementValueSafe("Exam_Duration")),
                    State = (EExamStates)Enum.Parse(typeof(EExamStates), exam.ReadElementValueSafe("Exam_State")),
                    RequiresHumanMarking = ConvertToNullableIntOrNull(exam.ReadElementValueSafe("Qualification_Mark_Status")) == 1
                };

                result.Add(examToAdd);
            }

            return result;
        }

        public void GenerateCandidateReport(ReportSettings settings, string deliveryPath)
        {
            // The delivery path is set on the shared admin communications object before any work,
            // so the marking and report calls below run with it in place.
            _adminCommunications.AssessmentDeliveryPath = deliveryPath;
            var keycodes = settings.Keycodes;

            // Every keycode is marked locally before the single PDF report request is made.
            for (int i = 0; i < keycodes.Length; i++)
            {
                var keycode = keycodes[i];
                _localExam.MarkHtmlExam(keycode);
            }

            // The three display options are sent as "1" or "0" strings alongside the serialized
            // settings.
            _adminCommunications.GetPDFReportForExams(settings.SerializeToXml(), settings.ShowSummary ? "1" : "0", settings.ShowBreakdown ? "1" : "0",
                settings.ShowResultsSlips ? "1" : "0");
        }

        public void UploadExams(UploadExamsTokenSet tokenSet, IEnumerable<string> keycodes, string saUrl, string suffix)
        {
            var baseSaUrl = saUrl + "api/assessmentproxy/uploadexams";
            saUrl = baseSaUrl;

            // A missing token set or a blank invigilate token sends nothing. The caller gets a
            // CentreNotAuthorised error straight away through the finished event.
            if (tokenSet == null ||
                string.IsNullOrEmpty(tokenSet.InvigilateToken.Trim()))
            {
                var internalResponse = new UploadExamsResponse();
                UploadExamsResponse examsResponse = internalResponse;
                examsResponse.AddError(new Errors.SecureClientError(EErrorCodes.CentreNotAuthorised));
                HandleOnUploadExamFinishedEvent(examsResponse);
                return;
            }

            // Builds an a_aKeycodes element with one k child per keycode. The element is created
            // by the document but not appended to it; only the node itself is passed on.
            var formPostValues = new XmlDocument();
            var rootNode = formPostValues.CreateNode(XmlNodeType.Element, "a_aKeycodes", string.Empty);
            foreach (var keycode in keycodes)
            {
                var valueNode = formPostValues.CreateNode(XmlNodeType.Element, "k", string.Empty);
                valueNode.InnerText = keycode;
                rootNode.AppendChild(valueNode);
            }

            // The handler must be subscribed before the upload starts. It removes itself on the
            // first ReturnData reply, so each call pairs one subscription with one reply.
            _adminCommunications.ReturnData += OnUploadCachedExamMarkInDatabaseComplete;
            _adminCommunications.UploadCachedExam(tokenSet, rootNode, false, true, baseSaUrl, suffix, null);
        }

        /// <summary>
        /// Follows the same flow as UploadExams but posts to the extractandsubmitexams endpoint. It
        /// uses a_aExams and exmKeyCde element names and also passes the invigilate service URL.
        /// </summary>
        public void UploadFailedExams(UploadExamsTokenSet tokenSet, IEnumerable<string> keycodes, string saUrl, string suffix, string invigilateServiceUrl)
        {
            var baseSaUrl = saUrl + "api/assessmentproxy/extractandsubmitexams";
            saUrl = baseSaUrl;

            if (tokenSet == null ||
                string.IsNullOrEmpty(tokenSet.InvigilateToken.Trim()))
            {
                var internalReponse = new UploadExamsResponse();
                UploadExamsResponse examsResponse = internalReponse;
                examsResponse.AddError(new Errors.SecureClientError(EErrorCodes.CentreNotAuthorised));
                HandleOnUploadExamFinishedEvent(examsResponse);
                return;
            }

            var formPostValues = new XmlDocument();
            var rootNode = formPostValues.CreateNode(XmlNodeType.Element, "a_aExams", string.Empty);
            foreach (var keycode in keycodes)
            {
                var valueNode = formPostValues.CreateNode(XmlNodeType.Element, "exmKeyCde", string.Empty);
                valueNode.InnerText = keycode;
                rootNode.AppendChild(valueNode);
            }

            _adminCommunications.ReturnData += OnUploadCachedExamMarkInDatabaseComplete;
            _adminCommunications.UploadCachedExam(tokenSet, rootNode, false, true, baseSaUrl, suffix, invigilateServiceUrl);
        }

        /// <summary>
        /// Materialises the keycodes into an array for the local admin store.
        /// </summary>
        public void DeleteExams(IEnumerable<string> keycodes) => _localAdmin.DeleteExams(keycodes.ToArray());

        private void DownloadExams(Dictionary<int, string> examList, string username)
        {
            string keycode = null;
            string keycodeVerification = null;
            string returnMessage = null;
            var downloadExamsResponse = new DownloadExamsResponse();
            XmlNode fscCache = null;

            // One response object is reused for the whole run, so every progress event sees the
            // cumulative count and keycode list.
            downloadExamsResponse.TotalCount = examList.Count;
            downloadExamsResponse.Message = "Downloading exams";

            foreach (var exam in examList)
            {
                var doc = new XmlDocument();
                keycode = exam.Value;
                // The hash input is the exam id followed by the keycode: id 7 with keycode "AB12"
                // hashes "7AB12" with Salt.
                string documentElementId = exam.Key.ToString() + keycode;
                keycodeVerification = _helper.HashStringUTF8(documentElementId, Salt);
                returnMessage = _communications.ValidateKeycodeSync(keycode, keycodeVerification, true, null);

                // The validation reply must be well-formed XML or LoadXml throws. The fsccache
                // text is null when that node is absent.
                doc.LoadXml(returnMessage);
                fscCache = doc.SelectSingleNode("/message/fsccache");
                var messageFsc = fscCache?.InnerText;

                // When a /message/row node exists, only its outer XML is passed to DownloadExam;
                // otherwise the full validation reply is passed.
                fscCache = doc.SelectSingleNode("/message/row");
                if (fscCache != null)
                {
                    returnMessage = doc.ImportNode(fscCache, true).OuterXml;
                }

                // Async calls are switched off again on every iteration, immediately before each
                // download call.
                _communications.AllowAsyncCalls = false;
                _communications.DownloadExam(username, keycode, messageFsc, keycodeVerification, exam.Key, returnMessage, string.Empty);


                // The count and keycode list only advance when a progress listener is attached.
                if (this.OnDownloadExamsProgress != null)
                {
                    downloadExamsResponse.CurrentCount = ++downloadExamsResponse.CurrentCount;
                    downloadExamsResponse.DownloadedKecodes.Add(keycode);
                    this.OnDownloadExamsProgress(downloadExamsResponse);
                }
            }

            // A final progress event with a completion message follows the loop, carrying the same
            // response object.
            if (this.OnDownloadExamsProgress != null)
            {
                downloadExamsResponse.Message = "DownloadExamsProgress successfully completed";
                this.OnDownloadExamsProgress.Invoke(downloadExamsResponse);
            }
        }

        /// <summary>
        /// Each examInfo element becomes an ExamUploadDto built from its attributes, with the
        /// element's text as the message. Any missing attribute makes the Value access throw.
        /// </summary>
        private void OnUploadCachedExamMarkInDatabaseComplete(string xml)
        {
            _adminCommunications.ReturnData -= OnUploadCachedExamMarkInDatabaseComplete;

            var examsResponse = new UploadExamsResponse();
            var uploadExamResponseSummary = XDocument.Parse(xml);

            foreach (var element in uploadExamResponseSummary.Descendants().Where(x => x.Name == "examInfo"))
            {
                var examUpload = new ExamUploadDto
                {
                    Keycode = element.Attribute("keyCde").Value,
                    Result = element.Attribute("result").Value,
                    ErrorCode = Convert.ToInt32(element.Attribute("error").Value),
                    ExamName = element.Attribute("examName").Value,
                    QualificationName = element.Attribute("qulaname").Value,
                    CandidateName = element.Attribute("eucAddress").Value,
                    Message = element.Value
                };

                examsResponse.AddExam(examUpload);
            }

            // An outcome error of "0" means success. Any other value is parsed as an EErrorCodes
            // name or number and added as an error, while the per-exam results are still reported.
            var error = uploadExamResponseSummary.Descendants().FirstOrDefault(x => x.Name == "outcome").Attribute("error").Value;
            if (error != "0")
            {
                var secureClientCoreError = (EErrorCodes)Enum.Parse(typeof(EErrorCodes), error);
                examsResponse.AddError(new Errors.SecureClientError(secureClientCoreError));
            }

            HandleOnUploadExamFinishedEvent(examsResponse);
        }

        /// <summary>
        /// Trims the input and returns null for empty or whitespace text, so " 45 " gives 45 and "
        /// " gives null. Non-numeric text makes Convert.ToInt32 throw.
        /// </summary>
        private int? ConvertToNullableIntOrNull(string s)
        {
            if (string.IsNullOrEmpty(s.Trim()))
                return null;
            return Convert.ToInt32(s.Trim());
        }

        /// <summary>
        /// The event is raised only when a subscriber exists, so an upload with no listener
        /// completes silently.
        /// </summary>
        private void HandleOnUploadExamFinishedEvent(UploadExamsResponse examsResponse)
        {
            if (this.OnUploadExamsFinished != null)
                this.OnUploadExamsFinished(examsResponse);
        }
    }
}
