#pragma warning disable 1591

namespace SecureClientCore.AssessmentService {
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    public partial class AssessmentService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        // The completion handlers in AssessmentService.KeycodeAndScriptCalls, .NavigationCalls and .SubmitAndDocumentCalls raise the events below under these names.
        private GetAliasTermsForExamCompletedEventHandler getAliasTermsForExamCompleted {
            get {
                return this.GetAliasTermsForExamCompleted;
            }
        }
        
        private ValidateKeyCodeForSecureClientAdminConsoleCompletedEventHandler validateKeyCodeForSecureClientAdminConsoleCompleted {
            get {
                return this.ValidateKeyCodeForSecureClientAdminConsoleCompleted;
            }
        }
        
        private ValidateKeycodeCompletedEventHandler validateKeycodeCompleted {
            get {
                return this.ValidateKeycodeCompleted;
            }
        }
        
        private ValidateKeycodeForHtmlCompletedEventHandler validateKeycodeForHtmlCompleted {
            get {
                return this.ValidateKeycodeForHtmlCompleted;
            }
        }
        
        private ConfirmCandidateDetailsCompletedEventHandler confirmCandidateDetailsCompleted {
            get {
                return this.ConfirmCandidateDetailsCompleted;
            }
        }
        
        private ConfirmCandidateDetailsForHtmlCompletedEventHandler confirmCandidateDetailsForHtmlCompleted {
            get {
                return this.ConfirmCandidateDetailsForHtmlCompleted;
            }
        }
        
        private ConfirmCandidateDetailsForSecureClientCompletedEventHandler confirmCandidateDetailsForSecureClientCompleted {
            get {
                return this.ConfirmCandidateDetailsForSecureClientCompleted;
            }
        }
        
        private GetExamScriptForSecureClientCompletedEventHandler getExamScriptForSecureClientCompleted {
            get {
                return this.GetExamScriptForSecureClientCompleted;
            }
        }
        
        private GetExamScriptForSecureClient_v2CompletedEventHandler getExamScriptForSecureClient_v2Completed {
            get {
                return this.GetExamScriptForSecureClient_v2Completed;
            }
        }
        
        private GetExamScriptCompletedEventHandler getExamScriptCompleted {
            get {
                return this.GetExamScriptCompleted;
            }
        }
        
        private GetResultForExamInstanceCompletedEventHandler getResultForExamInstanceCompleted {
            get {
                return this.GetResultForExamInstanceCompleted;
            }
        }
        
        private GetExamSummaryFeedbackResultForExamInstanceCompletedEventHandler getExamSummaryFeedbackResultForExamInstanceCompleted {
            get {
                return this.GetExamSummaryFeedbackResultForExamInstanceCompleted;
            }
        }
        
        private GetSectionSummaryFeedbackResultForExamInstanceCompletedEventHandler getSectionSummaryFeedbackResultForExamInstanceCompleted {
            get {
                return this.GetSectionSummaryFeedbackResultForExamInstanceCompleted;
            }
        }
        
        private ValidatePinCompletedEventHandler validatePinCompleted {
            get {
                return this.ValidatePinCompleted;
            }
        }
        
        private GetSystemTimeCompletedEventHandler getSystemTimeCompleted {
            get {
                return this.GetSystemTimeCompleted;
            }
        }
        
        private SetExamUserNavigationAndItemResponsesCompletedEventHandler setExamUserNavigationAndItemResponsesCompleted {
            get {
                return this.SetExamUserNavigationAndItemResponsesCompleted;
            }
        }
        
        private SetExamUserNavigationAndItemResponsesForSecureClientAdminCompletedEventHandler setExamUserNavigationAndItemResponsesForSecureClientAdminCompleted {
            get {
                return this.SetExamUserNavigationAndItemResponsesForSecureClientAdminCompleted;
            }
        }
        
        private SetExamUserNavigationAndItemResponsesForSecureClientAdminHTMLCompletedEventHandler setExamUserNavigationAndItemResponsesForSecureClientAdminHTMLCompleted {
            get {
                return this.SetExamUserNavigationAndItemResponsesForSecureClientAdminHTMLCompleted;
            }
        }
        
