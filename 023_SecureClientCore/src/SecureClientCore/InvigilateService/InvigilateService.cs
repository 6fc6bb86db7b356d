#pragma warning disable 1591

namespace SecureClientCore.InvigilateService {
    using System;
    using System.Web.Services;
    using System.Diagnostics;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    using System.ComponentModel;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="InvigilateServiceSoap", Namespace="http://assessment-vendor.example/secureassess/")]
    public class InvigilateService : System.Web.Services.Protocols.SoapHttpClientProtocol {

        private System.Threading.SendOrPostCallback GetExamInstancesForInvigilateForPrintOperationCompleted;

        private System.Threading.SendOrPostCallback GetExamInstancesForInvigilateForPrintByExamSessionIdsOperationCompleted;

        private System.Threading.SendOrPostCallback GetPrintInstancesForSelectedScheduledExamIdsToPrintOperationCompleted;

        private System.Threading.SendOrPostCallback GetExamInstancesForInvigilateForPrintFromScheduleScreenOperationCompleted;

        private System.Threading.SendOrPostCallback GetCentresForTokenForInvigilateOperationCompleted;

        private System.Threading.SendOrPostCallback GetCentresForTokenForInvigilateFromScheduleForPrintOperationCompleted;

        private System.Threading.SendOrPostCallback GetCentresForTokenForKeycodesOperationCompleted;

        private System.Threading.SendOrPostCallback GetQualificationsForTokenForCentreForPrintingInvigilationFromScheduleUIOperationCompleted;

        private System.Threading.SendOrPostCallback GetQualificationsForTokenForCentreForInvigilateOperationCompleted;

        private System.Threading.SendOrPostCallback GetQualificationsForTokenForCentreForKeycodesOperationCompleted;

        private System.Threading.SendOrPostCallback GetExamsForQualificationForInvigilateOperationCompleted;

        private System.Threading.SendOrPostCallback GetExamsForQualificationForPrintingInvigilationFromScheduleUIOperationCompleted;

        private System.Threading.SendOrPostCallback GetExamsForQualificationForKeycodesOperationCompleted;

        private System.Threading.SendOrPostCallback ModifyDurationForExamInstanceOperationCompleted;

        private System.Threading.SendOrPostCallback StoreFailedUploadForExamSessionOperationCompleted;

        private System.Threading.SendOrPostCallback GetEarliestDateForExamAndCentreOperationCompleted;

        private System.Threading.SendOrPostCallback GetCohortUsersByCriteriaOperationCompleted;

        private System.Threading.SendOrPostCallback GetCenterQualExamForSelectedUserInvigilateToPrintOperationCompleted;

        private System.Threading.SendOrPostCallback GetInvigilatorAttendanceRegisterOperationCompleted;

        private System.Threading.SendOrPostCallback GetInvigilatorAssessmentKeycodeSlipsOperationCompleted;

        private System.Threading.SendOrPostCallback GetInvigilatorSupervisionFormOperationCompleted;

        private System.Threading.SendOrPostCallback ProcessUploadedItemResponseFileOperationCompleted;

        private bool useDefaultCredentialsSetExplicitly;

        public InvigilateService() {
            this.Url = global::SecureClientCore.Properties.Settings.Default.SecureClientCore_InvigilateService_InvigilateService;
            if ((this.IsLocalFileSystemWebService(this.Url) == true)) {
                this.UseDefaultCredentials = true;
                this.useDefaultCredentialsSetExplicitly = false;
            }
            else {
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }
        
        public new string Url {
            get {
                return base.Url;
            }
            set {
                if ((((this.IsLocalFileSystemWebService(base.Url) == true) 
                            && (this.useDefaultCredentialsSetExplicitly == false)) 
                            && (this.IsLocalFileSystemWebService(value) == false))) {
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
        
        /// <remarks/>
        public event GetExamInstancesForInvigilateForPrintCompletedEventHandler GetExamInstancesForInvigilateForPrintCompleted;
        
        /// <remarks/>
        public event GetExamInstancesForInvigilateForPrintByExamSessionIdsCompletedEventHandler GetExamInstancesForInvigilateForPrintByExamSessionIdsCompleted;
        
        /// <remarks/>
        public event GetPrintInstancesForSelectedScheduledExamIdsToPrintCompletedEventHandler GetPrintInstancesForSelectedScheduledExamIdsToPrintCompleted;
        
        /// <remarks/>
        public event GetExamInstancesForInvigilateForPrintFromScheduleScreenCompletedEventHandler GetExamInstancesForInvigilateForPrintFromScheduleScreenCompleted;
        
        /// <remarks/>
        public event GetCentresForTokenForInvigilateCompletedEventHandler GetCentresForTokenForInvigilateCompleted;
        
        /// <remarks/>
        public event GetCentresForTokenForInvigilateFromScheduleForPrintCompletedEventHandler GetCentresForTokenForInvigilateFromScheduleForPrintCompleted;
        
        /// <remarks/>
        public event GetCentresForTokenForKeycodesCompletedEventHandler GetCentresForTokenForKeycodesCompleted;
        
        /// <remarks/>
        public event GetQualificationsForTokenForCentreForPrintingInvigilationFromScheduleUICompletedEventHandler GetQualificationsForTokenForCentreForPrintingInvigilationFromScheduleUICompleted;
        
        /// <remarks/>
        public event GetQualificationsForTokenForCentreForInvigilateCompletedEventHandler GetQualificationsForTokenForCentreForInvigilateCompleted;
        
        /// <remarks/>
        public event GetQualificationsForTokenForCentreForKeycodesCompletedEventHandler GetQualificationsForTokenForCentreForKeycodesCompleted;
        
        /// <remarks/>
        public event GetExamsForQualificationForInvigilateCompletedEventHandler GetExamsForQualificationForInvigilateCompleted;
        
        /// <remarks/>
        public event GetExamsForQualificationForPrintingInvigilationFromScheduleUICompletedEventHandler GetExamsForQualificationForPrintingInvigilationFromScheduleUICompleted;
        
        /// <remarks/>
        public event GetExamsForQualificationForKeycodesCompletedEventHandler GetExamsForQualificationForKeycodesCompleted;
        
        /// <remarks/>
        public event ModifyDurationForExamInstanceCompletedEventHandler ModifyDurationForExamInstanceCompleted;
        
        /// <remarks/>
        public event StoreFailedUploadForExamSessionCompletedEventHandler StoreFailedUploadForExamSessionCompleted;
        
        /// <remarks/>
        public event GetEarliestDateForExamAndCentreCompletedEventHandler GetEarliestDateForExamAndCentreCompleted;
        
        /// <remarks/>
        public event GetCohortUsersByCriteriaCompletedEventHandler GetCohortUsersByCriteriaCompleted;
        
        /// <remarks/>
        public event GetCenterQualExamForSelectedUserInvigilateToPrintCompletedEventHandler GetCenterQualExamForSelectedUserInvigilateToPrintCompleted;
        
        /// <remarks/>
        public event GetInvigilatorAttendanceRegisterCompletedEventHandler GetInvigilatorAttendanceRegisterCompleted;
        
        /// <remarks/>
        public event GetInvigilatorAssessmentKeycodeSlipsCompletedEventHandler GetInvigilatorAssessmentKeycodeSlipsCompleted;
        
        /// <remarks/>
        public event GetInvigilatorSupervisionFormCompletedEventHandler GetInvigilatorSupervisionFormCompleted;
        
        /// <remarks/>
        public event ProcessUploadedItemResponseFileCompletedEventHandler ProcessUploadedItemResponseFileCompleted;
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://assessment-vendor.example/secureassess/GetExamInstancesForInvigilateForPrint", RequestNamespace="http://assessment-vendor.example/secureassess/", ResponseNamespace="http://assessment-vendor.example/secureassess/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetExamInstancesForInvigilateForPrint(string token, int centreID, int examID, string examDate, int startTime, int endTime, string selecteduser, bool forKeycodes) {
            object[] results = this.Invoke("GetExamInstancesForInvigilateForPrint", new object[] {
                        token,
                        centreID,
                        examID,
                        examDate,
                        startTime,
                        endTime,
                        selecteduser,
                        forKeycodes});
            return ((string)(results[0]));
        }

        /// <remarks/>
        public void GetExamInstancesForInvigilateForPrintAsync(string token, int centreID, int examID, string examDate, int startTime, int endTime, string selecteduser, bool forKeycodes) {
            this.GetExamInstancesForInvigilateForPrintAsync(token, centreID, examID, examDate, startTime, endTime, selecteduser, forKeycodes, null);
        }

        /// <remarks/>
        public void GetExamInstancesForInvigilateForPrintAsync(string token, int centreID, int examID, string examDate, int startTime, int endTime, string selecteduser, bool forKeycodes, object userState) {
            if ((this.GetExamInstancesForInvigilateForPrintOperationCompleted == null)) {
                this.GetExamInstancesForInvigilateForPrintOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetExamInstancesForInvigilateForPrintOperationCompleted);
            }
            this.InvokeAsync("GetExamInstancesForInvigilateForPrint", new object[] {
                        token,
                        centreID,
                        examID,
                        examDate,
                        startTime,
                        endTime,
                        selecteduser,
                        forKeycodes}, this.GetExamInstancesForInvigilateForPrintOperationCompleted, userState);
        }
        
        private void OnGetExamInstancesForInvigilateForPrintOperationCompleted(object arg) {
            if ((this.GetExamInstancesForInvigilateForPrintCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetExamInstancesForInvigilateForPrintCompleted(this, new GetExamInstancesForInvigilateForPrintCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://assessment-vendor.example/secureassess/GetExamInstancesForInvigilateForPrintByExamSessionIds", RequestNamespace="http://assessment-vendor.example/secureassess/", ResponseNamespace="http://assessment-vendor.example/secureassess/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetExamInstancesForInvigilateForPrintByExamSessionIds(string token, string examsessionIds) {
            object[] results = this.Invoke("GetExamInstancesForInvigilateForPrintByExamSessionIds", new object[] {
                        token,
                        examsessionIds});
            return ((string)(results[0]));
        }

        /// <remarks/>
        public void GetExamInstancesForInvigilateForPrintByExamSessionIdsAsync(string token, string examsessionIds) {
            this.GetExamInstancesForInvigilateForPrintByExamSessionIdsAsync(token, examsessionIds, null);
        }

        /// <remarks/>
        public void GetExamInstancesForInvigilateForPrintByExamSessionIdsAsync(string token, string examsessionIds, object userState) {
            if ((this.GetExamInstancesForInvigilateForPrintByExamSessionIdsOperationCompleted == null)) {
                this.GetExamInstancesForInvigilateForPrintByExamSessionIdsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetExamInstancesForInvigilateForPrintByExamSessionIdsOperationCompleted);
            }
            this.InvokeAsync("GetExamInstancesForInvigilateForPrintByExamSessionIds", new object[] {
                        token,
                        examsessionIds}, this.GetExamInstancesForInvigilateForPrintByExamSessionIdsOperationCompleted, userState);
        }
        
        private void OnGetExamInstancesForInvigilateForPrintByExamSessionIdsOperationCompleted(object arg) {
            if ((this.GetExamInstancesForInvigilateForPrintByExamSessionIdsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetExamInstancesForInvigilateForPrintByExamSessionIdsCompleted(this, new GetExamInstancesForInvigilateForPrintByExamSessionIdsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://assessment-vendor.example/secureassess/GetPrintInstancesForSelectedScheduledExamIdsToPrint", RequestNamespace="http://assessment-vendor.example/secureassess/", ResponseNamespace="http://assessment-vendor.example/secureassess/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetPrintInstancesForSelectedScheduledExamIdsToPrint(string token, string examScheduleIds) {
            object[] results = this.Invoke("GetPrintInstancesForSelectedScheduledExamIdsToPrint", new object[] {
                        token,
                        examScheduleIds});
            return ((string)(results[0]));
        }

        /// <remarks/>
        public void GetPrintInstancesForSelectedScheduledExamIdsToPrintAsync(string token, string examScheduleIds) {
            this.GetPrintInstancesForSelectedScheduledExamIdsToPrintAsync(token, examScheduleIds, null);
        }

        /// <remarks/>
        public void GetPrintInstancesForSelectedScheduledExamIdsToPrintAsync(string token, string examScheduleIds, object userState) {
            if ((this.GetPrintInstancesForSelectedScheduledExamIdsToPrintOperationCompleted == null)) {
                this.GetPrintInstancesForSelectedScheduledExamIdsToPrintOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetPrintInstancesForSelectedScheduledExamIdsToPrintOperationCompleted);
            }
            this.InvokeAsync("GetPrintInstancesForSelectedScheduledExamIdsToPrint", new object[] {
                        token,
                        examScheduleIds}, this.GetPrintInstancesForSelectedScheduledExamIdsToPrintOperationCompleted, userState);
        }
        
        private void OnGetPrintInstancesForSelectedScheduledExamIdsToPrintOperationCompleted(object arg) {
            if ((this.GetPrintInstancesForSelectedScheduledExamIdsToPrintCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetPrintInstancesForSelectedScheduledExamIdsToPrintCompleted(this, new GetPrintInstancesForSelectedScheduledExamIdsToPrintCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://assessment-vendor.example/secureassess/GetExamInstancesForInvigilateForPrintFromScheduleScreen", RequestNamespace="http://assessment-vendor.example/secureassess/", ResponseNamespace="http://assessment-vendor.example/secureassess/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetExamInstancesForInvigilateForPrintFromScheduleScreen(string token, int centreID, int examID, string examDate, int startTime, int endTime, string selectedUserIds) {
            object[] results = this.Invoke("GetExamInstancesForInvigilateForPrintFromScheduleScreen", new object[] {
                        token,
                        centreID,
                        examID,
                        examDate,
                        startTime,
                        endTime,
                        selectedUserIds});
            return ((string)(results[0]));
        }

        /// <remarks/>
        public void GetExamInstancesForInvigilateForPrintFromScheduleScreenAsync(string token, int centreID, int examID, string examDate, int startTime, int endTime, string selectedUserIds) {
            this.GetExamInstancesForInvigilateForPrintFromScheduleScreenAsync(token, centreID, examID, examDate, startTime, endTime, selectedUserIds, null);
        }

        /// <remarks/>
        public void GetExamInstancesForInvigilateForPrintFromScheduleScreenAsync(string token, int centreID, int examID, string examDate, int startTime, int endTime, string selectedUserIds, object userState) {
            if ((this.GetExamInstancesForInvigilateForPrintFromScheduleScreenOperationCompleted == null)) {
                this.GetExamInstancesForInvigilateForPrintFromScheduleScreenOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetExamInstancesForInvigilateForPrintFromScheduleScreenOperationCompleted);
            }
            this.InvokeAsync("GetExamInstancesForInvigilateForPrintFromScheduleScreen", new object[] {
                        token,
                        centreID,
                        examID,
                        examDate,
                        startTime,
                        endTime,
                        selectedUserIds}, this.GetExamInstancesForInvigilateForPrintFromScheduleScreenOperationCompleted, userState);
        }
        
        private void OnGetExamInstancesForInvigilateForPrintFromScheduleScreenOperationCompleted(object arg) {
            if ((this.GetExamInstancesForInvigilateForPrintFromScheduleScreenCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetExamInstancesForInvigilateForPrintFromScheduleScreenCompleted(this, new GetExamInstancesForInvigilateForPrintFromScheduleScreenCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://assessment-vendor.example/secureassess/GetCentresForTokenForInvigilate", RequestNamespace="http://assessment-vendor.example/secureassess/", ResponseNamespace="http://assessment-vendor.example/secureassess/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetCentresForTokenForInvigilate(string token) {
            object[] results = this.Invoke("GetCentresForTokenForInvigilate", new object[] {
                        token});
            return ((string)(results[0]));
        }

        /// <remarks/>
        public void GetCentresForTokenForInvigilateAsync(string token) {
            this.GetCentresForTokenForInvigilateAsync(token, null);
        }

        /// <remarks/>
        public void GetCentresForTokenForInvigilateAsync(string token, object userState) {
            if ((this.GetCentresForTokenForInvigilateOperationCompleted == null)) {
                this.GetCentresForTokenForInvigilateOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetCentresForTokenForInvigilateOperationCompleted);
            }
            this.InvokeAsync("GetCentresForTokenForInvigilate", new object[] {
                        token}, this.GetCentresForTokenForInvigilateOperationCompleted, userState);
        }
        
        private void OnGetCentresForTokenForInvigilateOperationCompleted(object arg) {
            if ((this.GetCentresForTokenForInvigilateCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetCentresForTokenForInvigilateCompleted(this, new GetCentresForTokenForInvigilateCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://assessment-vendor.example/secureassess/GetCentresForTokenForInvigilateFromScheduleForPrin" +
            "t", RequestNamespace="http://assessment-vendor.example/secureassess/", ResponseNamespace="http://assessment-vendor.example/secureassess/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetCentresForTokenForInvigilateFromScheduleForPrint(string token) {
            object[] results = this.Invoke("GetCentresForTokenForInvigilateFromScheduleForPrint", new object[] {
                        token});
            return ((string)(results[0]));
        }

        /// <remarks/>
        public void GetCentresForTokenForInvigilateFromScheduleForPrintAsync(string token) {
            this.GetCentresForTokenForInvigilateFromScheduleForPrintAsync(token, null);
        }

        /// <remarks/>
        public void GetCentresForTokenForInvigilateFromScheduleForPrintAsync(string token, object userState) {
            if ((this.GetCentresForTokenForInvigilateFromScheduleForPrintOperationCompleted == null)) {
                this.GetCentresForTokenForInvigilateFromScheduleForPrintOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetCentresForTokenForInvigilateFromScheduleForPrintOperationCompleted);
            }
            this.InvokeAsync("GetCentresForTokenForInvigilateFromScheduleForPrint", new object[] {
                        token}, this.GetCentresForTokenForInvigilateFromScheduleForPrintOperationCompleted, userState);
        }
        
        private void OnGetCentresForTokenForInvigilateFromScheduleForPrintOperationCompleted(object arg) {
            if ((this.GetCentresForTokenForInvigilateFromScheduleForPrintCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetCentresForTokenForInvigilateFromScheduleForPrintCompleted(this, new GetCentresForTokenForInvigilateFromScheduleForPrintCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://assessment-vendor.example/secureassess/GetCentresForTokenForKeycodes", RequestNamespace="http://assessment-vendor.example/secureassess/", ResponseNamespace="http://assessment-vendor.example/secureassess/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetCentresForTokenForKeycodes(string token) {
            object[] results = this.Invoke("GetCentresForTokenForKeycodes", new object[] {
                        token});
            return ((string)(results[0]));
        }

        /// <remarks/>
        public void GetCentresForTokenForKeycodesAsync(string token) {
            this.GetCentresForTokenForKeycodesAsync(token, null);
        }

        /// <remarks/>
        public void GetCentresForTokenForKeycodesAsync(string token, object userState) {
            if ((this.GetCentresForTokenForKeycodesOperationCompleted == null)) {
                this.GetCentresForTokenForKeycodesOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetCentresForTokenForKeycodesOperationCompleted);
            }
            this.InvokeAsync("GetCentresForTokenForKeycodes", new object[] {
                        token}, this.GetCentresForTokenForKeycodesOperationCompleted, userState);
        }
        
        private void OnGetCentresForTokenForKeycodesOperationCompleted(object arg) {
            if ((this.GetCentresForTokenForKeycodesCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetCentresForTokenForKeycodesCompleted(this, new GetCentresForTokenForKeycodesCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://assessment-vendor.example/secureassess/GetQualificationsForTokenForCentreForPrintingInvig" +
            "ilationFromScheduleUI", RequestNamespace="http://assessment-vendor.example/secureassess/", ResponseNamespace="http://assessment-vendor.example/secureassess/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetQualificationsForTokenForCentreForPrintingInvigilationFromScheduleUI(string token, int centreId) {
            object[] results = this.Invoke("GetQualificationsForTokenForCentreForPrintingInvigilationFromScheduleUI", new object[] {
                        token,
                        centreId});
            return ((string)(results[0]));
        }

        /// <remarks/>
        public void GetQualificationsForTokenForCentreForPrintingInvigilationFromScheduleUIAsync(string token, int centreId) {
            this.GetQualificationsForTokenForCentreForPrintingInvigilationFromScheduleUIAsync(token, centreId, null);
        }

        /// <remarks/>
        public void GetQualificationsForTokenForCentreForPrintingInvigilationFromScheduleUIAsync(string token, int centreId, object userState) {
            if ((this.GetQualificationsForTokenForCentreForPrintingInvigilationFromScheduleUIOperationCompleted == null)) {
                this.GetQualificationsForTokenForCentreForPrintingInvigilationFromScheduleUIOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetQualificationsForTokenForCentreForPrintingInvigilationFromScheduleUIOperationCompleted);
            }
            this.InvokeAsync("GetQualificationsForTokenForCentreForPrintingInvigilationFromScheduleUI", new object[] {
                        token,
                        centreId}, this.GetQualificationsForTokenForCentreForPrintingInvigilationFromScheduleUIOperationCompleted, userState);
        }
        
        private void OnGetQualificationsForTokenForCentreForPrintingInvigilationFromScheduleUIOperationCompleted(object arg) {
            if ((this.GetQualificationsForTokenForCentreForPrintingInvigilationFromScheduleUICompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetQualificationsForTokenForCentreForPrintingInvigilationFromScheduleUICompleted(this, new GetQualificationsForTokenForCentreForPrintingInvigilationFromScheduleUICompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://assessment-vendor.example/secureassess/GetQualificationsForTokenForCentreForInvigilate", RequestNamespace="http://assessment-vendor.example/secureassess/", ResponseNamespace="http://assessment-vendor.example/secureassess/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetQualificationsForTokenForCentreForInvigilate(string token, int centreId) {
            object[] results = this.Invoke("GetQualificationsForTokenForCentreForInvigilate", new object[] {
                        token,
                        centreId});
            return ((string)(results[0]));
        }

        /// <remarks/>
        public void GetQualificationsForTokenForCentreForInvigilateAsync(string token, int centreId) {
            this.GetQualificationsForTokenForCentreForInvigilateAsync(token, centreId, null);
        }

        /// <remarks/>
        public void GetQualificationsForTokenForCentreForInvigilateAsync(string token, int centreId, object userState) {
            if ((this.GetQualificationsForTokenForCentreForInvigilateOperationCompleted == null)) {
                this.GetQualificationsForTokenForCentreForInvigilateOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetQualificationsForTokenForCentreForInvigilateOperationCompleted);
            }
            this.InvokeAsync("GetQualificationsForTokenForCentreForInvigilate", new object[] {
                        token,
                        centreId}, this.GetQualificationsForTokenForCentreForInvigilateOperationCompleted, userState);
        }
        
        private void OnGetQualificationsForTokenForCentreForInvigilateOperationCompleted(object arg) {
            if ((this.GetQualificationsForTokenForCentreForInvigilateCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetQualificationsForTokenForCentreForInvigilateCompleted(this, new GetQualificationsForTokenForCentreForInvigilateCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://assessment-vendor.example/secureassess/GetQualificationsForTokenForCentreForKeycodes", RequestNamespace="http://assessment-vendor.example/secureassess/", ResponseNamespace="http://assessment-vendor.example/secureassess/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetQualificationsForTokenForCentreForKeycodes(string token, int centreId) {
            object[] results = this.Invoke("GetQualificationsForTokenForCentreForKeycodes", new object[] {
                        token,
                        centreId});
            return ((string)(results[0]));
        }

        /// <remarks/>
        public void GetQualificationsForTokenForCentreForKeycodesAsync(string token, int centreId) {
            this.GetQualificationsForTokenForCentreForKeycodesAsync(token, centreId, null);
        }

        /// <remarks/>
        public void GetQualificationsForTokenForCentreForKeycodesAsync(string token, int centreId, object userState) {
            if ((this.GetQualificationsForTokenForCentreForKeycodesOperationCompleted == null)) {
                this.GetQualificationsForTokenForCentreForKeycodesOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetQualificationsForTokenForCentreForKeycodesOperationCompleted);
            }
            this.InvokeAsync("GetQualificationsForTokenForCentreForKeycodes", new object[] {
                        token,
                        centreId}, this.GetQualificationsForTokenForCentreForKeycodesOperationCompleted, userState);
        }
        
        private void OnGetQualificationsForTokenForCentreForKeycodesOperationCompleted(object arg) {
            if ((this.GetQualificationsForTokenForCentreForKeycodesCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetQualificationsForTokenForCentreForKeycodesCompleted(this, new GetQualificationsForTokenForCentreForKeycodesCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://assessment-vendor.example/secureassess/GetExamsForQualificationForInvigilate", RequestNamespace="http://assessment-vendor.example/secureassess/", ResponseNamespace="http://assessment-vendor.example/secureassess/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetExamsForQualificationForInvigilate(string token, int qualificationId, int centreID) {
            object[] results = this.Invoke("GetExamsForQualificationForInvigilate", new object[] {
                        token,
                        qualificationId,
                        centreID});
            return ((string)(results[0]));
        }

        /// <remarks/>
        public void GetExamsForQualificationForInvigilateAsync(string token, int qualificationId, int centreID) {
            this.GetExamsForQualificationForInvigilateAsync(token, qualificationId, centreID, null);
        }

        /// <remarks/>
        public void GetExamsForQualificationForInvigilateAsync(string token, int qualificationId, int centreID, object userState) {
            if ((this.GetExamsForQualificationForInvigilateOperationCompleted == null)) {
                this.GetExamsForQualificationForInvigilateOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetExamsForQualificationForInvigilateOperationCompleted);
            }
            this.InvokeAsync("GetExamsForQualificationForInvigilate", new object[] {
                        token,
                        qualificationId,
                        centreID}, this.GetExamsForQualificationForInvigilateOperationCompleted, userState);
        }
        
        private void OnGetExamsForQualificationForInvigilateOperationCompleted(object arg) {
            if ((this.GetExamsForQualificationForInvigilateCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetExamsForQualificationForInvigilateCompleted(this, new GetExamsForQualificationForInvigilateCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://assessment-vendor.example/secureassess/GetExamsForQualificationForPrintingInvigilationFr" +
            "omScheduleUI", RequestNamespace="http://assessment-vendor.example/secureassess/", ResponseNamespace="http://assessment-vendor.example/secureassess/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetExamsForQualificationForPrintingInvigilationFromScheduleUI(string token, int qualificationId, int centreId) {
            object[] results = this.Invoke("GetExamsForQualificationForPrintingInvigilationFromScheduleUI", new object[] {
                        token,
                        qualificationId,
                        centreId});
            return ((string)(results[0]));
        }

        /// <remarks/>
        public void GetExamsForQualificationForPrintingInvigilationFromScheduleUIAsync(string token, int qualificationId, int centreId) {
            this.GetExamsForQualificationForPrintingInvigilationFromScheduleUIAsync(token, qualificationId, centreId, null);
        }

        /// <remarks/>
        public void GetExamsForQualificationForPrintingInvigilationFromScheduleUIAsync(string token, int qualificationId, int centreId, object userState) {
            if ((this.GetExamsForQualificationForPrintingInvigilationFromScheduleUIOperationCompleted == null)) {
                this.GetExamsForQualificationForPrintingInvigilationFromScheduleUIOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetExamsForQualificationForPrintingInvigilationFromScheduleUIOperationCompleted);
            }
            this.InvokeAsync("GetExamsForQualificationForPrintingInvigilationFromScheduleUI", new object[] {
                        token,
                        qualificationId,
                        centreId}, this.GetExamsForQualificationForPrintingInvigilationFromScheduleUIOperationCompleted, userState);
        }
        
        private void OnGetExamsForQualificationForPrintingInvigilationFromScheduleUIOperationCompleted(object arg) {
            if ((this.GetExamsForQualificationForPrintingInvigilationFromScheduleUICompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetExamsForQualificationForPrintingInvigilationFromScheduleUICompleted(this, new GetExamsForQualificationForPrintingInvigilationFromScheduleUICompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://assessment-vendor.example/secureassess/GetExamsForQualificationForKeycodes", RequestNamespace="http://assessment-vendor.example/secureassess/", ResponseNamespace="http://assessment-vendor.example/secureassess/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetExamsForQualificationForKeycodes(string token, int qualificationId, int centreID) {
            object[] results = this.Invoke("GetExamsForQualificationForKeycodes", new object[] {
                        token,
                        qualificationId,
                        centreID});
            return ((string)(results[0]));
        }

        /// <remarks/>
        public void GetExamsForQualificationForKeycodesAsync(string token, int qualificationId, int centreID) {
            this.GetExamsForQualificationForKeycodesAsync(token, qualificationId, centreID, null);
        }

        /// <remarks/>
        public void GetExamsForQualificationForKeycodesAsync(string token, int qualificationId, int centreID, object userState) {
            if ((this.GetExamsForQualificationForKeycodesOperationCompleted == null)) {
                this.GetExamsForQualificationForKeycodesOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetExamsForQualificationForKeycodesOperationCompleted);
            }
            this.InvokeAsync("GetExamsForQualificationForKeycodes", new object[] {
                        token,
                        qualificationId,
                        centreID}, this.GetExamsForQualificationForKeycodesOperationCompleted, userState);
        }
        
        private void OnGetExamsForQualificationForKeycodesOperationCompleted(object arg) {
            if ((this.GetExamsForQualificationForKeycodesCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetExamsForQualificationForKeycodesCompleted(this, new GetExamsForQualificationForKeycodesCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://assessment-vendor.example/secureassess/ModifyDurationForExamInstance", RequestNamespace="http://assessment-vendor.example/secureassess/", ResponseNamespace="http://assessment-vendor.example/secureassess/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string ModifyDurationForExamInstance(string token, ModifyDurationRequest modifyDurationRequest) {
            object[] results = this.Invoke("ModifyDurationForExamInstance", new object[] {
                        token,
                        modifyDurationRequest});
            return ((string)(results[0]));
        }

        /// <remarks/>
        public void ModifyDurationForExamInstanceAsync(string token, ModifyDurationRequest modifyDurationRequest) {
            this.ModifyDurationForExamInstanceAsync(token, modifyDurationRequest, null);
        }

        /// <remarks/>
        public void ModifyDurationForExamInstanceAsync(string token, ModifyDurationRequest modifyDurationRequest, object userState) {
            if ((this.ModifyDurationForExamInstanceOperationCompleted == null)) {
                this.ModifyDurationForExamInstanceOperationCompleted = new System.Threading.SendOrPostCallback(this.OnModifyDurationForExamInstanceOperationCompleted);
            }
            this.InvokeAsync("ModifyDurationForExamInstance", new object[] {
                        token,
                        modifyDurationRequest}, this.ModifyDurationForExamInstanceOperationCompleted, userState);
        }
        
        private void OnModifyDurationForExamInstanceOperationCompleted(object arg) {
            if ((this.ModifyDurationForExamInstanceCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.ModifyDurationForExamInstanceCompleted(this, new ModifyDurationForExamInstanceCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://assessment-vendor.example/secureassess/StoreFailedUploadForExamSession", RequestNamespace="http://assessment-vendor.example/secureassess/", ResponseNamespace="http://assessment-vendor.example/secureassess/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string StoreFailedUploadForExamSession(string token, int examSessionId, string examXml, string uploadDocumentsStrutureXml, [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] attachedDocumentZip) {
            object[] results = this.Invoke("StoreFailedUploadForExamSession", new object[] {
                        token,
                        examSessionId,
                        examXml,
                        uploadDocumentsStrutureXml,
                        attachedDocumentZip});
            return ((string)(results[0]));
        }

        /// <remarks/>
        public void StoreFailedUploadForExamSessionAsync(string token, int examSessionId, string examXml, string uploadDocumentsStrutureXml, byte[] attachedDocumentZip) {
            this.StoreFailedUploadForExamSessionAsync(token, examSessionId, examXml, uploadDocumentsStrutureXml, attachedDocumentZip, null);
        }

        /// <remarks/>
        public void StoreFailedUploadForExamSessionAsync(string token, int examSessionId, string examXml, string uploadDocumentsStrutureXml, byte[] attachedDocumentZip, object userState) {
            if ((this.StoreFailedUploadForExamSessionOperationCompleted == null)) {
                this.StoreFailedUploadForExamSessionOperationCompleted = new System.Threading.SendOrPostCallback(this.OnStoreFailedUploadForExamSessionOperationCompleted);
            }
            this.InvokeAsync("StoreFailedUploadForExamSession", new object[] {
                        token,
                        examSessionId,
                        examXml,
                        uploadDocumentsStrutureXml,
                        attachedDocumentZip}, this.StoreFailedUploadForExamSessionOperationCompleted, userState);
        }
        
        private void OnStoreFailedUploadForExamSessionOperationCompleted(object arg) {
            if ((this.StoreFailedUploadForExamSessionCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.StoreFailedUploadForExamSessionCompleted(this, new StoreFailedUploadForExamSessionCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://assessment-vendor.example/secureassess/GetEarliestDateForExamAndCentre", RequestNamespace="http://assessment-vendor.example/secureassess/", ResponseNamespace="http://assessment-vendor.example/secureassess/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetEarliestDateForExamAndCentre(string token, int examID, int centreID, bool keycodesMode) {
            object[] results = this.Invoke("GetEarliestDateForExamAndCentre", new object[] {
                        token,
                        examID,
                        centreID,
                        keycodesMode});
            return ((string)(results[0]));
        }

        /// <remarks/>
        public void GetEarliestDateForExamAndCentreAsync(string token, int examID, int centreID, bool keycodesMode) {
            this.GetEarliestDateForExamAndCentreAsync(token, examID, centreID, keycodesMode, null);
        }

        /// <remarks/>
        public void GetEarliestDateForExamAndCentreAsync(string token, int examID, int centreID, bool keycodesMode, object userState) {
            if ((this.GetEarliestDateForExamAndCentreOperationCompleted == null)) {
                this.GetEarliestDateForExamAndCentreOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetEarliestDateForExamAndCentreOperationCompleted);
            }
            this.InvokeAsync("GetEarliestDateForExamAndCentre", new object[] {
                        token,
                        examID,
                        centreID,
                        keycodesMode}, this.GetEarliestDateForExamAndCentreOperationCompleted, userState);
        }
        
        private void OnGetEarliestDateForExamAndCentreOperationCompleted(object arg) {
            if ((this.GetEarliestDateForExamAndCentreCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetEarliestDateForExamAndCentreCompleted(this, new GetEarliestDateForExamAndCentreCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://assessment-vendor.example/secureassess/GetCohortUsersByCriteria", RequestNamespace="http://assessment-vendor.example/secureassess/", ResponseNamespace="http://assessment-vendor.example/secureassess/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetCohortUsersByCriteria(string token, int centreId, int qualificationId, int examId, string startTime, string endTime, string date) {
            object[] results = this.Invoke("GetCohortUsersByCriteria", new object[] {
                        token,
                        centreId,
                        qualificationId,
                        examId,
                        startTime,
                        endTime,
                        date});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public void GetCohortUsersByCriteriaAsync(string token, int centreId, int qualificationId, int examId, string startTime, string endTime, string date) {
            this.GetCohortUsersByCriteriaAsync(token, centreId, qualificationId, examId, startTime, endTime, date, null);
        }
        
        /// <remarks/>
        public void GetCohortUsersByCriteriaAsync(string token, int centreId, int qualificationId, int examId, string startTime, string endTime, string date, object userState) {
            if ((this.GetCohortUsersByCriteriaOperationCompleted == null)) {
                this.GetCohortUsersByCriteriaOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetCohortUsersByCriteriaOperationCompleted);
            }
            this.InvokeAsync("GetCohortUsersByCriteria", new object[] {
                        token,
                        centreId,
                        qualificationId,
                        examId,
                        startTime,
                        endTime,
                        date}, this.GetCohortUsersByCriteriaOperationCompleted, userState);
        }

        private void OnGetCohortUsersByCriteriaOperationCompleted(object arg) {
            if ((this.GetCohortUsersByCriteriaCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetCohortUsersByCriteriaCompleted(this, new GetCohortUsersByCriteriaCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://assessment-vendor.example/secureassess/GetCenterQualExamForSelectedUserInvigilateToPrint", RequestNamespace="http://assessment-vendor.example/secureassess/", ResponseNamespace="http://assessment-vendor.example/secureassess/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetCenterQualExamForSelectedUserInvigilateToPrint(string token, int examSessionId) {
            object[] results = this.Invoke("GetCenterQualExamForSelectedUserInvigilateToPrint", new object[] {
                        token,
                        examSessionId});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public void GetCenterQualExamForSelectedUserInvigilateToPrintAsync(string token, int examSessionId) {
            this.GetCenterQualExamForSelectedUserInvigilateToPrintAsync(token, examSessionId, null);
        }
        
        /// <remarks/>
        public void GetCenterQualExamForSelectedUserInvigilateToPrintAsync(string token, int examSessionId, object userState) {
            if ((this.GetCenterQualExamForSelectedUserInvigilateToPrintOperationCompleted == null)) {
                this.GetCenterQualExamForSelectedUserInvigilateToPrintOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetCenterQualExamForSelectedUserInvigilateToPrintOperationCompleted);
            }
            this.InvokeAsync("GetCenterQualExamForSelectedUserInvigilateToPrint", new object[] {
                        token,
                        examSessionId}, this.GetCenterQualExamForSelectedUserInvigilateToPrintOperationCompleted, userState);
        }
        
        private void OnGetCenterQualExamForSelectedUserInvigilateToPrintOperationCompleted(object arg) {
            if ((this.GetCenterQualExamForSelectedUserInvigilateToPrintCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetCenterQualExamForSelectedUserInvigilateToPrintCompleted(this, new GetCenterQualExamForSelectedUserInvigilateToPrintCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://assessment-vendor.example/secureassess/GetInvigilatorAttendanceRegister", RequestNamespace="http://assessment-vendor.example/secureassess/", ResponseNamespace="http://assessment-vendor.example/secureassess/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetInvigilatorAttendanceRegister(string token, string examScheduleIds, bool isExamScheduledInstanceSelectedExamOption, string date, int startTime, int endTime, bool useSelectedExams) {
            object[] results = this.Invoke("GetInvigilatorAttendanceRegister", new object[] {
                        token,
                        examScheduleIds,
                        isExamScheduledInstanceSelectedExamOption,
                        date,
                        startTime,
                        endTime,
                        useSelectedExams});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public void GetInvigilatorAttendanceRegisterAsync(string token, string examScheduleIds, bool isExamScheduledInstanceSelectedExamOption, string date, int startTime, int endTime, bool useSelectedExams) {
            this.GetInvigilatorAttendanceRegisterAsync(token, examScheduleIds, isExamScheduledInstanceSelectedExamOption, date, startTime, endTime, useSelectedExams, null);
        }
        
        /// <remarks/>
        public void GetInvigilatorAttendanceRegisterAsync(string token, string examScheduleIds, bool isExamScheduledInstanceSelectedExamOption, string date, int startTime, int endTime, bool useSelectedExams, object userState) {
            if ((this.GetInvigilatorAttendanceRegisterOperationCompleted == null)) {
                this.GetInvigilatorAttendanceRegisterOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetInvigilatorAttendanceRegisterOperationCompleted);
            }
            this.InvokeAsync("GetInvigilatorAttendanceRegister", new object[] {
                        token,
                        examScheduleIds,
                        isExamScheduledInstanceSelectedExamOption,
                        date,
                        startTime,
                        endTime,
                        useSelectedExams}, this.GetInvigilatorAttendanceRegisterOperationCompleted, userState);
        }
        
        private void OnGetInvigilatorAttendanceRegisterOperationCompleted(object arg) {
            if ((this.GetInvigilatorAttendanceRegisterCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetInvigilatorAttendanceRegisterCompleted(this, new GetInvigilatorAttendanceRegisterCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://assessment-vendor.example/secureassess/GetInvigilatorAssessmentKeycodeSlips", RequestNamespace="http://assessment-vendor.example/secureassess/", ResponseNamespace="http://assessment-vendor.example/secureassess/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetInvigilatorAssessmentKeycodeSlips(string token, string examScheduleIds, bool isSingleKeycodePerPage, bool isExamScheduledInstanceSelectedExamOption) {
            object[] results = this.Invoke("GetInvigilatorAssessmentKeycodeSlips", new object[] {
                        token,
                        examScheduleIds,
                        isSingleKeycodePerPage,
                        isExamScheduledInstanceSelectedExamOption});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public void GetInvigilatorAssessmentKeycodeSlipsAsync(string token, string examScheduleIds, bool isSingleKeycodePerPage, bool isExamScheduledInstanceSelectedExamOption) {
            this.GetInvigilatorAssessmentKeycodeSlipsAsync(token, examScheduleIds, isSingleKeycodePerPage, isExamScheduledInstanceSelectedExamOption, null);
        }
        
        /// <remarks/>
        public void GetInvigilatorAssessmentKeycodeSlipsAsync(string token, string examScheduleIds, bool isSingleKeycodePerPage, bool isExamScheduledInstanceSelectedExamOption, object userState) {
            if ((this.GetInvigilatorAssessmentKeycodeSlipsOperationCompleted == null)) {
                this.GetInvigilatorAssessmentKeycodeSlipsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetInvigilatorAssessmentKeycodeSlipsOperationCompleted);
            }
            this.InvokeAsync("GetInvigilatorAssessmentKeycodeSlips", new object[] {
                        token,
                        examScheduleIds,
                        isSingleKeycodePerPage,
                        isExamScheduledInstanceSelectedExamOption}, this.GetInvigilatorAssessmentKeycodeSlipsOperationCompleted, userState);
        }
        
        private void OnGetInvigilatorAssessmentKeycodeSlipsOperationCompleted(object arg) {
            if ((this.GetInvigilatorAssessmentKeycodeSlipsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetInvigilatorAssessmentKeycodeSlipsCompleted(this, new GetInvigilatorAssessmentKeycodeSlipsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://assessment-vendor.example/secureassess/GetInvigilatorSupervisionForm", RequestNamespace="http://assessment-vendor.example/secureassess/", ResponseNamespace="http://assessment-vendor.example/secureassess/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetInvigilatorSupervisionForm(string token, int scheduledExamId, bool isSelectedExamOption, string date, int startTime, int endTime, bool useSelectedExams) {
            object[] results = this.Invoke("GetInvigilatorSupervisionForm", new object[] {
                        token,
                        scheduledExamId,
                        isSelectedExamOption,
                        date,
                        startTime,
                        endTime,
                        useSelectedExams});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public void GetInvigilatorSupervisionFormAsync(string token, int scheduledExamId, bool isSelectedExamOption, string date, int startTime, int endTime, bool useSelectedExams) {
            this.GetInvigilatorSupervisionFormAsync(token, scheduledExamId, isSelectedExamOption, date, startTime, endTime, useSelectedExams, null);
        }
        
        /// <remarks/>
        public void GetInvigilatorSupervisionFormAsync(string token, int scheduledExamId, bool isSelectedExamOption, string date, int startTime, int endTime, bool useSelectedExams, object userState) {
            if ((this.GetInvigilatorSupervisionFormOperationCompleted == null)) {
                this.GetInvigilatorSupervisionFormOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetInvigilatorSupervisionFormOperationCompleted);
            }
            this.InvokeAsync("GetInvigilatorSupervisionForm", new object[] {
                        token,
                        scheduledExamId,
                        isSelectedExamOption,
                        date,
                        startTime,
                        endTime,
                        useSelectedExams}, this.GetInvigilatorSupervisionFormOperationCompleted, userState);
        }
        
        private void OnGetInvigilatorSupervisionFormOperationCompleted(object arg) {
            if ((this.GetInvigilatorSupervisionFormCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetInvigilatorSupervisionFormCompleted(this, new GetInvigilatorSupervisionFormCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://assessment-vendor.example/secureassess/ProcessUploadedItemResponseFile", RequestNamespace="http://assessment-vendor.example/secureassess/", ResponseNamespace="http://assessment-vendor.example/secureassess/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string ProcessUploadedItemResponseFile(string token, string fileName, int uploadType) {
            object[] results = this.Invoke("ProcessUploadedItemResponseFile", new object[] {
                        token,
                        fileName,
                        uploadType});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public void ProcessUploadedItemResponseFileAsync(string token, string fileName, int uploadType) {
            this.ProcessUploadedItemResponseFileAsync(token, fileName, uploadType, null);
        }
        
        /// <remarks/>
        public void ProcessUploadedItemResponseFileAsync(string token, string fileName, int uploadType, object userState) {
            if ((this.ProcessUploadedItemResponseFileOperationCompleted == null)) {
                this.ProcessUploadedItemResponseFileOperationCompleted = new System.Threading.SendOrPostCallback(this.OnProcessUploadedItemResponseFileOperationCompleted);
            }
            this.InvokeAsync("ProcessUploadedItemResponseFile", new object[] {
                        token,
                        fileName,
                        uploadType}, this.ProcessUploadedItemResponseFileOperationCompleted, userState);
        }
        
        private void OnProcessUploadedItemResponseFileOperationCompleted(object arg) {
            if ((this.ProcessUploadedItemResponseFileCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.ProcessUploadedItemResponseFileCompleted(this, new ProcessUploadedItemResponseFileCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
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
