namespace SecureClientCore
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Security;
    using System.Text;
    using System.Xml;
    using SecureClientCore.Data;
    using SecureClientCore.Data.Services.Documents;
    using SecureClientCore.Local;
    using SecureClientCore.Logging;
    using SecureClientCore.Sync.JobRunner.Jobs;
    using SecureClientCore.Utility;
    using SecureClientCore.Web;
    using Surpass.Common.Windows.UnmanagedDlls;
    using ZALNOLIA.SecureAssess.Core;
    using ZALNOLIA.SecureAssess.Core.DocumentReport;

    /// <summary>
    /// The admin console's communication layer: the console page's calls on the exams held locally (list, report,
    /// PIN, duration, delete) answered through the ReturnData event, and its requests for the client's windows.
    /// </summary>
    public class CAdminCommunications : IAdminCommunications
    {
        public delegate void RequestSecureClientWindowEvent(string username, string token);

        public delegate void RequestSecureClientPdfReportWindowEvent(bool isTopMost);

        public delegate void RaiseErrorForAdminConsole(string errorMessage);

        public event CCommunicationsCommon.ReturnDataEventHandler ReturnData;

        public event RequestSecureClientWindowEvent RequestSecureClientWindow;

        public event RequestSecureClientPdfReportWindowEvent RequestSecureClientPdfReportWindow;

        public event RaiseErrorForAdminConsole RaiseAdminError;

        public static IConstantsFactory ConstantsFactory = new CConstantsFactory();

        /// <summary>
        /// The language the PDF reports are written in: a language of the delivery's aliasing definition, named as
        /// 016 takes it (two to four letters).
        /// </summary>
        private const string REPORT_LANGUAGE = "en";

        private readonly IAssessmentService m_webService;
        private readonly IAssessmentServiceResolver m_serviceResolver;
        private readonly IDocumentsService m_documentsService;
        private readonly IServiceFactory m_serviceFactory;
        private readonly ICommunications m_communications;
        private readonly IHelperMethods m_helper;
        private readonly CLocalAdmin m_localAdmin;

        /// <param name="serviceFactory">Gives the services an exam is uploaded with (the sync's upload job).</param>
        /// <param name="communications">The candidate layer that validates and downloads the exams the invigilator picks
        /// (DownloadExamsFromSecureAssess); without it that call answers an error.</param>
        public CAdminCommunications(IAssessmentService webService, IAssessmentServiceResolver serviceResolver, IDocumentsService documentsService,
            IServiceFactory serviceFactory, ICommunications communications = null)
        {
            m_webService = webService;
            m_serviceResolver = serviceResolver;
            m_documentsService = documentsService;
            m_serviceFactory = serviceFactory;
            m_communications = communications;
            m_helper = new CHelperMethods(new UnmanagedDllFactory());
            m_localAdmin = new CLocalAdmin(new ExamMarkerController(), m_helper, DataBaseQueries.GetInstance());
            m_localAdmin.m_ReportProgress += data => ReturnData?.Invoke(data);
            m_localAdmin.m_ReportError += data => ReturnData?.Invoke(data);
        }

        public string AssessmentDeliveryPath { get; set; }

        public void GetExamsForConsole()
        {
            Answer(() => m_localAdmin.GetExams());
        }

        public void GetReportForExams(string keycodes)
        {
            Answer(() => m_localAdmin.GetReports(ReadKeycodes(keycodes)));
        }

        public void SetPinForExam(string keycode, string pin)
        {
            Answer(() => m_localAdmin.SetPinForExam(keycode, pin));
        }

        public void UpdateExamDuration(string keycode, string duration, string reason)
        {
            Answer(() => m_localAdmin.UpdateDurationForExam(keycode, duration, reason));
        }

        public void DeleteExams(string examsXmlString)
        {
            Answer(() =>
            {
                m_localAdmin.DeleteExams(ReadKeycodes(examsXmlString));
                return m_helper.BuildSuccessfulResult(string.Empty);
            });
        }

        public void ShowAdminLogInScreen()
        {
            RequestSecureClientWindow?.Invoke(string.Empty, string.Empty);
        }

        public void ShowDownloadExamsWindow(string userName, string token)
        {
            RequestSecureClientWindow?.Invoke(userName, token);
        }

        /// <summary>
        /// Writes the chosen PDF reports (exam summary, breakdown, result slips: "1" selects one) of the listed exams
        /// from their local results (019's document report), shows the last one and answers the reports written.
        /// </summary>
        public void GetPDFReportForExams(string examKeycodes, string reportSummary, string reportBreakdown, string reportPassSlips)
        {
            Answer(() =>
            {
                var reportData = m_localAdmin.GetReports(ReadKeycodes(examKeycodes));

                // the aliasing controller takes the delivery path's folder part up to its last '\': the program folder,
                // whose own separators are '\' only on Windows
                var programFolder = AppDomain.CurrentDomain.BaseDirectory;
                var deliveryPath = AssessmentDeliveryPath.Replace(programFolder, programFolder.Replace(Path.DirectorySeparatorChar, '\\'));
                var aliasingController = new CSecureClientAliasingController();
                var aliasingXml = aliasingController.UpdateAliasingFile(deliveryPath, REPORT_LANGUAGE, string.Empty, false);

                var reportController = new CDocumentReportController();
                var reports = new[]
                {
                    new KeyValuePair<string, string>(reportSummary, CDocumentReportName.ExamSummary),
                    new KeyValuePair<string, string>(reportBreakdown, CDocumentReportName.ExamBreakdown),
                    new KeyValuePair<string, string>(reportPassSlips, CDocumentReportName.ResultsSlips),
                };
                foreach (var report in reports.Where(r => r.Key == "1"))
                {
                    reportController.GeneratePDFDocuments(reportData, examKeycodes, report.Value, REPORT_LANGUAGE, aliasingXml, aliasingController.ClientName);
                }

                if (!string.IsNullOrEmpty(reportController.PdfInstance))
                {
                    RequestSecureClientPdfReportWindow?.Invoke(true);
                    reportController.ShowPdf();
                }

                return reportController.BuildReturn();
            });
        }

        /// <summary>
        /// Downloads the exams the invigilator picked ("keycode¬examInstanceId" pairs joined by ':'): each keycode is
        /// validated (pre-cache) and its exam downloaded through the candidate layer; each one is answered as it is done.
        /// </summary>
        public void DownloadExamsFromSecureAssess(string userName, string aList)
        {
            if (m_communications == null)
            {
                Answer(() => throw new CCoreException(EErrorCodes.WebServiceFailed));
                return;
            }

            foreach (var exam in (aList ?? string.Empty).Split(new[] { ':' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var examData = exam.Split('¬');
                var keycode = examData[0];
                var examInstanceId = int.Parse(examData[1]);

                Answer(() =>
                {
                    var hash = m_helper.HashStringUTF8(examInstanceId + keycode, CoreConstants.EncryptionSaltToUseWhenHashingExamInstanceIds);
                    var validateKeycodeResult = m_communications.ValidateKeycodeSync(keycode, hash, true, null);

                    var validateResponse = new XmlDocument();
                    validateResponse.LoadXml(validateKeycodeResult);
                    var tokenNode = validateResponse.SelectSingleNode("//token");
                    var returnNode = validateResponse.SelectSingleNode("//return");

                    m_communications.AllowAsyncCalls = false;
                    m_communications.DownloadExam(userName, keycode, tokenNode?.InnerText, hash, examInstanceId,
                        returnNode == null ? validateKeycodeResult : returnNode.OuterXml, string.Empty);

                    return m_helper.BuildSuccessfulResult(keycode);
                });
            }
        }

        /// <summary>
        /// Copies the local exam store to the first removable drive that is ready; the copy's progress is answered as it goes.
        /// </summary>
        public void PackageToUsb()
        {
            var usbDrive = DriveInfo.GetDrives().FirstOrDefault(drive => drive.DriveType == DriveType.Removable && drive.IsReady);
            if (usbDrive == null)
            {
                ReturnData?.Invoke(m_helper.BuildMemoryStickErrorReturn("No memory stick was found.", (int)EErrorCodes.FileNotFound));
                return;
            }

            m_localAdmin.CopyExamsToUsb(new DirectoryInfo(ConstantsFactory.GetConstants().LOCAL_FILESTORAGE_PATH), usbDrive.RootDirectory, true, false);
        }

        /// <summary>
        /// Uploads the listed exams' results now, each with the sync's upload job; with createAssessmentService the exams
        /// go to the assessment service at url (for the centre suffix). Answers one &lt;exam&gt; per keycode.
        /// </summary>
        public void UploadCachedExam(UploadExamsTokenSet token, XmlNode examsNode, bool enableEncryption, bool createAssessmentService, string url = null, string suffix = null, string invigilateServiceUrl = null)
        {
            IServiceFactory serviceFactory = createAssessmentService && !string.IsNullOrEmpty(url)
                ? new UrlAssessmentServiceFactory(m_serviceFactory, url, suffix ?? string.Empty)
                : m_serviceFactory;

            var data = DataBaseQueries.GetInstance();
            var examsResult = new StringBuilder();
            var failed = false;

            foreach (var keycode in ReadKeycodes(examsNode.OuterXml))
            {
                var job = new CUploadExamJob { KeyCode = keycode };
                job.Run(data, serviceFactory);

                data.GetCandidateInfo(keycode, out var examName, out var qualificationName, out var candidateName);
                var error = job.Errors.FirstOrDefault();
                failed |= error != null;

                examsResult.AppendFormat("<exam keycode=\"{0}\" result=\"{1}\" errorCode=\"{2}\" examName=\"{3}\" qualificationName=\"{4}\" candidateName=\"{5}\">{6}</exam>",
                    Escape(keycode), error == null ? "Uploaded" : "Failed", error?.ErrorCode ?? 0, Escape(examName), Escape(qualificationName),
                    Escape(candidateName), Escape(error?.Message ?? string.Empty));
            }

            ReturnData?.Invoke(string.Format("<result errorCode=\"{0}\"><exams>{1}</exams></result>",
                failed ? (int)EErrorCodes.UPLOADEXAMRESPONSESFAILEDID : 0, examsResult));
        }

        /// <summary>
        /// The admin console ends the listed exams: they are set submitted and their results uploaded.
        /// </summary>
        public void SubmitExamsFromAdminConsole(XmlNode examsXML)
        {
            foreach (var keycode in ReadKeycodes(examsXML.OuterXml))
            {
                m_localAdmin.setExamState(keycode, (int)EExamStates.Exam_Submitted);
            }

            UploadCachedExam(new UploadExamsTokenSet(), examsXML, false, false);
        }

        /// <summary>
        /// Uploads again the listed exams whose upload failed.
        /// </summary>
        public void UploadFailedCachedExam(string token, XmlNode examsNode)
        {
            UploadCachedExam(new UploadExamsTokenSet { InvigilateToken = token }, examsNode, false, false);
        }

        public void Dispose()
        {
            m_localAdmin.Dispose();
        }

        /// <summary>
        /// The keycodes of an exams list: the text of each element that has no child elements.
        /// </summary>
        private static string[] ReadKeycodes(string examsXml)
        {
            var doc = new XmlDocument();
            doc.LoadXml(examsXml.TrimStart().StartsWith("<") ? examsXml : "<exams>" + examsXml + "</exams>");
            return doc.SelectNodes("//*[not(*)]").Cast<XmlNode>()
                .Select(node => node.InnerText.Trim())
                .Where(keycode => keycode.Length > 0)
                .ToArray();
        }

        private static string Escape(string value)
        {
            return SecurityElement.Escape(value ?? string.Empty);
        }

        private void Answer(Func<string> call)
        {
            string result;
            try
            {
                result = call();
            }
            catch (CCoreException ex)
            {
                Logger.GetInstance().LogException(ex, nameof(CAdminCommunications), "Answer");
                result = m_helper.BuildFullReturn(ex.Message, ex.ErrorCode);
                RaiseAdminError?.Invoke(ex.Message);
            }

            ReturnData?.Invoke(result);
        }

        /// <summary>
        /// The services of the default factory, except the assessment service: the one at the given url.
        /// </summary>
        private sealed class UrlAssessmentServiceFactory : IServiceFactory
        {
            private readonly IServiceFactory m_serviceFactory;
            private readonly string m_url;
            private readonly string m_suffix;

            public UrlAssessmentServiceFactory(IServiceFactory serviceFactory, string url, string suffix)
            {
                m_serviceFactory = serviceFactory;
                m_url = url;
                m_suffix = suffix;
            }

            public IAssessmentService GetAssessmentService(string keyCode)
            {
                return CAssessmentServiceWeb.CreateInstance(m_url, m_suffix);
            }

            public IAssessmentService GetAssessmentServiceHTML(string keyCode)
            {
                return CAssessmentServiceWebHTML.CreateInstance(m_url, m_suffix);
            }

            public IMembershipService GetMembershipService(string keyCode)
            {
                return m_serviceFactory.GetMembershipService(keyCode);
            }

            public IInvigilateService GetInvigilateService(string keyCode)
            {
                return m_serviceFactory.GetInvigilateService(keyCode);
            }
        }
    }
}