        private SetExamUserNavigationAndItemResponsesForSecureClientResilianceCompletedEventHandler setExamUserNavigationAndItemResponsesForSecureClientResilianceCompleted {
            get {
                return this.SetExamUserNavigationAndItemResponsesForSecureClientResilianceCompleted;
            }
        }
        
        private SetExamUserNavigationAndItemResponsesForSecureClientResiliance_v2CompletedEventHandler setExamUserNavigationAndItemResponsesForSecureClientResiliance_v2Completed {
            get {
                return this.SetExamUserNavigationAndItemResponsesForSecureClientResiliance_v2Completed;
            }
        }
        
        private GetItemResponseCompletedEventHandler getItemResponseCompleted {
            get {
                return this.GetItemResponseCompleted;
            }
        }
        
        private GetItemResultCompletedEventHandler getItemResultCompleted {
            get {
                return this.GetItemResultCompleted;
            }
        }
        
        private GetExamInstanceStatusCompletedEventHandler getExamInstanceStatusCompleted {
            get {
                return this.GetExamInstanceStatusCompleted;
            }
        }
        
        private GetExamInstanceStatusFromKeycodeCompletedEventHandler getExamInstanceStatusFromKeycodeCompleted {
            get {
                return this.GetExamInstanceStatusFromKeycodeCompleted;
            }
        }
        
        private SubmitExamCompletedEventHandler submitExamCompleted {
            get {
                return this.SubmitExamCompleted;
            }
        }
        
        private SubmitExamForHtmlCompletedEventHandler submitExamForHtmlCompleted;
        
        private UploadDocumentsForExamSessionForSecureClientResilenceCompletedEventHandler uploadDocumentsForExamSessionForSecureClientResilenceCompleted;
        
        private CreateContentPackageForExamInstanceCompletedEventHandler createContentPackageForExamInstanceCompleted;
        
        private DownloadItemContentPackageCompletedEventHandler downloadItemContentPackageCompleted;
        
        private CreatePackageForDocumentInstanceCompletedEventHandler createPackageForDocumentInstanceCompleted;
        
        private DownloadExamSessionDocumentsCompletedEventHandler downloadExamSessionDocumentsCompleted;
        
        private GetDocumentListForItemCompletedEventHandler getDocumentListForItemCompleted;
        
        private GetDocumentListForItemHtmlCompletedEventHandler getDocumentListForItemHtmlCompleted;
        
        private DeleteDocumentCompletedEventHandler deleteDocumentCompleted;
        
        private RenameDocumentCompletedEventHandler renameDocumentCompleted;
        
        private SetExamStatusInProgressForSecureClientCompletedEventHandler setExamStatusInProgressForSecureClientCompleted;
        
        private SetExamStatusInProgressForSecureClientHTMLCompletedEventHandler setExamStatusInProgressForSecureClientHTMLCompleted;
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zalnolia.com/secureassess/Ping", RequestNamespace="http://zalnolia.com/secureassess/", ResponseNamespace="http://zalnolia.com/secureassess/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string Ping() {
            object[] results = this.Invoke("Ping", new object[0]);
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public void PingAsync() {
            this.PingAsync(null);
        }
        
        /// <remarks/>
        public void PingAsync(object userState) {
            if ((this.PingOperationCompleted == null)) {
                this.PingOperationCompleted = new System.Threading.SendOrPostCallback(this.OnPingOperationCompleted);
            }
            this.InvokeAsync("Ping", new object[0], this.PingOperationCompleted, userState);
        }
        
