//------------------------------------------------------------------------------
// SOAP client proxy of the central update service, in the form wsdl.exe generates,
// written from its callers (AppUpdateProviderWebService, CCentral).
//------------------------------------------------------------------------------

namespace ZALNOLIA.Updater.centralservice {
    using System;
    using System.Web.Services;
    using System.Diagnostics;
    using System.Web.Services.Protocols;
    using System.ComponentModel;
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.3761.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="UpdateServiceSoap", Namespace="http://tempuri.org/")]
    public partial class UpdateService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        public UpdateService() {
            this.Url = global::ZALNOLIA.Updater.Properties.Settings.Default.Updater_centralservice_UpdateService;
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetAvailableUpdateVersions", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetAvailableUpdateVersions(string token, string programName, decimal currentVersion) {
            object[] results = this.Invoke("GetAvailableUpdateVersions", new object[] {
                        token,
                        programName,
                        currentVersion});
            return ((string)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetUpdate", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")]
        public byte[] GetUpdate(string token, string programName, decimal currentVersion, decimal requiredVersion) {
            object[] results = this.Invoke("GetUpdate", new object[] {
                        token,
                        programName,
                        currentVersion,
                        requiredVersion});
            return ((byte[])(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetAvailableUpdateVersionsForLocal", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetAvailableUpdateVersionsForLocal(string commsKey, decimal currentVersion) {
            object[] results = this.Invoke("GetAvailableUpdateVersionsForLocal", new object[] {
                        commsKey,
                        currentVersion});
            return ((string)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetUpdateForLocal", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")]
        public byte[] GetUpdateForLocal(string commsKey, decimal currentVersion, decimal requiredVersion) {
            object[] results = this.Invoke("GetUpdateForLocal", new object[] {
                        commsKey,
                        currentVersion,
                        requiredVersion});
            return ((byte[])(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/SetVersionForLocal", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string SetVersionForLocal(string commsKey, decimal version) {
            object[] results = this.Invoke("SetVersionForLocal", new object[] {
                        commsKey,
                        version});
            return ((string)(results[0]));
        }
    }
}
