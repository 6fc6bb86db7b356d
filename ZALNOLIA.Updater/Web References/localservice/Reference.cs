//------------------------------------------------------------------------------
// SOAP client proxy of the local update helper service, in the form wsdl.exe generates,
// written from its caller (CLocal).
//------------------------------------------------------------------------------

namespace ZALNOLIA.Updater.localservice {
    using System;
    using System.Web.Services;
    using System.Diagnostics;
    using System.Web.Services.Protocols;
    using System.ComponentModel;
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.3761.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="UpdateHelperServiceSoap", Namespace="http://tempuri.org/")]
    public partial class UpdateHelperService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        public UpdateHelperService() {
            this.Url = global::ZALNOLIA.Updater.Properties.Settings.Default.Updater_localservices_UpdateHelperService;
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/Ping", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string Ping() {
            object[] results = this.Invoke("Ping", new object[0]);
            return ((string)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/SetUpdateStatus", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string SetUpdateStatus(decimal version, bool succeeded, string reason) {
            object[] results = this.Invoke("SetUpdateStatus", new object[] {
                        version,
                        succeeded,
                        reason});
            return ((string)(results[0]));
        }
    }
}
