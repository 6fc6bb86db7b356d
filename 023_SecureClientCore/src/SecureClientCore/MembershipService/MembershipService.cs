#pragma warning disable 1591

namespace SecureClientCore.MembershipService {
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
    [System.Web.Services.WebServiceBindingAttribute(Name="MembershipServiceSoap", Namespace="http://assessment-vendor.example/secureassess/")]
    public class MembershipService : System.Web.Services.Protocols.SoapHttpClientProtocol {

        private System.Threading.SendOrPostCallback ValidateUserOperationCompleted;

        private System.Threading.SendOrPostCallback GetAllPermissionsForTokenOperationCompleted;

        private System.Threading.SendOrPostCallback GetOfflineDistributionSettingForTokenOperationCompleted;

        private bool useDefaultCredentialsSetExplicitly;

        public MembershipService() {
            this.Url = global::SecureClientCore.Properties.Settings.Default.SecureClientCore_MembershipService_MembershipService;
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
        public event ValidateUserCompletedEventHandler ValidateUserCompleted;
        
        /// <remarks/>
        public event GetAllPermissionsForTokenCompletedEventHandler GetAllPermissionsForTokenCompleted;
        
        /// <remarks/>
        public event GetOfflineDistributionSettingForTokenCompletedEventHandler GetOfflineDistributionSettingForTokenCompleted;
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://assessment-vendor.example/secureassess/ValidateUser", RequestNamespace="http://assessment-vendor.example/secureassess/", ResponseNamespace="http://assessment-vendor.example/secureassess/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string ValidateUser(string username, string password) {
            object[] results = this.Invoke("ValidateUser", new object[] {
                        username,
                        password});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public void ValidateUserAsync(string username, string password) {
            this.ValidateUserAsync(username, password, null);
        }
        
        /// <remarks/>
        public void ValidateUserAsync(string username, string password, object userState) {
            if ((this.ValidateUserOperationCompleted == null)) {
                this.ValidateUserOperationCompleted = new System.Threading.SendOrPostCallback(this.OnValidateUserOperationCompleted);
            }
            this.InvokeAsync("ValidateUser", new object[] {
                        username,
                        password}, this.ValidateUserOperationCompleted, userState);
        }
        
        private void OnValidateUserOperationCompleted(object arg) {
            if ((this.ValidateUserCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.ValidateUserCompleted(this, new ValidateUserCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://assessment-vendor.example/secureassess/GetAllPermissionsForToken", RequestNamespace="http://assessment-vendor.example/secureassess/", ResponseNamespace="http://assessment-vendor.example/secureassess/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetAllPermissionsForToken(string token) {
            object[] results = this.Invoke("GetAllPermissionsForToken", new object[] {
                        token});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public void GetAllPermissionsForTokenAsync(string token) {
            this.GetAllPermissionsForTokenAsync(token, null);
        }
        
        /// <remarks/>
        public void GetAllPermissionsForTokenAsync(string token, object userState) {
            if ((this.GetAllPermissionsForTokenOperationCompleted == null)) {
                this.GetAllPermissionsForTokenOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetAllPermissionsForTokenOperationCompleted);
            }
            this.InvokeAsync("GetAllPermissionsForToken", new object[] {
                        token}, this.GetAllPermissionsForTokenOperationCompleted, userState);
        }
        
        private void OnGetAllPermissionsForTokenOperationCompleted(object arg) {
            if ((this.GetAllPermissionsForTokenCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetAllPermissionsForTokenCompleted(this, new GetAllPermissionsForTokenCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://assessment-vendor.example/secureassess/GetOfflineDistributionSettingForToken", RequestNamespace="http://assessment-vendor.example/secureassess/", ResponseNamespace="http://assessment-vendor.example/secureassess/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetOfflineDistributionSettingForToken(string token) {
            object[] results = this.Invoke("GetOfflineDistributionSettingForToken", new object[] {
                        token});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public void GetOfflineDistributionSettingForTokenAsync(string token) {
            this.GetOfflineDistributionSettingForTokenAsync(token, null);
        }
        
        /// <remarks/>
        public void GetOfflineDistributionSettingForTokenAsync(string token, object userState) {
            if ((this.GetOfflineDistributionSettingForTokenOperationCompleted == null)) {
                this.GetOfflineDistributionSettingForTokenOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetOfflineDistributionSettingForTokenOperationCompleted);
            }
            this.InvokeAsync("GetOfflineDistributionSettingForToken", new object[] {
                        token}, this.GetOfflineDistributionSettingForTokenOperationCompleted, userState);
        }
        
        private void OnGetOfflineDistributionSettingForTokenOperationCompleted(object arg) {
            if ((this.GetOfflineDistributionSettingForTokenCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetOfflineDistributionSettingForTokenCompleted(this, new GetOfflineDistributionSettingForTokenCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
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
