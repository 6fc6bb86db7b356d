namespace SecureClientCore
{
    using System;
    using System.Linq;
    using System.Xml;
    using SecureClientCore.Data;
    using SecureClientCore.Data.Services.Documents;
    using SecureClientCore.Local;
    using SecureClientCore.Logging;
    using SecureClientCore.Utility;
    using SecureClientCore.Web;
    using Surpass.Common.Windows.UnmanagedDlls;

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

        private const string NOT_YET_WRITTEN = "This admin console call is not written yet";

        private readonly IAssessmentService m_webService;
        private readonly IAssessmentServiceResolver m_serviceResolver;
        private readonly IDocumentsService m_documentsService;
        private readonly IHelperMethods m_helper;
        private readonly CLocalAdmin m_localAdmin;

        public CAdminCommunications(IAssessmentService webService, IAssessmentServiceResolver serviceResolver, IDocumentsService documentsService)
        {
            m_webService = webService;
            m_serviceResolver = serviceResolver;
            m_documentsService = documentsService;
            m_helper = new CHelperMethods(new UnmanagedDllFactory());
            m_localAdmin = new CLocalAdmin(new ExamMarkerController(), m_helper, DataBaseQueries.GetInstance());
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

        public void GetPDFReportForExams(string examKeycodes, string reportSummary, string reportBreakdown, string reportPassSlips)
        {
            throw new NotImplementedException(NOT_YET_WRITTEN);
        }

        public void DownloadExamsFromSecureAssess(string userName, string aList)
        {
            throw new NotImplementedException(NOT_YET_WRITTEN);
        }

        public void PackageToUsb()
        {
            throw new NotImplementedException(NOT_YET_WRITTEN);
        }

        public void UploadCachedExam(UploadExamsTokenSet token, XmlNode examsNode, bool enableEncryption, bool createAssessmentService, string url, string suffix, string invigilateServiceUrl)
        {
            throw new NotImplementedException(NOT_YET_WRITTEN);
        }

        public void SubmitExamsFromAdminConsole(XmlNode examsXML)
        {
            throw new NotImplementedException(NOT_YET_WRITTEN);
        }

        public void UploadFailedCachedExam(string token, XmlNode examsNode)
        {
            throw new NotImplementedException(NOT_YET_WRITTEN);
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
    }
}
