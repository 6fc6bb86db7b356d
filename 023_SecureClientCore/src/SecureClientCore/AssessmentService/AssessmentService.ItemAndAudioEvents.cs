/*
 * Adds six completion events to the partial SOAP client proxy class, one each for section
 * percentage, file-attach item data, audio upload, audio download, item submission and log
 * messages, each typed by its own handler delegate.
 */
namespace SecureClientCore.AssessmentService {
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    
    
    public partial class AssessmentService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        public event GetSectionPercentageCompletedEventHandler GetSectionPercentageCompleted;
        
        public event GetFileAttachItemsDataCompletedEventHandler GetFileAttachItemsDataCompleted;
        
        /// <summary>
        /// Upload and download have separate events, so a handler attached to one is not raised by
        /// the other.
        /// </summary>
        public event UploadAudioCompletedEventHandler UploadAudioCompleted;
        
        public event DownloadAudioCompletedEventHandler DownloadAudioCompleted;
        
        public event SubmitItemCompletedEventHandler SubmitItemCompleted;
        
        public event LogMessageCompletedEventHandler LogMessageCompleted;
    }
}
