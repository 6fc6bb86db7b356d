namespace SecureClientCore.AssessmentService {
    using System.Web.Services;
    using System.Diagnostics;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    using System.ComponentModel;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.9221.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="AssessmentServiceSoap", Namespace="http://zalnolia.com/secureassess/")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CWebServiceReturnBase))]
    public partial class AssessmentService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private System.Threading.SendOrPostCallback GetTokenFromSessionOperationCompleted;
        
        private System.Threading.SendOrPostCallback ValidateUserOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetAllPermissionsForTokenOperationCompleted;
        
        private System.Threading.SendOrPostCallback DestroyTokenOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetUserDetailOperationCompleted;
        
        private System.Threading.SendOrPostCallback InitialiseAliasTermsOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetAliasTermsForExamOperationCompleted;
        
        private System.Threading.SendOrPostCallback ValidateKeyCodeForSecureClientAdminConsoleOperationCompleted;
        
        private System.Threading.SendOrPostCallback ValidateKeycodeOperationCompleted;
        
        private System.Threading.SendOrPostCallback ValidateKeycodeForHtmlOperationCompleted;
        
        private System.Threading.SendOrPostCallback ConfirmCandidateDetailsOperationCompleted;
        
        private System.Threading.SendOrPostCallback ConfirmCandidateDetailsForHtmlOperationCompleted;
        
        private System.Threading.SendOrPostCallback ConfirmCandidateDetailsForSecureClientOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetExamScriptForSecureClientOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetExamScriptForSecureClient_v2OperationCompleted;
        
        private System.Threading.SendOrPostCallback GetExamScriptOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetResultForExamInstanceOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetExamSummaryFeedbackResultForExamInstanceOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetSectionSummaryFeedbackResultForExamInstanceOperationCompleted;
        
        private System.Threading.SendOrPostCallback ValidatePinOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetSystemTimeOperationCompleted;
        
        private System.Threading.SendOrPostCallback SetExamUserNavigationAndItemResponsesOperationCompleted;
        
        private System.Threading.SendOrPostCallback SetExamUserNavigationAndItemResponsesForSecureClientAdminOperationCompleted;
        
        private System.Threading.SendOrPostCallback SetExamUserNavigationAndItemResponsesForSecureClientAdminHTMLOperationCompleted;
        
        private System.Threading.SendOrPostCallback SetExamUserNavigationAndItemResponsesForSecureClientResilianceOperationCompleted;
        
        private System.Threading.SendOrPostCallback SetExamUserNavigationAndItemResponsesForSecureClientResiliance_v2OperationCompleted;
        
        private System.Threading.SendOrPostCallback GetItemResponseOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetItemResultOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetExamInstanceStatusOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetExamInstanceStatusFromKeycodeOperationCompleted;
        
        private System.Threading.SendOrPostCallback SubmitExamOperationCompleted;
        
        private System.Threading.SendOrPostCallback SubmitExamForHtmlOperationCompleted;
        
        private System.Threading.SendOrPostCallback UploadDocumentsForExamSessionForSecureClientResilenceOperationCompleted;
        
        private System.Threading.SendOrPostCallback CreateContentPackageForExamInstanceOperationCompleted;
        
        private System.Threading.SendOrPostCallback DownloadItemContentPackageOperationCompleted;
        
        private System.Threading.SendOrPostCallback CreatePackageForDocumentInstanceOperationCompleted;
        
        private System.Threading.SendOrPostCallback DownloadExamSessionDocumentsOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetDocumentListForItemOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetDocumentListForItemHtmlOperationCompleted;
        
        private System.Threading.SendOrPostCallback DeleteDocumentOperationCompleted;
        
        private System.Threading.SendOrPostCallback RenameDocumentOperationCompleted;
        
        private System.Threading.SendOrPostCallback SetExamStatusInProgressForSecureClientOperationCompleted;
        
        private System.Threading.SendOrPostCallback SetExamStatusInProgressForSecureClientHTMLOperationCompleted;
        
        private System.Threading.SendOrPostCallback PingOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetStyleProfileByIDOperationCompleted;
        
        private System.Threading.SendOrPostCallback SyncSecureLocalLogsintoSecureAsessCentralserverOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetGAMeasurementIDFromConfigurationOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetNextItemForBranchingSectionOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetItemLanguageVersionsOperationCompleted;
        
        private System.Threading.SendOrPostCallback MarkExamForQualityReviewOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetTestScoringDetailsOperationCompleted;
        
        private System.Threading.SendOrPostCallback ResetQualityReviewExamOperationCompleted;
        
        private System.Threading.SendOrPostCallback DownloadQualityReviewCommentsOperationCompleted;
        
        private System.Threading.SendOrPostCallback SubmitSectionOperationCompleted;
        
        private System.Threading.SendOrPostCallback SubmitSectionOutcomeOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetSectionPercentageOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetFileAttachItemsDataOperationCompleted;
        
        private System.Threading.SendOrPostCallback UploadAudioOperationCompleted;
        
        private System.Threading.SendOrPostCallback DownloadAudioOperationCompleted;
        
        private System.Threading.SendOrPostCallback SubmitItemOperationCompleted;
        
        private System.Threading.SendOrPostCallback LogMessageOperationCompleted;
        
        private System.Threading.SendOrPostCallback CheckExamsStateOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetExamItemsExtraInfoForSecureClientOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetAvailableLanguagesOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetNextItemOperationCompleted;

        private bool useDefaultCredentialsSetExplicitly;

        public AssessmentService() {
            
            this.Url = SecureClientCore.Properties.Settings.Default.SecureClientCore_AssessmentService_AssessmentService;

            if ((this.IsLocalFileSystemWebService(this.Url) == true))
            {
                this.UseDefaultCredentials = true;
                this.useDefaultCredentialsSetExplicitly = false;
            }
            else
            {
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }
        
        public new string Url {
            get {
                return base.Url;
            }
            set {
                if (this.IsLocalFileSystemWebService(base.Url) == true
                    && useDefaultCredentialsSetExplicitly == false
                    && this.IsLocalFileSystemWebService(value) == false)
                {
                    base.UseDefaultCredentials = false;
                }
                base.Url = value;
            }
        }
        
        public new bool UseDefaultCredentials {
            get {
                return base.UseDefaultCredentials;
            }
            set {
                base.UseDefaultCredentials = value;
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }
        
        public event GetTokenFromSessionCompletedEventHandler GetTokenFromSessionCompleted;
        
        public event ValidateUserCompletedEventHandler ValidateUserCompleted;
    }
}
