namespace SecureClientCore.AssessmentService {
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    
    
    public partial class AssessmentService : System.Web.Services.Protocols.SoapHttpClientProtocol {

        /// <remarks/>
        public event GetExamScriptForSecureClient_v2CompletedEventHandler GetExamScriptForSecureClient_v2Completed;

        /// <remarks/>
        public event GetExamScriptCompletedEventHandler GetExamScriptCompleted;

        /// <remarks/>
        public event GetResultForExamInstanceCompletedEventHandler GetResultForExamInstanceCompleted;

        /// <remarks/>
        public event GetExamSummaryFeedbackResultForExamInstanceCompletedEventHandler GetExamSummaryFeedbackResultForExamInstanceCompleted;

        /// <remarks/>
        public event GetSectionSummaryFeedbackResultForExamInstanceCompletedEventHandler GetSectionSummaryFeedbackResultForExamInstanceCompleted;

        /// <remarks/>
        public event ValidatePinCompletedEventHandler ValidatePinCompleted;
    }
}