        private void OnPingOperationCompleted(object arg) {
            if ((this.PingCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.PingCompleted(this, new PingCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zalnolia.com/secureassess/GetStyleProfileByID", RequestNamespace="http://zalnolia.com/secureassess/", ResponseNamespace="http://zalnolia.com/secureassess/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public CWebServiceReturnOfStyleProfileDownload GetStyleProfileByID(string token, int styleProfileId) {
            object[] results = this.Invoke("GetStyleProfileByID", new object[] {
                        token,
                        styleProfileId});
            return ((CWebServiceReturnOfStyleProfileDownload)(results[0]));
        }
        
        /// <remarks/>
        public void GetStyleProfileByIDAsync(string token, int styleProfileId) {
            this.GetStyleProfileByIDAsync(token, styleProfileId, null);
        }
        
        /// <remarks/>
        public void GetStyleProfileByIDAsync(string token, int styleProfileId, object userState) {
            if ((this.GetStyleProfileByIDOperationCompleted == null)) {
                this.GetStyleProfileByIDOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetStyleProfileByIDOperationCompleted);
            }
            this.InvokeAsync("GetStyleProfileByID", new object[] {
                        token,
                        styleProfileId}, this.GetStyleProfileByIDOperationCompleted, userState);
        }
        
        private void OnGetStyleProfileByIDOperationCompleted(object arg) {
            if ((this.GetStyleProfileByIDCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetStyleProfileByIDCompleted(this, new GetStyleProfileByIDCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zalnolia.com/secureassess/SyncSecureLocalLogsintoSecureAsessCentralserver", RequestNamespace="http://zalnolia.com/secureassess/", ResponseNamespace="http://zalnolia.com/secureassess/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string SyncSecureLocalLogsintoSecureAsessCentralserver(string token, string dataXML) {
            object[] results = this.Invoke("SyncSecureLocalLogsintoSecureAsessCentralserver", new object[] {
                        token,
                        dataXML});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public void SyncSecureLocalLogsintoSecureAsessCentralserverAsync(string token, string dataXML) {
            this.SyncSecureLocalLogsintoSecureAsessCentralserverAsync(token, dataXML, null);
        }
        
        /// <remarks/>
        public void SyncSecureLocalLogsintoSecureAsessCentralserverAsync(string token, string dataXML, object userState) {
            if ((this.SyncSecureLocalLogsintoSecureAsessCentralserverOperationCompleted == null)) {
                this.SyncSecureLocalLogsintoSecureAsessCentralserverOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSyncSecureLocalLogsintoSecureAsessCentralserverOperationCompleted);
            }
            this.InvokeAsync("SyncSecureLocalLogsintoSecureAsessCentralserver", new object[] {
                        token,
                        dataXML}, this.SyncSecureLocalLogsintoSecureAsessCentralserverOperationCompleted, userState);
        }
        
        private void OnSyncSecureLocalLogsintoSecureAsessCentralserverOperationCompleted(object arg) {
            if ((this.SyncSecureLocalLogsintoSecureAsessCentralserverCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SyncSecureLocalLogsintoSecureAsessCentralserverCompleted(this, new SyncSecureLocalLogsintoSecureAsessCentralserverCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zalnolia.com/secureassess/SubmitSectionOutcome", RequestNamespace="http://zalnolia.com/secureassess/", ResponseNamespace="http://zalnolia.com/secureassess/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string SubmitSectionOutcome(string token, int examSessionId, int sectionId, string encryptedSectionOutcome, string hash) {
            object[] results = this.Invoke("SubmitSectionOutcome", new object[] {
                        token,
                        examSessionId,
                        sectionId,
                        encryptedSectionOutcome,
                        hash});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public void SubmitSectionOutcomeAsync(string token, int examSessionId, int sectionId, string encryptedSectionOutcome, string hash) {
            this.SubmitSectionOutcomeAsync(token, examSessionId, sectionId, encryptedSectionOutcome, hash, null);
        }
        
        /// <remarks/>
        public void SubmitSectionOutcomeAsync(string token, int examSessionId, int sectionId, string encryptedSectionOutcome, string hash, object userState) {
            if ((this.SubmitSectionOutcomeOperationCompleted == null)) {
                this.SubmitSectionOutcomeOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSubmitSectionOutcomeOperationCompleted);
            }
            this.InvokeAsync("SubmitSectionOutcome", new object[] {
                        token,
                        examSessionId,
                        sectionId,
                        encryptedSectionOutcome,
                        hash}, this.SubmitSectionOutcomeOperationCompleted, userState);
        }
        
        private void OnSubmitSectionOutcomeOperationCompleted(object arg) {
            if ((this.SubmitSectionOutcomeCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SubmitSectionOutcomeCompleted(this, new SubmitSectionOutcomeCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zalnolia.com/secureassess/GetFileAttachItemsData", RequestNamespace="http://zalnolia.com/secureassess/", ResponseNamespace="http://zalnolia.com/secureassess/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetFileAttachItemsData(string token, int examInstanceId) {
            object[] results = this.Invoke("GetFileAttachItemsData", new object[] {
                        token,
                        examInstanceId});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public void GetFileAttachItemsDataAsync(string token, int examInstanceId) {
            this.GetFileAttachItemsDataAsync(token, examInstanceId, null);
        }
        
        /// <remarks/>
        public void GetFileAttachItemsDataAsync(string token, int examInstanceId, object userState) {
            if ((this.GetFileAttachItemsDataOperationCompleted == null)) {
                this.GetFileAttachItemsDataOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetFileAttachItemsDataOperationCompleted);
            }
            this.InvokeAsync("GetFileAttachItemsData", new object[] {
                        token,
                        examInstanceId}, this.GetFileAttachItemsDataOperationCompleted, userState);
        }
        
        private void OnGetFileAttachItemsDataOperationCompleted(object arg) {
            if ((this.GetFileAttachItemsDataCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetFileAttachItemsDataCompleted(this, new GetFileAttachItemsDataCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zalnolia.com/secureassess/LogMessage", RequestNamespace="http://zalnolia.com/secureassess/", ResponseNamespace="http://zalnolia.com/secureassess/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string LogMessage(string token, string message, ELoggingLevel level) {
            object[] results = this.Invoke("LogMessage", new object[] {
                        token,
                        message,
                        level});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public void LogMessageAsync(string token, string message, ELoggingLevel level) {
            this.LogMessageAsync(token, message, level, null);
        }
        
        /// <remarks/>
        public void LogMessageAsync(string token, string message, ELoggingLevel level, object userState) {
            if ((this.LogMessageOperationCompleted == null)) {
                this.LogMessageOperationCompleted = new System.Threading.SendOrPostCallback(this.OnLogMessageOperationCompleted);
            }
            this.InvokeAsync("LogMessage", new object[] {
                        token,
                        message,
                        level}, this.LogMessageOperationCompleted, userState);
        }
        
        private void OnLogMessageOperationCompleted(object arg) {
            if ((this.LogMessageCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.LogMessageCompleted(this, new LogMessageCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zalnolia.com/secureassess/CheckExamsState", RequestNamespace="http://zalnolia.com/secureassess/", ResponseNamespace="http://zalnolia.com/secureassess/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string CheckExamsState(ExamKeyCodeWithHash[] exams) {
            object[] results = this.Invoke("CheckExamsState", new object[] {
                        exams});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public void CheckExamsStateAsync(ExamKeyCodeWithHash[] exams) {
            this.CheckExamsStateAsync(exams, null);
        }
        
        /// <remarks/>
        public void CheckExamsStateAsync(ExamKeyCodeWithHash[] exams, object userState) {
            if ((this.CheckExamsStateOperationCompleted == null)) {
                this.CheckExamsStateOperationCompleted = new System.Threading.SendOrPostCallback(this.OnCheckExamsStateOperationCompleted);
            }
            this.InvokeAsync("CheckExamsState", new object[] {
                        exams}, this.CheckExamsStateOperationCompleted, userState);
        }
        
        private void OnCheckExamsStateOperationCompleted(object arg) {
            if ((this.CheckExamsStateCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.CheckExamsStateCompleted(this, new CheckExamsStateCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zalnolia.com/secureassess/GetExamItemsExtraInfoForSecureClient", RequestNamespace="http://zalnolia.com/secureassess/", ResponseNamespace="http://zalnolia.com/secureassess/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetExamItemsExtraInfoForSecureClient(string token, int examInstanceId, string hash) {
            object[] results = this.Invoke("GetExamItemsExtraInfoForSecureClient", new object[] {
                        token,
                        examInstanceId,
                        hash});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public void GetExamItemsExtraInfoForSecureClientAsync(string token, int examInstanceId, string hash) {
            this.GetExamItemsExtraInfoForSecureClientAsync(token, examInstanceId, hash, null);
        }
        
        /// <remarks/>
        public void GetExamItemsExtraInfoForSecureClientAsync(string token, int examInstanceId, string hash, object userState) {
            if ((this.GetExamItemsExtraInfoForSecureClientOperationCompleted == null)) {
                this.GetExamItemsExtraInfoForSecureClientOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetExamItemsExtraInfoForSecureClientOperationCompleted);
            }
            this.InvokeAsync("GetExamItemsExtraInfoForSecureClient", new object[] {
                        token,
                        examInstanceId,
                        hash}, this.GetExamItemsExtraInfoForSecureClientOperationCompleted, userState);
        }
        
        private void OnGetExamItemsExtraInfoForSecureClientOperationCompleted(object arg) {
            if ((this.GetExamItemsExtraInfoForSecureClientCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetExamItemsExtraInfoForSecureClientCompleted(this, new GetExamItemsExtraInfoForSecureClientCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zalnolia.com/secureassess/SetExamStatusInProgressForSecureClientHTML", RequestNamespace="http://zalnolia.com/secureassess/", ResponseNamespace="http://zalnolia.com/secureassess/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string SetExamStatusInProgressForSecureClientHTML(string token, int examInstanceId, int status, string hash) {
            object[] results = this.Invoke("SetExamStatusInProgressForSecureClientHTML", new object[] {
                        token,
                        examInstanceId,
                        status,
                        hash});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public void SetExamStatusInProgressForSecureClientHTMLAsync(string token, int examInstanceId, int status, string hash) {
            this.SetExamStatusInProgressForSecureClientHTMLAsync(token, examInstanceId, status, hash, null);
        }
        
        /// <remarks/>
        public void SetExamStatusInProgressForSecureClientHTMLAsync(string token, int examInstanceId, int status, string hash, object userState) {
            if ((this.SetExamStatusInProgressForSecureClientHTMLOperationCompleted == null)) {
                this.SetExamStatusInProgressForSecureClientHTMLOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSetExamStatusInProgressForSecureClientHTMLOperationCompleted);
            }
            this.InvokeAsync("SetExamStatusInProgressForSecureClientHTML", new object[] {
                        token,
                        examInstanceId,
                        status,
                        hash}, this.SetExamStatusInProgressForSecureClientHTMLOperationCompleted, userState);
        }
        
        private void OnSetExamStatusInProgressForSecureClientHTMLOperationCompleted(object arg) {
            if ((this.setExamStatusInProgressForSecureClientHTMLCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.setExamStatusInProgressForSecureClientHTMLCompleted(this, new SetExamStatusInProgressForSecureClientHTMLCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        private void OnSetExamStatusInProgressForSecureClientOperationCompleted(object arg) {
            if ((this.setExamStatusInProgressForSecureClientCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.setExamStatusInProgressForSecureClientCompleted(this, new SetExamStatusInProgressForSecureClientCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        public new void CancelAsync(object userState) {
            base.CancelAsync(userState);
        }
        
        private bool IsLocalFileSystemWebService(string url) {
            if (((url == null) 
                        || (url == string.Empty))) {
                return false;
            }
            System.Uri wsUri = new System.Uri(url);
            if (((wsUri.Port >= 1024) 
                        && (string.Compare(wsUri.Host, "localHost", System.StringComparison.OrdinalIgnoreCase) == 0))) {
                return true;
            }
            return false;
        }
    }
}

#pragma warning restore 1591
