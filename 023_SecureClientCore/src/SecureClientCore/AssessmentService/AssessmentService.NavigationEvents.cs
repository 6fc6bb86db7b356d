#pragma warning disable 1591

namespace SecureClientCore.AssessmentService {
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;

    public partial class AssessmentService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <remarks/>
        public event GetSystemTimeCompletedEventHandler GetSystemTimeCompleted;
        
        /// <remarks/>
        public event SetExamUserNavigationAndItemResponsesCompletedEventHandler SetExamUserNavigationAndItemResponsesCompleted;
        
        /// <remarks/>
        public event SetExamUserNavigationAndItemResponsesForSecureClientAdminCompletedEventHandler SetExamUserNavigationAndItemResponsesForSecureClientAdminCompleted;
        
        /// <remarks/>
        public event SetExamUserNavigationAndItemResponsesForSecureClientAdminHTMLCompletedEventHandler SetExamUserNavigationAndItemResponsesForSecureClientAdminHTMLCompleted;
        
        /// <remarks/>
        public event SetExamUserNavigationAndItemResponsesForSecureClientResilianceCompletedEventHandler SetExamUserNavigationAndItemResponsesForSecureClientResilianceCompleted;
    }
}

#pragma warning restore 1591
