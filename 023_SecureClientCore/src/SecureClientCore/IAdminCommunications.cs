/*
 * Declares the admin-console side of communications: operations to download, upload, submit,
 * delete, report on, time and set PINs for exams, plus events that return data, request
 * SecureClient and PDF report windows, and raise admin errors. ReturnData uses the same delegate
 * type as ICommunications.ReturnData, so one handler signature fits both. Dispose is declared
 * directly rather than through IDisposable.
 */
using System.Xml;
using SecureClientCore.CommandLineArgs;

namespace SecureClientCore
{
    public interface IAdminCommunications
    {
        event CCommunicationsCommon.ReturnDataEventHandler ReturnData;

        event CAdminCommunications.RequestSecureClientWindowEvent RequestSecureClientWindow;

        event CAdminCommunications.RequestSecureClientPdfReportWindowEvent RequestSecureClientPdfReportWindow;

        event CAdminCommunications.RaiseErrorForAdminConsole RaiseAdminError;

        string AssessmentDeliveryPath { get; set; }
        void DownloadExamsFromSecureAssess(string userName, string aList);
        void GetExamsForConsole();
        void ShowDownloadExamsWindow(string userName, string token);
        void PackageToUsb();
        /// <summary>
        /// The last three parameters default to null, so a caller may omit the url, suffix and
        /// invigilate service url and pass only the token set, exams node and two flags.
        /// </summary>
        void UploadCachedExam(UploadExamsTokenSet token, XmlNode examsNode, bool enableEncryption, bool createAssessmentService, string url = null, string suffix = null, string invigilateServiceUrl = null);
        void SubmitExamsFromAdminConsole(XmlNode examsXML);
        void UpdateExamDuration(string keycode, string duration, string reason);
        void DeleteExams(string examsXmlString);
        void GetPDFReportForExams(string examKeycodes, string reportSummary, string reportBreakdown, string reportPassSlips);
        void UploadFailedCachedExam(string token, XmlNode examsNode);
        void SetPinForExam(string keycode, string pin);
        void ShowAdminLogInScreen();
        void GetReportForExams(string keycodes);

        void Dispose();

    }
}
