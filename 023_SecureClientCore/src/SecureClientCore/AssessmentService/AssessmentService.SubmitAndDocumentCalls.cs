/*
 * Client-side calls to a SOAP web service for exam status, exam submission, content packages and
 * exam-session documents, built on SoapHttpClientProtocol. Most operations come in three parts. A
 * blocking method calls Invoke and casts the first result element, a pair of Async overloads calls
 * InvokeAsync with a cached SendOrPostCallback, and a private handler wraps the
 * InvokeCompletedEventArgs in an operation-specific args object and raises the matching event
 * field. The SoapDocumentMethod attributes fix the SOAPAction and the literal, wrapped XML shape
 * of the messages. Invoke finds those attributes by method name, so the operation name string and
 * the argument slots must match the attributed method's signature. The only state shared between
 * calls is the lazily created callback delegates and the event fields the handlers read.
 */
namespace SecureClientCore.AssessmentService {
    public partial class AssessmentService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <summary>
        /// Runs as the completion callback for GetExamInstanceStatus requests started with
        /// InvokeAsync. The base class posts it through the synchronization context captured when
        /// the request began, so under a UI context the event is raised on that UI thread.
        /// </summary>
        private void OnGetExamInstanceStatusOperationCompleted(object arg) {
            // With no subscriber, the response is dropped without notice, including any error or
            // cancellation; nothing is kept for later retrieval.
            if ((this.getExamInstanceStatusCompleted != null)) {
                // The cast holds because InvokeAsync hands its callback an
                // InvokeCompletedEventArgs carrying the decoded results, the error, the cancelled
                // flag and the caller's state.
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // All four values are forwarded unchanged, so a failed call reaches subscribers
                // through the Error property rather than as an exception thrown on this thread.
                this.getExamInstanceStatusCompleted(this, new GetExamInstanceStatusCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// The first attribute argument becomes the SOAPAction header. Literal use with Wrapped
        /// style writes keyCode and hash as child elements of one wrapper element named after the
        /// operation, in the request namespace, and reads the string result from a matching wrapper
        /// in the response.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://vendor.example/secureassess/GetExamInstanceStatusFromKeycode", RequestNamespace="http://vendor.example/secureassess/", ResponseNamespace="http://vendor.example/secureassess/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetExamInstanceStatusFromKeycode(string keyCode, string hash) {
            // Invoke looks up the method with this name on the proxy type and reads its attribute
            // and parameter list to build the message, so the string must name an attributed
            // method of this class.
            string operationName = qb.fiw(94177);
            // Invoke serializes this array position by position against the looked-up method's
            // parameter list, so keyCode and hash must sit in the slots matching their declared
            // order.
            object[] parameters = new object[qe.fja(4)];
            parameters[qe.fja(0)] = keyCode;
            parameters[qe.fja(1)] = hash;
            // Invoke blocks the calling thread until the reply is parsed. A SOAP fault is thrown
            // as SoapException and a transport failure as WebException; otherwise the return value
            // comes first in the result array and is cast back to string.
            return ((string)(this.Invoke(operationName, parameters)[qe.fja(0)]));
        }

        /// <summary>
        /// Passes a null user state, so the completed event cannot tell apart concurrent requests
        /// started through this overload.
        /// </summary>
        public void GetExamInstanceStatusFromKeycodeAsync(string keyCode, string hash) {
            this.GetExamInstanceStatusFromKeycodeAsync(keyCode, hash, null);
        }

        /// <summary>
        /// userState travels with the request and comes back untouched in the completed event args;
        /// it is also the key CancelAsync takes to abort this pending request.
        /// </summary>
        public void GetExamInstanceStatusFromKeycodeAsync(string keyCode, string hash, object userState) {
            // The callback delegate is created on first use and then reused, so every async call
            // of this operation funnels into the same handler without a new delegate per call.
            if ((this.GetExamInstanceStatusFromKeycodeOperationCompleted == null)) {
                this.GetExamInstanceStatusFromKeycodeOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetExamInstanceStatusFromKeycodeOperationCompleted);
            }
            // As on the blocking path, InvokeAsync reads the same method metadata by this name, so
            // it must resolve to the attributed method whose signature the slots below follow.
            string operationName = qb.fiw(94174);
            object[] parameters = new object[qe.fja(4)];
            parameters[qe.fja(0)] = keyCode;
            parameters[qe.fja(1)] = hash;
            // Returns once the request has been started; the outcome arrives through the callback
            // set above, not as a return value.
            this.InvokeAsync(operationName, parameters, this.GetExamInstanceStatusFromKeycodeOperationCompleted, userState);
        }
        
        private void OnGetExamInstanceStatusFromKeycodeOperationCompleted(object arg) {
            if ((this.getExamInstanceStatusFromKeycodeCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // The event is raised on the callback's thread, so subscribers updating UI state
                // rely on the context captured at the start of the call.
                this.getExamInstanceStatusFromKeycodeCompleted(this, new GetExamInstanceStatusFromKeycodeCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Same literal, wrapped shape as the status calls, with token, examInstanceId and hash as
        /// child elements in that order; the int is written as plain xsd:int text.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://vendor.example/secureassess/SubmitExam", RequestNamespace="http://vendor.example/secureassess/", ResponseNamespace="http://vendor.example/secureassess/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string SubmitExam(string token, int examInstanceId, string hash) {
            // Invoke locates this attributed method by the name held here, so renaming SubmitExam
            // without keeping this name in step breaks the lookup at run time rather than at
            // compile time.
            string operationName = qb.fiw(94143);
            object[] parameters = new object[qe.fja(6)];
            parameters[qe.fja(0)] = token;
            parameters[qe.fja(1)] = examInstanceId;
            // hash must land in the slot that follows examInstanceId in the signature; any other
            // slot would make Invoke serialize it under the wrong element.
            parameters[qe.fja(4)] = hash;
            // The reply string is returned as received; this proxy does no parsing or status check
            // on it.
            return ((string)(this.Invoke(operationName, parameters)[qe.fja(0)]));
        }

        public void SubmitExamAsync(string token, int examInstanceId, string hash) {
            this.SubmitExamAsync(token, examInstanceId, hash, null);
        }

        /// <summary>
        /// Cancelling through CancelAsync with the same userState affects only a request still
        /// pending; a completed submission is reported normally through submitExamCompleted.
        /// </summary>
        public void SubmitExamAsync(string token, int examInstanceId, string hash, object userState) {
            if ((this.SubmitExamOperationCompleted == null)) {
                this.SubmitExamOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSubmitExamOperationCompleted);
            }
            string operationName = qb.fiw(94130);
            object[] parameters = new object[qe.fja(6)];
            parameters[qe.fja(0)] = token;
            parameters[qe.fja(1)] = examInstanceId;
            parameters[qe.fja(4)] = hash;
            // The same callback serves every pending SubmitExamAsync call, so the UserState echoed
            // in the event is what identifies which submission finished.
            this.InvokeAsync(operationName, parameters, this.SubmitExamOperationCompleted, userState);
        }
        
        private void OnSubmitExamOperationCompleted(object arg) {
            if ((this.submitExamCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Subscribers see Cancelled set when the request was aborted through CancelAsync,
                // and should not read a result in that case.
                this.submitExamCompleted(this, new SubmitExamCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Uses its own SOAP action but takes the same three arguments as SubmitExam, and the
        /// client builds an identical argument array for both; any difference lies in what the
        /// service returns.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://vendor.example/secureassess/SubmitExamForHtml", RequestNamespace="http://vendor.example/secureassess/", ResponseNamespace="http://vendor.example/secureassess/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string SubmitExamForHtml(string token, int examInstanceId, string hash) {
            // Must name SubmitExamForHtml itself and not SubmitExam, since the name decides which
            // attribute, and so which SOAPAction, Invoke sends.
            string operationName = qb.fiw(94089);
            object[] parameters = new object[qe.fja(6)];
            parameters[qe.fja(0)] = token;
            parameters[qe.fja(1)] = examInstanceId;
            parameters[qe.fja(4)] = hash;
            // The returned string is passed through unparsed; whatever markup the service sends
            // reaches the caller as is.
            return ((string)(this.Invoke(operationName, parameters)[qe.fja(0)]));
        }

        public void SubmitExamForHtmlAsync(string token, int examInstanceId, string hash) {
            this.SubmitExamForHtmlAsync(token, examInstanceId, hash, null);
        }

        public void SubmitExamForHtmlAsync(string token, int examInstanceId, string hash, object userState) {
            if ((this.SubmitExamForHtmlOperationCompleted == null)) {
                this.SubmitExamForHtmlOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSubmitExamForHtmlOperationCompleted);
            }
            // The async overload resolves the same method metadata as the blocking one, so both
            // send the same SOAPAction header.
            string operationName = qb.fiw(94103);
            object[] parameters = new object[qe.fja(6)];
            parameters[qe.fja(0)] = token;
            parameters[qe.fja(1)] = examInstanceId;
            parameters[qe.fja(4)] = hash;
            this.InvokeAsync(operationName, parameters, this.SubmitExamForHtmlOperationCompleted, userState);
        }
        
        private void OnSubmitExamForHtmlOperationCompleted(object arg) {
            if ((this.submitExamForHtmlCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Raised only when a handler is attached to submitExamForHtmlCompleted; otherwise
                // the reply is lost.
                this.submitExamForHtmlCompleted(this, new SubmitExamForHtmlCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// The base64Binary element attribute on documentZip makes the serializer write the byte
        /// array as base64 text inside the request body. Base64 emits 4 characters per 3 bytes, so
        /// a 3,000,000-byte zip becomes 4,000,000 characters of XML.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://vendor.example/secureassess/UploadDocumentsForExamSessionForSecureClientResilence", RequestNamespace="http://vendor.example/secureassess/", ResponseNamespace="http://vendor.example/secureassess/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string UploadDocumentsForExamSessionForSecureClientResilence(string token, int examInstanceId, string documentXml, [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] documentZip, string fileFilter) {
            // Invoke maps this name to the five-parameter method so that each slot below lines up
            // with token, examInstanceId, documentXml, documentZip and fileFilter.
            string operationName = qb.fiw(94053);
            object[] parameters = new object[qe.fja(10)];
            parameters[qe.fja(0)] = token;
            parameters[qe.fja(1)] = examInstanceId;
            // documentXml is sent as an ordinary string element, so its markup is escaped as text
            // rather than embedded as child XML nodes.
            parameters[qe.fja(4)] = documentXml;
            // The whole zip is held in memory and encoded into a single message with no chunking,
            // so request size and memory use grow with the zip.
            parameters[qe.fja(6)] = documentZip;
            // fileFilter follows the binary payload, matching its position in the signature.
            parameters[qe.fja(9)] = fileFilter;
            // Blocks until the upload finishes and the server replies; on a large zip this can
            // hold the calling thread for the whole transfer.
            return ((string)(this.Invoke(operationName, parameters)[qe.fja(0)]));
        }

        public void UploadDocumentsForExamSessionForSecureClientResilenceAsync(string token, int examInstanceId, string documentXml, byte[] documentZip, string fileFilter) {
            this.UploadDocumentsForExamSessionForSecureClientResilenceAsync(token, examInstanceId, documentXml, documentZip, fileFilter, null);
        }

        /// <summary>
        /// Starts the same upload without blocking; the byte array is read when the request is
        /// serialized, so the caller should not change it while the call is pending.
        /// </summary>
        public void UploadDocumentsForExamSessionForSecureClientResilenceAsync(string token, int examInstanceId, string documentXml, byte[] documentZip, string fileFilter, object userState) {
            if ((this.UploadDocumentsForExamSessionForSecureClientResilenceOperationCompleted == null)) {
                this.UploadDocumentsForExamSessionForSecureClientResilenceOperationCompleted = new System.Threading.SendOrPostCallback(this.OnUploadDocumentsForExamSessionForSecureClientResilenceOperationCompleted);
            }
            string operationName = qb.fiw(93999);
            object[] parameters = new object[qe.fja(10)];
            parameters[qe.fja(0)] = token;
            parameters[qe.fja(1)] = examInstanceId;
            parameters[qe.fja(4)] = documentXml;
            parameters[qe.fja(6)] = documentZip;
            parameters[qe.fja(9)] = fileFilter;
            // Completion, including any upload failure, is delivered only through the callback
            // created above.
            this.InvokeAsync(operationName, parameters, this.UploadDocumentsForExamSessionForSecureClientResilenceOperationCompleted, userState);
        }
        
        private void OnUploadDocumentsForExamSessionForSecureClientResilenceOperationCompleted(object arg) {
            if ((this.uploadDocumentsForExamSessionForSecureClientResilenceCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // The string result, error or cancellation reaches subscribers of
                // uploadDocumentsForExamSessionForSecureClientResilenceCompleted only.
                this.uploadDocumentsForExamSessionForSecureClientResilenceCompleted(this, new UploadDocumentsForExamSessionForSecureClientResilenceCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// isPrecacheMode is serialized as xsd:boolean text, true or false, alongside the token,
        /// instance id and description XML.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://vendor.example/secureassess/CreateContentPackageForExamInstance", RequestNamespace="http://vendor.example/secureassess/", ResponseNamespace="http://vendor.example/secureassess/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string CreateContentPackageForExamInstance(string token, int examInstanceId, string downloadDescriptionXml, bool isPrecacheMode) {
            // Invoke uses this name to select the four-parameter attributed method, so the
            // argument types in the slots must match it: string, int, string, bool.
            string operationName = qb.fiw(93977);
            object[] parameters = new object[qe.fja(9)];
            parameters[qe.fja(0)] = token;
            parameters[qe.fja(1)] = examInstanceId;
            // downloadDescriptionXml goes out as an escaped text element, not as nested XML.
            parameters[qe.fja(4)] = downloadDescriptionXml;
            parameters[qe.fja(6)] = isPrecacheMode;
            // Returns the service's string reply directly; no package bytes come back from this
            // call.
            return ((string)(this.Invoke(operationName, parameters)[qe.fja(0)]));
        }

        public void CreateContentPackageForExamInstanceAsync(string token, int examInstanceId, string downloadDescriptionXml, bool isPrecacheMode) {
            this.CreateContentPackageForExamInstanceAsync(token, examInstanceId, downloadDescriptionXml, isPrecacheMode, null);
        }

        public void CreateContentPackageForExamInstanceAsync(string token, int examInstanceId, string downloadDescriptionXml, bool isPrecacheMode, object userState) {
            if ((this.CreateContentPackageForExamInstanceOperationCompleted == null)) {
                this.CreateContentPackageForExamInstanceOperationCompleted = new System.Threading.SendOrPostCallback(this.OnCreateContentPackageForExamInstanceOperationCompleted);
            }
            string operationName = qb.fiw(93941);
            object[] parameters = new object[qe.fja(9)];
            parameters[qe.fja(0)] = token;
            parameters[qe.fja(1)] = examInstanceId;
            parameters[qe.fja(4)] = downloadDescriptionXml;
            parameters[qe.fja(6)] = isPrecacheMode;
            // The precache flag and description travel with the async request exactly as on the
            // blocking path.
            this.InvokeAsync(operationName, parameters, this.CreateContentPackageForExamInstanceOperationCompleted, userState);
        }
        
        private void OnCreateContentPackageForExamInstanceOperationCompleted(object arg) {
            if ((this.createContentPackageForExamInstanceCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.createContentPackageForExamInstanceCompleted(this, new CreateContentPackageForExamInstanceCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// The return attribute tells the serializer to decode the base64 response element into a
        /// byte array. 4,000,000 characters of payload yield 3,000,000 bytes, all held in memory
        /// before the method returns.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://vendor.example/secureassess/DownloadItemContentPackage", RequestNamespace="http://vendor.example/secureassess/", ResponseNamespace="http://vendor.example/secureassess/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")]
        public byte[] DownloadItemContentPackage(string token, string itemId, int itemVersion, string keyCodeSuffix) {
            // Names the byte-array-returning method, so Invoke decodes the response as binary
            // rather than as a string.
            string operationName = qb.fiw(93905);
            object[] parameters = new object[qe.fja(9)];
            parameters[qe.fja(0)] = token;
            parameters[qe.fja(1)] = itemId;
            // itemVersion is written as xsd:int; the proxy applies no range check, so any Int32
            // value is sent.
            parameters[qe.fja(4)] = itemVersion;
            parameters[qe.fja(6)] = keyCodeSuffix;
            // The cast takes the decoded bytes as delivered; nothing here unpacks or verifies the
            // package.
            return ((byte[])(this.Invoke(operationName, parameters)[qe.fja(0)]));
        }

        public void DownloadItemContentPackageAsync(string token, string itemId, int itemVersion, string keyCodeSuffix) {
            this.DownloadItemContentPackageAsync(token, itemId, itemVersion, keyCodeSuffix, null);
        }

        public void DownloadItemContentPackageAsync(string token, string itemId, int itemVersion, string keyCodeSuffix, object userState) {
            if ((this.DownloadItemContentPackageOperationCompleted == null)) {
                this.DownloadItemContentPackageOperationCompleted = new System.Threading.SendOrPostCallback(this.OnDownloadItemContentPackageOperationCompleted);
            }
            string operationName = qb.fiw(93876);
            object[] parameters = new object[qe.fja(9)];
            parameters[qe.fja(0)] = token;
            parameters[qe.fja(1)] = itemId;
            parameters[qe.fja(4)] = itemVersion;
            parameters[qe.fja(6)] = keyCodeSuffix;
            // The decoded package bytes reach subscribers through the completed event args built
            // in the handler below.
            this.InvokeAsync(operationName, parameters, this.DownloadItemContentPackageOperationCompleted, userState);
        }
        
        private void OnDownloadItemContentPackageOperationCompleted(object arg) {
            if ((this.downloadItemContentPackageCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.downloadItemContentPackageCompleted(this, new DownloadItemContentPackageCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Takes only a token and an exam instance id, both sent as simple elements of the wrapper,
        /// and returns a string.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://vendor.example/secureassess/CreatePackageForDocumentInstance", RequestNamespace="http://vendor.example/secureassess/", ResponseNamespace="http://vendor.example/secureassess/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string CreatePackageForDocumentInstance(string token, int examInstanceId) {
            // Invoke reads the two-parameter signature of this method through the name, so only
            // two argument slots carry values.
            string operationName = qb.fiw(93851);
            object[] parameters = new object[qe.fja(4)];
            parameters[qe.fja(0)] = token;
            parameters[qe.fja(1)] = examInstanceId;
            // The string reply is returned unchanged; any package content must be fetched by
            // another call.
            return ((string)(this.Invoke(operationName, parameters)[qe.fja(0)]));
        }

        public void CreatePackageForDocumentInstanceAsync(string token, int examInstanceId) {
            this.CreatePackageForDocumentInstanceAsync(token, examInstanceId, null);
        }

        public void CreatePackageForDocumentInstanceAsync(string token, int examInstanceId, object userState) {
            if ((this.CreatePackageForDocumentInstanceOperationCompleted == null)) {
                this.CreatePackageForDocumentInstanceOperationCompleted = new System.Threading.SendOrPostCallback(this.OnCreatePackageForDocumentInstanceOperationCompleted);
            }
            string operationName = qb.fiw(93816);
            object[] parameters = new object[qe.fja(4)];
            parameters[qe.fja(0)] = token;
            parameters[qe.fja(1)] = examInstanceId;
            // The outcome reaches createPackageForDocumentInstanceCompleted through the shared
            // callback.
            this.InvokeAsync(operationName, parameters, this.CreatePackageForDocumentInstanceOperationCompleted, userState);
        }
        
        private void OnCreatePackageForDocumentInstanceOperationCompleted(object arg) {
            if ((this.createPackageForDocumentInstanceCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.createPackageForDocumentInstanceCompleted(this, new CreatePackageForDocumentInstanceCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Returns the document as a byte array decoded from a base64 response element, like
        /// DownloadItemContentPackage, and takes string item id plus two int ids.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://vendor.example/secureassess/DownloadExamSessionDocuments", RequestNamespace="http://vendor.example/secureassess/", ResponseNamespace="http://vendor.example/secureassess/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")]
        public byte[] DownloadExamSessionDocuments(string token, string itemId, int examSessionId, int documentId) {
            string operationName = qb.fiw(93785);
            object[] parameters = new object[qe.fja(9)];
            parameters[qe.fja(0)] = token;
            parameters[qe.fja(1)] = itemId;
            // examSessionId and documentId are both ints, so swapping their slots would still
            // serialize but would send each value under the other's element.
            parameters[qe.fja(4)] = examSessionId;
            parameters[qe.fja(6)] = documentId;
            // The decoded document bytes are returned whole, held fully in memory.
            return ((byte[])(this.Invoke(operationName, parameters)[qe.fja(0)]));
        }

        public void DownloadExamSessionDocumentsAsync(string token, string itemId, int examSessionId, int documentId) {
            this.DownloadExamSessionDocumentsAsync(token, itemId, examSessionId, documentId, null);
        }

        public void DownloadExamSessionDocumentsAsync(string token, string itemId, int examSessionId, int documentId, object userState) {
            if ((this.DownloadExamSessionDocumentsOperationCompleted == null)) {
                this.DownloadExamSessionDocumentsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnDownloadExamSessionDocumentsOperationCompleted);
            }
            string operationName = qb.fiw(93754);
            object[] parameters = new object[qe.fja(9)];
            parameters[qe.fja(0)] = token;
            parameters[qe.fja(1)] = itemId;
            parameters[qe.fja(4)] = examSessionId;
            parameters[qe.fja(6)] = documentId;
            // Each pending download completes separately through the same callback; UserState
            // tells them apart.
            this.InvokeAsync(operationName, parameters, this.DownloadExamSessionDocumentsOperationCompleted, userState);
        }
        
        private void OnDownloadExamSessionDocumentsOperationCompleted(object arg) {
            if ((this.downloadExamSessionDocumentsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.downloadExamSessionDocumentsCompleted(this, new DownloadExamSessionDocumentsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Three simple elements, token, itemId and the session id, are sent; the reply is a
        /// string.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://vendor.example/secureassess/GetDocumentListForItem", RequestNamespace="http://vendor.example/secureassess/", ResponseNamespace="http://vendor.example/secureassess/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetDocumentListForItem(string token, string itemId, int examSesssionId) {
            string operationName = qb.fiw(93727);
            object[] parameters = new object[qe.fja(6)];
            parameters[qe.fja(0)] = token;
            parameters[qe.fja(1)] = itemId;
            parameters[qe.fja(4)] = examSesssionId;
            // The reply string goes back to the caller as received.
            return ((string)(this.Invoke(operationName, parameters)[qe.fja(0)]));
        }

        public void GetDocumentListForItemAsync(string token, string itemId, int examSesssionId) {
            this.GetDocumentListForItemAsync(token, itemId, examSesssionId, null);
        }

        public void GetDocumentListForItemAsync(string token, string itemId, int examSesssionId, object userState) {
            if ((this.GetDocumentListForItemOperationCompleted == null)) {
                this.GetDocumentListForItemOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetDocumentListForItemOperationCompleted);
            }
            string operationName = qb.fiw(92646);
            object[] parameters = new object[qe.fja(6)];
            parameters[qe.fja(0)] = token;
            parameters[qe.fja(1)] = itemId;
            parameters[qe.fja(4)] = examSesssionId;
            // Async counterpart sends the same three values under the same SOAPAction.
            this.InvokeAsync(operationName, parameters, this.GetDocumentListForItemOperationCompleted, userState);
        }
        
        private void OnGetDocumentListForItemOperationCompleted(object arg) {
            if ((this.getDocumentListForItemCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getDocumentListForItemCompleted(this, new GetDocumentListForItemCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Same three arguments as GetDocumentListForItem but a separate action, so the service
        /// chooses what to return from the action alone.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://vendor.example/secureassess/GetDocumentListForItemHtml", RequestNamespace="http://vendor.example/secureassess/", ResponseNamespace="http://vendor.example/secureassess/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetDocumentListForItemHtml(string token, string itemId, int examSessionId) {
            string operationName = qb.fiw(92657);
            object[] parameters = new object[qe.fja(6)];
            parameters[qe.fja(0)] = token;
            parameters[qe.fja(1)] = itemId;
            parameters[qe.fja(4)] = examSessionId;
            // The returned string is not parsed or checked here.
            return ((string)(this.Invoke(operationName, parameters)[qe.fja(0)]));
        }

        public void GetDocumentListForItemHtmlAsync(string token, string itemId, int examSessionId) {
            this.GetDocumentListForItemHtmlAsync(token, itemId, examSessionId, null);
        }

        public void GetDocumentListForItemHtmlAsync(string token, string itemId, int examSessionId, object userState) {
            if ((this.GetDocumentListForItemHtmlOperationCompleted == null)) {
                this.GetDocumentListForItemHtmlOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetDocumentListForItemHtmlOperationCompleted);
            }
            string operationName = qb.fiw(92628);
            object[] parameters = new object[qe.fja(6)];
            parameters[qe.fja(0)] = token;
            parameters[qe.fja(1)] = itemId;
            parameters[qe.fja(4)] = examSessionId;
            this.InvokeAsync(operationName, parameters, this.GetDocumentListForItemHtmlOperationCompleted, userState);
        }
        
        private void OnGetDocumentListForItemHtmlOperationCompleted(object arg) {
            if ((this.getDocumentListForItemHtmlCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getDocumentListForItemHtmlCompleted(this, new GetDocumentListForItemHtmlCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Sends four values: the token and item id as strings, then session and document ids as
        /// ints.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://vendor.example/secureassess/DeleteDocument", RequestNamespace="http://vendor.example/secureassess/", ResponseNamespace="http://vendor.example/secureassess/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string DeleteDocument(string token, string itemId, int examSessionId, int documentId) {
            string operationName = qb.fiw(92603);
            object[] parameters = new object[qe.fja(9)];
            parameters[qe.fja(0)] = token;
            parameters[qe.fja(1)] = itemId;
            parameters[qe.fja(4)] = examSessionId;
            parameters[qe.fja(6)] = documentId;
            // The service's reply string is returned as is; the proxy does not interpret it as
            // success or failure.
            return ((string)(this.Invoke(operationName, parameters)[qe.fja(0)]));
        }

        public void DeleteDocumentAsync(string token, string itemId, int examSessionId, int documentId) {
            this.DeleteDocumentAsync(token, itemId, examSessionId, documentId, null);
        }

        public void DeleteDocumentAsync(string token, string itemId, int examSessionId, int documentId, object userState) {
            if ((this.DeleteDocumentOperationCompleted == null)) {
                this.DeleteDocumentOperationCompleted = new System.Threading.SendOrPostCallback(this.OnDeleteDocumentOperationCompleted);
            }
            string operationName = qb.fiw(92554);
            object[] parameters = new object[qe.fja(9)];
            parameters[qe.fja(0)] = token;
            parameters[qe.fja(1)] = itemId;
            parameters[qe.fja(4)] = examSessionId;
            parameters[qe.fja(6)] = documentId;
            // Results of a pending delete come back only through deleteDocumentCompleted.
            this.InvokeAsync(operationName, parameters, this.DeleteDocumentOperationCompleted, userState);
        }
        
        private void OnDeleteDocumentOperationCompleted(object arg) {
            if ((this.deleteDocumentCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.deleteDocumentCompleted(this, new DeleteDocumentCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Extends the DeleteDocument argument list with newFileName, sent last as a string
        /// element.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://vendor.example/secureassess/RenameDocument", RequestNamespace="http://vendor.example/secureassess/", ResponseNamespace="http://vendor.example/secureassess/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string RenameDocument(string token, string itemId, int examSessionId, int documentId, string newFileName) {
            string operationName = qb.fiw(92573);
            object[] parameters = new object[qe.fja(10)];
            parameters[qe.fja(0)] = token;
            parameters[qe.fja(1)] = itemId;
            parameters[qe.fja(4)] = examSessionId;
            parameters[qe.fja(6)] = documentId;
            // newFileName is sent as given; no trimming or validation happens in this proxy.
            parameters[qe.fja(9)] = newFileName;
            return ((string)(this.Invoke(operationName, parameters)[qe.fja(0)]));
        }

        public void RenameDocumentAsync(string token, string itemId, int examSessionId, int documentId, string newFileName) {
            this.RenameDocumentAsync(token, itemId, examSessionId, documentId, newFileName, null);
        }

        public void RenameDocumentAsync(string token, string itemId, int examSessionId, int documentId, string newFileName, object userState) {
            if ((this.RenameDocumentOperationCompleted == null)) {
                this.RenameDocumentOperationCompleted = new System.Threading.SendOrPostCallback(this.OnRenameDocumentOperationCompleted);
            }
            string operationName = qb.fiw(92524);
            object[] parameters = new object[qe.fja(10)];
            parameters[qe.fja(0)] = token;
            parameters[qe.fja(1)] = itemId;
            parameters[qe.fja(4)] = examSessionId;
            parameters[qe.fja(6)] = documentId;
            parameters[qe.fja(9)] = newFileName;
            // The rename outcome is delivered through renameDocumentCompleted via the cached
            // callback.
            this.InvokeAsync(operationName, parameters, this.RenameDocumentOperationCompleted, userState);
        }
        
        private void OnRenameDocumentOperationCompleted(object arg) {
            if ((this.renameDocumentCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.renameDocumentCompleted(this, new RenameDocumentCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// status is sent as a plain xsd:int alongside the instance id and hash; the proxy passes
        /// any Int32 value unchecked.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://vendor.example/secureassess/SetExamStatusInProgressForSecureClient", RequestNamespace="http://vendor.example/secureassess/", ResponseNamespace="http://vendor.example/secureassess/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string SetExamStatusInProgressForSecureClient(string token, int examInstanceId, int status, string hash) {
            string operationName = qb.fiw(92543);
            object[] parameters = new object[qe.fja(9)];
            parameters[qe.fja(0)] = token;
            parameters[qe.fja(1)] = examInstanceId;
            parameters[qe.fja(4)] = status;
            parameters[qe.fja(6)] = hash;
            // Blocks until the server acknowledges the status change and returns its reply string.
            return ((string)(this.Invoke(operationName, parameters)[qe.fja(0)]));
        }

        public void SetExamStatusInProgressForSecureClientAsync(string token, int examInstanceId, int status, string hash) {
            this.SetExamStatusInProgressForSecureClientAsync(token, examInstanceId, status, hash, null);
        }

        public void SetExamStatusInProgressForSecureClientAsync(string token, int examInstanceId, int status, string hash, object userState) {
            if ((this.SetExamStatusInProgressForSecureClientOperationCompleted == null)) {
                this.SetExamStatusInProgressForSecureClientOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSetExamStatusInProgressForSecureClientOperationCompleted);
            }
            string operationName = qb.fiw(92502);
            object[] parameters = new object[qe.fja(9)];
            parameters[qe.fja(0)] = token;
            parameters[qe.fja(1)] = examInstanceId;
            parameters[qe.fja(4)] = status;
            parameters[qe.fja(6)] = hash;
            // Completion is routed to the handler bound in
            // SetExamStatusInProgressForSecureClientOperationCompleted above.
            this.InvokeAsync(operationName, parameters, this.SetExamStatusInProgressForSecureClientOperationCompleted, userState);
        }
    }
}
