namespace SecureClientCore.AssessmentService {
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    
    
    public partial class AssessmentService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <remarks/>
        public event GetAllPermissionsForTokenCompletedEventHandler GetAllPermissionsForTokenCompleted;
        
        /// <remarks/>
        public event DestroyTokenCompletedEventHandler DestroyTokenCompleted;
        
        /// <remarks/>
        public event GetUserDetailCompletedEventHandler GetUserDetailCompleted;
        
        /// <remarks/>
        public event InitialiseAliasTermsCompletedEventHandler InitialiseAliasTermsCompleted;
        
        /// <remarks/>
        public event GetAliasTermsForExamCompletedEventHandler GetAliasTermsForExamCompleted;
        
        /// <remarks/>
        public event ValidateKeyCodeForSecureClientAdminConsoleCompletedEventHandler ValidateKeyCodeForSecureClientAdminConsoleCompleted;
    }
}
