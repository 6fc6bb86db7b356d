#pragma warning disable 1591

namespace SecureClientCore.AssessmentService {
    using System.Web.Services;
    using System.Diagnostics;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    using System.ComponentModel;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.9221.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="AssessmentServiceSoap", Namespace="http://zalnolia.com/secureassess/")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CWebServiceReturnBase))]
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
