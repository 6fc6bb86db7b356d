/*
 * Client-side SOAP operations covering exam status, exam submission, content packages and
 * exam-session documents, built on SoapHttpClientProtocol. Each operation has a blocking method
 * and an async pair. The blocking method passes its arguments to Invoke and casts the first
 * returned element. In the async pair, the short overload forwards a null user state to the long
 * one, which creates a SendOrPostCallback in a field on first use and hands the call to
 * InvokeAsync. When the call ends, the matching On...Completed method repacks the
 * InvokeCompletedEventArgs into an operation-specific args object and passes it to the handler
 * stored in a field, or drops it if that field is null. The cached callbacks and handler fields
 * belong to the proxy instance and are shared by every call made through it.
 */
namespace SecureClientCore.AssessmentService {
    using System.Web.Services;
    using System.Xml.Serialization;
    using System.Web.Services.Protocols;
    using System.ComponentModel;
    
    
    public partial class AssessmentService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <summary>
        /// Runs when an asynchronous GetItemResult call finishes, because InvokeAsync reports its
        /// outcome through this callback. The results, error, cancel flag and user state are copied
        /// unchanged into GetItemResultCompletedEventArgs and passed to bcs, with this proxy as the
        /// sender.
        /// </summary>
        private void OnGetItemResultOperationCompleted(object arg) {
            // The null test runs at completion time, not at call time. A handler attached after
            // the call started but before it finished still gets the result. If none is attached,
            // the outcome, including any error, is silently lost.
            if ((this.bcs != null)) {
                // InvokeAsync always delivers an InvokeCompletedEventArgs here. Any other argument
                // type would throw InvalidCastException at this cast.
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.bcs(this, new GetItemResultCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Document/literal wrapped binding. The three arguments go out as child elements of a
        /// GetExamInstanceStatus wrapper in the request namespace, and the reply is read from the
        /// wrapper in the response namespace. The first string is the SOAPAction header the server
        /// uses to pick the operation.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://examvendor.example/secureassess/GetExamInstanceStatus", RequestNamespace="http://examvendor.example/secureassess/", ResponseNamespace="http://examvendor.example/secureassess/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetExamInstanceStatus(string token, int examInstanceId, string hash) {
            // Invoke finds this method by the name string, so the string must match the C# method
            // name. Values are bound to parameters by position, so the array order must follow the
            // signature. The call blocks until a reply arrives, and a SOAP fault is thrown as an
            // exception rather than returned.
            object[] results = this.Invoke("GetExamInstanceStatus", new object[] {
                        token,
                        examInstanceId,
                        hash});
            // The single return value is always the first element of the results array. A null
            // element casts to a null string without throwing.
            return ((string)(results[0]));
        }
        
        /// <summary>
        /// Passes a null user state, so completions of overlapping calls started through this
        /// overload cannot be told apart by UserState.
        /// </summary>
        public void GetExamInstanceStatusAsync(string token, int examInstanceId, string hash) {
            this.GetExamInstanceStatusAsync(token, examInstanceId, hash, null);
        }
        
        /// <summary>
        /// Returns without waiting for the server. userState travels unchanged into the completed
        /// args so a caller can match each completion to the call that caused it.
        /// </summary>
        public void GetExamInstanceStatusAsync(string token, int examInstanceId, string hash, object userState) {
            // The delegate is built only on the first call and then reused for every later call on
            // this instance.
            if ((this.GetExamInstanceStatusOperationCompleted == null)) {
                this.GetExamInstanceStatusOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetExamInstanceStatusOperationCompleted);
            }
            // The outcome is later handed to the cached callback, posted through the
            // synchronization context that was current when the call started, such as a UI thread.
            this.InvokeAsync("GetExamInstanceStatus", new object[] {
                        token,
                        examInstanceId,
                        hash}, this.GetExamInstanceStatusOperationCompleted, userState);
        }
        
        /// <summary>
        /// Does the same repacking as the other completion methods, feeding the status string or
        /// error to bct. With bct null, the result is discarded.
        /// </summary>
        private void OnGetExamInstanceStatusOperationCompleted(object arg) {
            if ((this.bct != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.bct(this, new GetExamInstanceStatusCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Same wrapped literal binding, but the request identifies the exam by a key code instead
        /// of a token and an exam instance id.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://examvendor.example/secureassess/GetExamInstanceStatusFromKeycode", RequestNamespace="http://examvendor.example/secureassess/", ResponseNamespace="http://examvendor.example/secureassess/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetExamInstanceStatusFromKeycode(string keyCode, string hash) {
            // keyCode must precede hash. Both are strings, so a swap in this array would compile
            // and send the values under the wrong elements.
            object[] results = this.Invoke("GetExamInstanceStatusFromKeycode", new object[] {
                        keyCode,
                        hash});
            // A null reply element yields a null string rather than an exception.
            return ((string)(results[0]));
        }
        
        /// <summary>
        /// Forwards with a null user state.
        /// </summary>
        public void GetExamInstanceStatusFromKeycodeAsync(string keyCode, string hash) {
            this.GetExamInstanceStatusFromKeycodeAsync(keyCode, hash, null);
        }
        
        /// <summary>
        /// Follows the same lazy-callback-then-InvokeAsync sequence as the other async methods,
        /// with only two arguments queued.
        /// </summary>
        public void GetExamInstanceStatusFromKeycodeAsync(string keyCode, string hash, object userState) {
            // Created once per instance; the field is checked on every call.
            if ((this.GetExamInstanceStatusFromKeycodeOperationCompleted == null)) {
                this.GetExamInstanceStatusFromKeycodeOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetExamInstanceStatusFromKeycodeOperationCompleted);
            }
            // The array order here must match the blocking method's parameter order, since both
            // send the same operation.
            this.InvokeAsync("GetExamInstanceStatusFromKeycode", new object[] {
                        keyCode,
                        hash}, this.GetExamInstanceStatusFromKeycodeOperationCompleted, userState);
        }
        
        /// <summary>
        /// Repacks the outcome for the handler held in bcu and does nothing when that field is
        /// null.
        /// </summary>
        private void OnGetExamInstanceStatusFromKeycodeOperationCompleted(object arg) {
            if ((this.bcu != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.bcu(this, new GetExamInstanceStatusFromKeycodeCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Blocking submission with the same three arguments as the status query. Returning
        /// normally only means a reply arrived; faults and transport failures are thrown from
        /// Invoke.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://examvendor.example/secureassess/SubmitExam", RequestNamespace="http://examvendor.example/secureassess/", ResponseNamespace="http://examvendor.example/secureassess/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string SubmitExam(string token, int examInstanceId, string hash) {
            // token, examInstanceId, hash, in signature order.
            object[] results = this.Invoke("SubmitExam", new object[] {
                        token,
                        examInstanceId,
                        hash});
            // The reply string is returned as is, with no parsing or checking here.
            return ((string)(results[0]));
        }
        
        /// <summary>
        /// Forwards with a null user state.
        /// </summary>
        public void SubmitExamAsync(string token, int examInstanceId, string hash) {
            this.SubmitExamAsync(token, examInstanceId, hash, null);
        }
        
        /// <summary>
        /// Non-blocking form of SubmitExam. Errors arrive in the completed args instead of being
        /// thrown to the caller.
        /// </summary>
        public void SubmitExamAsync(string token, int examInstanceId, string hash, object userState) {
            // The callback is built on first use and reused afterwards.
            if ((this.SubmitExamOperationCompleted == null)) {
                this.SubmitExamOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSubmitExamOperationCompleted);
            }
            // Queues the submission; the outcome reaches OnSubmitExamOperationCompleted.
            this.InvokeAsync("SubmitExam", new object[] {
                        token,
                        examInstanceId,
                        hash}, this.SubmitExamOperationCompleted, userState);
        }
        
        /// <summary>
        /// Passes the outcome to bcv when it is set. Otherwise a failed submission goes unnoticed
        /// by any caller.
        /// </summary>
        private void OnSubmitExamOperationCompleted(object arg) {
            if ((this.bcv != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.bcv(this, new SubmitExamCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Takes the same arguments as SubmitExam. The server tells the two apart only by the
        /// SOAPAction and the wrapper element name.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://examvendor.example/secureassess/SubmitExamForHtml", RequestNamespace="http://examvendor.example/secureassess/", ResponseNamespace="http://examvendor.example/secureassess/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string SubmitExamForHtml(string token, int examInstanceId, string hash) {
            // The operation name string selects this method's binding, not SubmitExam's.
            object[] results = this.Invoke("SubmitExamForHtml", new object[] {
                        token,
                        examInstanceId,
                        hash});
            // The first result element is cast to string.
            return ((string)(results[0]));
        }
        
        /// <summary>
        /// Forwards with a null user state.
        /// </summary>
        public void SubmitExamForHtmlAsync(string token, int examInstanceId, string hash) {
            this.SubmitExamForHtmlAsync(token, examInstanceId, hash, null);
        }
        
        /// <summary>
        /// Follows the same lazy-callback sequence, with its own cached delegate field.
        /// </summary>
        public void SubmitExamForHtmlAsync(string token, int examInstanceId, string hash, object userState) {
            // Each operation keeps a separate callback field, so callbacks of different operations
            // never mix.
            if ((this.SubmitExamForHtmlOperationCompleted == null)) {
                this.SubmitExamForHtmlOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSubmitExamForHtmlOperationCompleted);
            }
            // The completion is routed to OnSubmitExamForHtmlOperationCompleted.
            this.InvokeAsync("SubmitExamForHtml", new object[] {
                        token,
                        examInstanceId,
                        hash}, this.SubmitExamForHtmlOperationCompleted, userState);
        }
        
        /// <summary>
        /// Calls bcw with SubmitExamForHtmlCompletedEventArgs when bcw is set.
        /// </summary>
        private void OnSubmitExamForHtmlOperationCompleted(object arg) {
            if ((this.bcw != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.bcw(this, new SubmitExamForHtmlCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// documentZip is marked base64Binary, so the serializer writes the bytes as base64 text
        /// inside the request XML. Every 3 bytes become 4 characters, so a 3,000,000-byte archive
        /// adds about 4,000,000 characters to one message. The whole array is sent in that single
        /// message.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://examvendor.example/secureassess/UploadDocumentsForExamSessionForSecureClientResilence", RequestNamespace="http://examvendor.example/secureassess/", ResponseNamespace="http://examvendor.example/secureassess/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string UploadDocumentsForExamSessionForSecureClientResilence(string token, int examInstanceId, string documentXml, [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] documentZip, string fileFilter) {
            // Five values in signature order. documentXml and fileFilter are both strings, so a
            // swap between them would compile.
            object[] results = this.Invoke("UploadDocumentsForExamSessionForSecureClientResilence", new object[] {
                        token,
                        examInstanceId,
                        documentXml,
                        documentZip,
                        fileFilter});
            // The reply is returned as a string.
            return ((string)(results[0]));
        }
        
        /// <summary>
        /// Forwards with a null user state.
        /// </summary>
        public void UploadDocumentsForExamSessionForSecureClientResilenceAsync(string token, int examInstanceId, string documentXml, byte[] documentZip, string fileFilter) {
            this.UploadDocumentsForExamSessionForSecureClientResilenceAsync(token, examInstanceId, documentXml, documentZip, fileFilter, null);
        }
        
        /// <summary>
        /// Takes the same five values as the blocking upload, plus the user state returned in the
        /// completed args.
        /// </summary>
        public void UploadDocumentsForExamSessionForSecureClientResilenceAsync(string token, int examInstanceId, string documentXml, byte[] documentZip, string fileFilter, object userState) {
            // The delegate is created only on the first upload made through this instance.
            if ((this.UploadDocumentsForExamSessionForSecureClientResilenceOperationCompleted == null)) {
                this.UploadDocumentsForExamSessionForSecureClientResilenceOperationCompleted = new System.Threading.SendOrPostCallback(this.OnUploadDocumentsForExamSessionForSecureClientResilenceOperationCompleted);
            }
            // The byte array is queued with the other arguments and encoded to base64 when the
            // request is written.
            this.InvokeAsync("UploadDocumentsForExamSessionForSecureClientResilence", new object[] {
                        token,
                        examInstanceId,
                        documentXml,
                        documentZip,
                        fileFilter}, this.UploadDocumentsForExamSessionForSecureClientResilenceOperationCompleted, userState);
        }
        
        /// <summary>
        /// Passes the upload outcome to bcx when that field is set.
        /// </summary>
        private void OnUploadDocumentsForExamSessionForSecureClientResilenceOperationCompleted(object arg) {
            if ((this.bcx != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.bcx(this, new UploadDocumentsForExamSessionForSecureClientResilenceCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// isPrecacheMode is sent as an XML boolean element, with the text true or false.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://examvendor.example/secureassess/CreateContentPackageForExamInstance", RequestNamespace="http://examvendor.example/secureassess/", ResponseNamespace="http://examvendor.example/secureassess/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string CreateContentPackageForExamInstance(string token, int examInstanceId, string downloadDescriptionXml, bool isPrecacheMode) {
            // The boolean is the last of four positional values.
            object[] results = this.Invoke("CreateContentPackageForExamInstance", new object[] {
                        token,
                        examInstanceId,
                        downloadDescriptionXml,
                        isPrecacheMode});
            // The first result element is cast to string.
            return ((string)(results[0]));
        }
        
        /// <summary>
        /// Forwards with a null user state.
        /// </summary>
        public void CreateContentPackageForExamInstanceAsync(string token, int examInstanceId, string downloadDescriptionXml, bool isPrecacheMode) {
            this.CreateContentPackageForExamInstanceAsync(token, examInstanceId, downloadDescriptionXml, isPrecacheMode, null);
        }
        
        /// <summary>
        /// Follows the same lazy-callback-then-InvokeAsync sequence as the other operations.
        /// </summary>
        public void CreateContentPackageForExamInstanceAsync(string token, int examInstanceId, string downloadDescriptionXml, bool isPrecacheMode, object userState) {
            // Reused for every later call on this instance.
            if ((this.CreateContentPackageForExamInstanceOperationCompleted == null)) {
                this.CreateContentPackageForExamInstanceOperationCompleted = new System.Threading.SendOrPostCallback(this.OnCreateContentPackageForExamInstanceOperationCompleted);
            }
            // Four values in signature order.
            this.InvokeAsync("CreateContentPackageForExamInstance", new object[] {
                        token,
                        examInstanceId,
                        downloadDescriptionXml,
                        isPrecacheMode}, this.CreateContentPackageForExamInstanceOperationCompleted, userState);
        }
        
        /// <summary>
        /// Calls bcy with CreateContentPackageForExamInstanceCompletedEventArgs.
        /// </summary>
        private void OnCreateContentPackageForExamInstanceOperationCompleted(object arg) {
            if ((this.bcy != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.bcy(this, new CreateContentPackageForExamInstanceCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// The reply element holds base64 text that the serializer decodes back into bytes, so 4
        /// characters become 3 bytes and an 8-character element yields a 6-byte array.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://examvendor.example/secureassess/DownloadItemContentPackage", RequestNamespace="http://examvendor.example/secureassess/", ResponseNamespace="http://examvendor.example/secureassess/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")]
        public byte[] DownloadItemContentPackage(string token, string itemId, int itemVersion, string keyCodeSuffix) {
            // itemVersion is an int between two strings, so its position in this array is fixed by
            // the signature.
            object[] results = this.Invoke("DownloadItemContentPackage", new object[] {
                        token,
                        itemId,
                        itemVersion,
                        keyCodeSuffix});
            // A nil reply element gives a null array, so callers must test for null before reading
            // Length.
            return ((byte[])(results[0]));
        }
        
        /// <summary>
        /// Forwards with a null user state.
        /// </summary>
        public void DownloadItemContentPackageAsync(string token, string itemId, int itemVersion, string keyCodeSuffix) {
            this.DownloadItemContentPackageAsync(token, itemId, itemVersion, keyCodeSuffix, null);
        }
        
        /// <summary>
        /// In the async form, the decoded bytes reach the caller through the completed args.
        /// </summary>
        public void DownloadItemContentPackageAsync(string token, string itemId, int itemVersion, string keyCodeSuffix, object userState) {
            // Created once per instance.
            if ((this.DownloadItemContentPackageOperationCompleted == null)) {
                this.DownloadItemContentPackageOperationCompleted = new System.Threading.SendOrPostCallback(this.OnDownloadItemContentPackageOperationCompleted);
            }
            // Four values queued in signature order.
            this.InvokeAsync("DownloadItemContentPackage", new object[] {
                        token,
                        itemId,
                        itemVersion,
                        keyCodeSuffix}, this.DownloadItemContentPackageOperationCompleted, userState);
        }
        
        /// <summary>
        /// Passes the downloaded package, or the error, to bcz.
        /// </summary>
        private void OnDownloadItemContentPackageOperationCompleted(object arg) {
            if ((this.bcz != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.bcz(this, new DownloadItemContentPackageCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// The only operation here with just a token and an exam instance id as arguments.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://examvendor.example/secureassess/CreatePackageForDocumentInstance", RequestNamespace="http://examvendor.example/secureassess/", ResponseNamespace="http://examvendor.example/secureassess/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string CreatePackageForDocumentInstance(string token, int examInstanceId) {
            // Two positional values.
            object[] results = this.Invoke("CreatePackageForDocumentInstance", new object[] {
                        token,
                        examInstanceId});
            // The first result element is cast to string.
            return ((string)(results[0]));
        }
        
        /// <summary>
        /// Forwards with a null user state.
        /// </summary>
        public void CreatePackageForDocumentInstanceAsync(string token, int examInstanceId) {
            this.CreatePackageForDocumentInstanceAsync(token, examInstanceId, null);
        }
        
        /// <summary>
        /// Follows the same lazy-callback sequence with two queued arguments.
        /// </summary>
        public void CreatePackageForDocumentInstanceAsync(string token, int examInstanceId, object userState) {
            // Built on first use.
            if ((this.CreatePackageForDocumentInstanceOperationCompleted == null)) {
                this.CreatePackageForDocumentInstanceOperationCompleted = new System.Threading.SendOrPostCallback(this.OnCreatePackageForDocumentInstanceOperationCompleted);
            }
            // The completion is routed to OnCreatePackageForDocumentInstanceOperationCompleted.
            this.InvokeAsync("CreatePackageForDocumentInstance", new object[] {
                        token,
                        examInstanceId}, this.CreatePackageForDocumentInstanceOperationCompleted, userState);
        }
        
        /// <summary>
        /// Calls bda with the outcome when bda is set.
        /// </summary>
        private void OnCreatePackageForDocumentInstanceOperationCompleted(object arg) {
            if ((this.bda != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.bda(this, new CreatePackageForDocumentInstanceCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Returns base64Binary decoded into a byte array, the same as DownloadItemContentPackage.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://examvendor.example/secureassess/DownloadExamSessionDocuments", RequestNamespace="http://examvendor.example/secureassess/", ResponseNamespace="http://examvendor.example/secureassess/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")]
        public byte[] DownloadExamSessionDocuments(string token, string itemId, int examSessionId, int documentId) {
            // examSessionId and documentId are both int. The compiler cannot catch a swap between
            // them in this array, and the server would receive each value under the other's
            // element.
            object[] results = this.Invoke("DownloadExamSessionDocuments", new object[] {
                        token,
                        itemId,
                        examSessionId,
                        documentId});
            // A nil reply element gives a null array.
            return ((byte[])(results[0]));
        }
        
        /// <summary>
        /// Forwards with a null user state.
        /// </summary>
        public void DownloadExamSessionDocumentsAsync(string token, string itemId, int examSessionId, int documentId) {
            this.DownloadExamSessionDocumentsAsync(token, itemId, examSessionId, documentId, null);
        }
        
        /// <summary>
        /// Delivers the decoded bytes through the completed args.
        /// </summary>
        public void DownloadExamSessionDocumentsAsync(string token, string itemId, int examSessionId, int documentId, object userState) {
            // Reused after the first call.
            if ((this.DownloadExamSessionDocumentsOperationCompleted == null)) {
                this.DownloadExamSessionDocumentsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnDownloadExamSessionDocumentsOperationCompleted);
            }
            // Order: token, itemId, examSessionId, documentId.
            this.InvokeAsync("DownloadExamSessionDocuments", new object[] {
                        token,
                        itemId,
                        examSessionId,
                        documentId}, this.DownloadExamSessionDocumentsOperationCompleted, userState);
        }
        
        /// <summary>
        /// Passes the outcome to bdb when that field is set.
        /// </summary>
        private void OnDownloadExamSessionDocumentsOperationCompleted(object arg) {
            if ((this.bdb != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.bdb(this, new DownloadExamSessionDocumentsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// In wrapped style, each parameter name becomes the XML element name on the wire.
        /// examSesssionId is therefore sent exactly as spelled, and renaming the parameter changes
        /// the request the server receives.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://examvendor.example/secureassess/GetDocumentListForItem", RequestNamespace="http://examvendor.example/secureassess/", ResponseNamespace="http://examvendor.example/secureassess/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetDocumentListForItem(string token, string itemId, int examSesssionId) {
            // Three positional values.
            object[] results = this.Invoke("GetDocumentListForItem", new object[] {
                        token,
                        itemId,
                        examSesssionId});
            // The first result element is cast to string.
            return ((string)(results[0]));
        }
        
        /// <summary>
        /// Forwards with a null user state.
        /// </summary>
        public void GetDocumentListForItemAsync(string token, string itemId, int examSesssionId) {
            this.GetDocumentListForItemAsync(token, itemId, examSesssionId, null);
        }
        
        /// <summary>
        /// The async parameter names do not affect the wire format; only the blocking method's
        /// signature defines the element names.
        /// </summary>
        public void GetDocumentListForItemAsync(string token, string itemId, int examSesssionId, object userState) {
            // Created once per instance.
            if ((this.GetDocumentListForItemOperationCompleted == null)) {
                this.GetDocumentListForItemOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetDocumentListForItemOperationCompleted);
            }
            // The completion is routed to OnGetDocumentListForItemOperationCompleted.
            this.InvokeAsync("GetDocumentListForItem", new object[] {
                        token,
                        itemId,
                        examSesssionId}, this.GetDocumentListForItemOperationCompleted, userState);
        }
        
        /// <summary>
        /// Calls bdc with the result when bdc is set.
        /// </summary>
        private void OnGetDocumentListForItemOperationCompleted(object arg) {
            if ((this.bdc != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.bdc(this, new GetDocumentListForItemCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Its parameter is named examSessionId, so this operation sends an element with a
        /// different name from GetDocumentListForItem for the same kind of value.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://examvendor.example/secureassess/GetDocumentListForItemHtml", RequestNamespace="http://examvendor.example/secureassess/", ResponseNamespace="http://examvendor.example/secureassess/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetDocumentListForItemHtml(string token, string itemId, int examSessionId) {
            // Three positional values in signature order.
            object[] results = this.Invoke("GetDocumentListForItemHtml", new object[] {
                        token,
                        itemId,
                        examSessionId});
            // The reply is returned as a string.
            return ((string)(results[0]));
        }
        
        /// <summary>
        /// Forwards with a null user state.
        /// </summary>
        public void GetDocumentListForItemHtmlAsync(string token, string itemId, int examSessionId) {
            this.GetDocumentListForItemHtmlAsync(token, itemId, examSessionId, null);
        }
        
        /// <summary>
        /// Follows the same lazy-callback sequence.
        /// </summary>
        public void GetDocumentListForItemHtmlAsync(string token, string itemId, int examSessionId, object userState) {
            // Built on first use.
            if ((this.GetDocumentListForItemHtmlOperationCompleted == null)) {
                this.GetDocumentListForItemHtmlOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetDocumentListForItemHtmlOperationCompleted);
            }
            // The completion is routed to OnGetDocumentListForItemHtmlOperationCompleted.
            this.InvokeAsync("GetDocumentListForItemHtml", new object[] {
                        token,
                        itemId,
                        examSessionId}, this.GetDocumentListForItemHtmlOperationCompleted, userState);
        }
        
        /// <summary>
        /// Calls bdd with the result when bdd is set.
        /// </summary>
        private void OnGetDocumentListForItemHtmlOperationCompleted(object arg) {
            if ((this.bdd != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.bdd(this, new GetDocumentListForItemHtmlCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Has the same four-argument shape as DownloadExamSessionDocuments but returns a string
        /// reply instead of bytes.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://examvendor.example/secureassess/DeleteDocument", RequestNamespace="http://examvendor.example/secureassess/", ResponseNamespace="http://examvendor.example/secureassess/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string DeleteDocument(string token, string itemId, int examSessionId, int documentId) {
            // The two trailing ints must keep this order; a swap would compile but send each id
            // under the other's element.
            object[] results = this.Invoke("DeleteDocument", new object[] {
                        token,
                        itemId,
                        examSessionId,
                        documentId});
            // The first result element is cast to string.
            return ((string)(results[0]));
        }
        
        /// <summary>
        /// Forwards with a null user state.
        /// </summary>
        public void DeleteDocumentAsync(string token, string itemId, int examSessionId, int documentId) {
            this.DeleteDocumentAsync(token, itemId, examSessionId, documentId, null);
        }
        
        /// <summary>
        /// Follows the same lazy-callback sequence with four queued arguments.
        /// </summary>
        public void DeleteDocumentAsync(string token, string itemId, int examSessionId, int documentId, object userState) {
            // Created once per instance.
            if ((this.DeleteDocumentOperationCompleted == null)) {
                this.DeleteDocumentOperationCompleted = new System.Threading.SendOrPostCallback(this.OnDeleteDocumentOperationCompleted);
            }
            // The completion is routed to OnDeleteDocumentOperationCompleted.
            this.InvokeAsync("DeleteDocument", new object[] {
                        token,
                        itemId,
                        examSessionId,
                        documentId}, this.DeleteDocumentOperationCompleted, userState);
        }
        
        /// <summary>
        /// Calls bde with the result when bde is set.
        /// </summary>
        private void OnDeleteDocumentOperationCompleted(object arg) {
            if ((this.bde != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.bde(this, new DeleteDocumentCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Adds newFileName as a fifth element after the same four identifiers used by
        /// DeleteDocument.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://examvendor.example/secureassess/RenameDocument", RequestNamespace="http://examvendor.example/secureassess/", ResponseNamespace="http://examvendor.example/secureassess/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string RenameDocument(string token, string itemId, int examSessionId, int documentId, string newFileName) {
            // Five values in signature order.
            object[] results = this.Invoke("RenameDocument", new object[] {
                        token,
                        itemId,
                        examSessionId,
                        documentId,
                        newFileName});
            // The reply is returned as a string.
            return ((string)(results[0]));
        }
        
        /// <summary>
        /// Forwards to the six-argument overload with a null user state.
        /// </summary>
        public void RenameDocumentAsync(string token, string itemId, int examSessionId, int documentId, string newFileName) {
            this.RenameDocumentAsync(token, itemId, examSessionId, documentId, newFileName, null);
        }
    }
}
