namespace SecureClientCore.AssessmentService {
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    
    
    public partial class AssessmentService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <remarks/>
        public event MarkExamForQualityReviewCompletedEventHandler MarkExamForQualityReviewCompleted;
        
        /// <remarks/>
        public event GetTestScoringDetailsCompletedEventHandler GetTestScoringDetailsCompleted;
        
        /// <remarks/>
        public event ResetQualityReviewExamCompletedEventHandler ResetQualityReviewExamCompleted;
        
        /// <remarks/>
        public event DownloadQualityReviewCommentsCompletedEventHandler DownloadQualityReviewCommentsCompleted;
        
        /// <remarks/>
        public event SubmitSectionCompletedEventHandler SubmitSectionCompleted;
        
        /// <remarks/>
        public event SubmitSectionOutcomeCompletedEventHandler SubmitSectionOutcomeCompleted;
    }
}
