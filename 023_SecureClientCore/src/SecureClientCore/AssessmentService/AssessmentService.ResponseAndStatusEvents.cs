namespace SecureClientCore.AssessmentService {
    using System.Xml.Serialization;
    using System.Web.Services.Protocols;
    
    
    /// <remarks/>
    public partial class AssessmentService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        /// <remarks/>
        public event SetExamUserNavigationAndItemResponsesForSecureClientResiliance_v2CompletedEventHandler SetExamUserNavigationAndItemResponsesForSecureClientResiliance_v2Completed;
        
        /// <remarks/>
        public event GetItemResponseCompletedEventHandler GetItemResponseCompleted;
        
        /// <remarks/>
        public event GetItemResultCompletedEventHandler GetItemResultCompleted;
        
        /// <remarks/>
        public event GetExamInstanceStatusCompletedEventHandler GetExamInstanceStatusCompleted;
        
        /// <remarks/>
        public event GetExamInstanceStatusFromKeycodeCompletedEventHandler GetExamInstanceStatusFromKeycodeCompleted;
        
        /// <remarks/>
        public event SubmitExamCompletedEventHandler SubmitExamCompleted;
    }
}
