namespace SecureClientCore.AssessmentService {
    using System.Diagnostics;
    using System.Web.Services;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    public partial class AssessmentService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <remarks/>
        public event ValidateKeycodeCompletedEventHandler ValidateKeycodeCompleted;
        
        /// <remarks/>
        public event ValidateKeycodeForHtmlCompletedEventHandler ValidateKeycodeForHtmlCompleted;
        
        /// <remarks/>
        public event ConfirmCandidateDetailsCompletedEventHandler ConfirmCandidateDetailsCompleted;
        
        /// <remarks/>
        public event ConfirmCandidateDetailsForHtmlCompletedEventHandler ConfirmCandidateDetailsForHtmlCompleted;
        
        /// <remarks/>
        public event ConfirmCandidateDetailsForSecureClientCompletedEventHandler ConfirmCandidateDetailsForSecureClientCompleted;
        
        /// <remarks/>
        public event GetExamScriptForSecureClientCompletedEventHandler GetExamScriptForSecureClientCompleted;
    }
}
