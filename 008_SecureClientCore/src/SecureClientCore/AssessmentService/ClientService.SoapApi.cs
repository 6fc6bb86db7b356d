#pragma warning disable CS1591
namespace SecureClientCore.AssessmentService
{
    using System.Xml.Serialization;
    using System.Web.Services.Protocols;
    using System.Web.Services;


    public partial class AssessmentService : System.Web.Services.Protocols.SoapHttpClientProtocol {

        /// <summary>
        /// Each event has its own delegate type, so a handler must match that type's signature;
        /// while nothing is subscribed, the event field stays null.
        /// </summary>
        public event SubmitExamForHtmlCompletedEventHandler SubmitExamForHtmlCompleted;

        public event UploadDocumentsForExamSessionForSecureClientResilenceCompletedEventHandler UploadDocumentsForExamSessionForSecureClientResilenceCompleted;

        public event CreateContentPackageForExamInstanceCompletedEventHandler CreateContentPackageForExamInstanceCompleted;

        public event DownloadItemContentPackageCompletedEventHandler DownloadItemContentPackageCompleted;

        public event CreatePackageForDocumentInstanceCompletedEventHandler CreatePackageForDocumentInstanceCompleted;

        public event DownloadExamSessionDocumentsCompletedEventHandler DownloadExamSessionDocumentsCompleted;

    }
}
#pragma warning restore CS1591
