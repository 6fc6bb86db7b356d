/*
 * Exposes exam-delivery operations on a remote SOAP service (summary feedback, PIN checks, server
 * time, saving navigation and item responses, reading item responses, results and exam status) as
 * typed methods on a SoapHttpClientProtocol proxy. Each operation has a blocking method that
 * passes its arguments to Invoke and casts slot 0 of the returned array, plus two Async overloads
 * that queue the same request through InvokeAsync and return at once. The Async path builds a
 * SendOrPostCallback on first use, stores it in a field and reuses it afterwards. When a request
 * finishes, the base class calls the matching On...OperationCompleted method, which wraps results,
 * error, cancel flag and user state in a typed event-args object and raises the completion handler
 * only if one is attached. Argument order in every object array must match the synchronous
 * method's parameter order, because the serializer maps array slots to the wrapped request
 * elements by position.
 */
namespace SecureClientCore.AssessmentService {
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    using System.ComponentModel;
    
    
    public partial class AssessmentService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <summary>
        /// Completion callback for the asynchronous exam-summary request; arg comes from the base
        /// class, and when no handler is attached nothing is raised, so both the result and any
        /// error are dropped without notice.
        /// </summary>
        private void OnGetExamSummaryFeedbackResultForExamInstanceOperationCompleted(object arg) {
            if ((this.getExamSummaryFeedbackResultForExamInstanceCompleted != null)) {
                // InvokeAsync hands the callback it was given an InvokeCompletedEventArgs, so this
                // cast matches what the base class sends.
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Error and Cancelled travel with Results, so a handler should check them before
                // reading a result; UserState is the object given to the Async overload, which
                // lets one handler tell overlapping calls apart.
                this.getExamSummaryFeedbackResultForExamInstanceCompleted(this, new GetExamSummaryFeedbackResultForExamInstanceCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// The action and namespaces must match the service contract exactly; Literal use with
        /// Wrapped style means the body is one element named after the operation, holding one child
        /// element per parameter in the order listed.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://vendor.example/secureassess/GetSectionSummaryFeedbackResultForExamInstance", RequestNamespace="http://vendor.example/secureassess/", ResponseNamespace="http://vendor.example/secureassess/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetSectionSummaryFeedbackResultForExamInstance(string token, int examInstanceId, int sectionId, string hash) {
            // Invoke blocks until the response arrives and throws on a SOAP fault or a transport
            // failure, so a caller on a UI thread waits for the full round trip.
            object[] results = this.Invoke("GetSectionSummaryFeedbackResultForExamInstance", new object[] {
                        token,
                        examInstanceId,
                        sectionId,
                        hash});
            // With wrapped style the return value is always the first slot; a null string in the
            // response passes through the cast as null.
            return ((string)(results[0]));
        }
        
        /// <summary>
        /// Passing null as userState means a completion handler cannot tell this call apart from
        /// another one started the same way.
        /// </summary>
        public void GetSectionSummaryFeedbackResultForExamInstanceAsync(string token, int examInstanceId, int sectionId, string hash) {
            this.GetSectionSummaryFeedbackResultForExamInstanceAsync(token, examInstanceId, sectionId, hash, null);
        }
        
        public void GetSectionSummaryFeedbackResultForExamInstanceAsync(string token, int examInstanceId, int sectionId, string hash, object userState) {
            // The delegate is created only on the first asynchronous call and then reused by every
            // later call to this operation on the same proxy instance.
            if ((this.GetSectionSummaryFeedbackResultForExamInstanceOperationCompleted == null)) {
                this.GetSectionSummaryFeedbackResultForExamInstanceOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetSectionSummaryFeedbackResultForExamInstanceOperationCompleted);
            }
            // InvokeAsync returns immediately; when the request ends, the cached callback is
            // posted through the synchronization context that was current at this call, so a call
            // started on a UI thread completes on that thread.
            this.InvokeAsync("GetSectionSummaryFeedbackResultForExamInstance", new object[] {
                        token,
                        examInstanceId,
                        sectionId,
                        hash}, this.GetSectionSummaryFeedbackResultForExamInstanceOperationCompleted, userState);
        }
        
        /// <summary>
        /// Completion callback for the section summary request; it follows the same null-handler
        /// rule as the exam summary callback, so results arrive only for subscribed handlers.
        /// </summary>
        private void OnGetSectionSummaryFeedbackResultForExamInstanceOperationCompleted(object arg) {
            if ((this.getSectionSummaryFeedbackResultForExamInstanceCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getSectionSummaryFeedbackResultForExamInstanceCompleted(this, new GetSectionSummaryFeedbackResultForExamInstanceCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// A separate SOAP action for PIN checks; renaming the method without keeping this action
        /// string breaks the match with the server.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://vendor.example/secureassess/ValidatePin", RequestNamespace="http://vendor.example/secureassess/", ResponseNamespace="http://vendor.example/secureassess/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string ValidatePin(string token, int examInstanceId, string pinNumber, string hash) {
            // pinNumber travels as text, so a value such as 0042 keeps its leading zeros, which it
            // would lose if it were sent as an int.
            object[] results = this.Invoke("ValidatePin", new object[] {
                        token,
                        examInstanceId,
                        pinNumber,
                        hash});
            // The outcome of the check comes back as a string; any meaning the server gives it has
            // to be read by the caller.
            return ((string)(results[0]));
        }
        
        /// <summary>
        /// Forwards to the five-argument overload with a null user state.
        /// </summary>
        public void ValidatePinAsync(string token, int examInstanceId, string pinNumber, string hash) {
            this.ValidatePinAsync(token, examInstanceId, pinNumber, hash, null);
        }
        
        /// <summary>
        /// The argument list built below must keep the same order as the synchronous ValidatePin,
        /// because the shared request layout is taken from that method.
        /// </summary>
        public void ValidatePinAsync(string token, int examInstanceId, string pinNumber, string hash, object userState) {
            if ((this.ValidatePinOperationCompleted == null)) {
                this.ValidatePinOperationCompleted = new System.Threading.SendOrPostCallback(this.OnValidatePinOperationCompleted);
            }
            this.InvokeAsync("ValidatePin", new object[] {
                        token,
                        examInstanceId,
                        pinNumber,
                        hash}, this.ValidatePinOperationCompleted, userState);
        }
        
        /// <summary>
        /// Raises the PIN completion handler; if no handler is attached when the response arrives,
        /// the result is discarded even though the request reached the server.
        /// </summary>
        private void OnValidatePinOperationCompleted(object arg) {
            if ((this.validatePinCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.validatePinCompleted(this, new ValidatePinCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// The single-argument operation still uses wrapped style, so the body holds one element
        /// containing only the token.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://vendor.example/secureassess/GetSystemTime", RequestNamespace="http://vendor.example/secureassess/", ResponseNamespace="http://vendor.example/secureassess/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetSystemTime(string token) {
            // Only the token is sent; there is no exam instance id or hash, so the call does not
            // depend on any exam state.
            object[] results = this.Invoke("GetSystemTime", new object[] {
                        token});
            // The time comes back as text, not a DateTime, so parsing it and choosing its format
            // and time zone are left to the caller.
            return ((string)(results[0]));
        }
        
        public void GetSystemTimeAsync(string token) {
            this.GetSystemTimeAsync(token, null);
        }
        
        /// <summary>
        /// The callback field is shared by all GetSystemTime calls on this proxy, so several calls
        /// can be outstanding at once and are told apart only by userState.
        /// </summary>
        public void GetSystemTimeAsync(string token, object userState) {
            if ((this.GetSystemTimeOperationCompleted == null)) {
                this.GetSystemTimeOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetSystemTimeOperationCompleted);
            }
            this.InvokeAsync("GetSystemTime", new object[] {
                        token}, this.GetSystemTimeOperationCompleted, userState);
        }
        
        /// <summary>
        /// Raises the system-time handler with the wrapped results; a cancelled or failed call
        /// still reaches the handler, with Error or Cancelled set.
        /// </summary>
        private void OnGetSystemTimeOperationCompleted(object arg) {
            if ((this.getSystemTimeCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getSystemTimeCompleted(this, new GetSystemTimeCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Saves navigation and item responses for one exam instance as a single XML string
        /// argument.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://vendor.example/secureassess/SetExamUserNavigationAndItemResponses", RequestNamespace="http://vendor.example/secureassess/", ResponseNamespace="http://vendor.example/secureassess/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string SetExamUserNavigationAndItemResponses(string token, int examInstanceId, string userNavigationAndItemXml, string hash) {
            // The XML is passed as a plain string, so the serializer escapes it as element text
            // rather than embedding it as child nodes; for example, <a> goes over the wire as
            // &lt;a&gt;.
            object[] results = this.Invoke("SetExamUserNavigationAndItemResponses", new object[] {
                        token,
                        examInstanceId,
                        userNavigationAndItemXml,
                        hash});
            // The server's reply is returned as a raw string and is not checked here; any error
            // reported inside that text must be handled by the caller.
            return ((string)(results[0]));
        }
        
        public void SetExamUserNavigationAndItemResponsesAsync(string token, int examInstanceId, string userNavigationAndItemXml, string hash) {
            this.SetExamUserNavigationAndItemResponsesAsync(token, examInstanceId, userNavigationAndItemXml, hash, null);
        }
        
        /// <summary>
        /// This overload is the one that starts the request; the four-argument overload above only
        /// adds a null userState.
        /// </summary>
        public void SetExamUserNavigationAndItemResponsesAsync(string token, int examInstanceId, string userNavigationAndItemXml, string hash, object userState) {
            if ((this.SetExamUserNavigationAndItemResponsesOperationCompleted == null)) {
                this.SetExamUserNavigationAndItemResponsesOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSetExamUserNavigationAndItemResponsesOperationCompleted);
            }
            // The request is queued at once and nothing is retried here; a lost connection shows
            // up only as Error in the completion arguments.
            this.InvokeAsync("SetExamUserNavigationAndItemResponses", new object[] {
                        token,
                        examInstanceId,
                        userNavigationAndItemXml,
                        hash}, this.SetExamUserNavigationAndItemResponsesOperationCompleted, userState);
        }
        
        /// <summary>
        /// Raises the save handler; with no subscriber the caller has no way to learn whether the
        /// responses were stored.
        /// </summary>
        private void OnSetExamUserNavigationAndItemResponsesOperationCompleted(object arg) {
            if ((this.setExamUserNavigationAndItemResponsesCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.setExamUserNavigationAndItemResponsesCompleted(this, new SetExamUserNavigationAndItemResponsesCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// The action literal is split over two lines and joined into one constant; it has to stay
        /// exactly equal to the server's action for this operation.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://vendor.example/secureassess/SetExamUserNavigationAndItemResponsesForSecureClientAdmin" +
            "", RequestNamespace="http://vendor.example/secureassess/", ResponseNamespace="http://vendor.example/secureassess/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string SetExamUserNavigationAndItemResponsesForSecureClientAdmin(string token, string candidateToken, int examInstanceId, string userNavigationAndItemXml, string hash, string clientMachineName, string clientInformation, string mydocumentXml, [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] documentZip, string filter, ref string returnDocIdXml) {
            // Eleven values are sent in parameter order; returnDocIdXml is a ref parameter, so its
            // current value goes out with the request as well as coming back.
            object[] results = this.Invoke("SetExamUserNavigationAndItemResponsesForSecureClientAdmin", new object[] {
                        token,
                        candidateToken,
                        examInstanceId,
                        userNavigationAndItemXml,
                        hash,
                        clientMachineName,
                        clientInformation,
                        mydocumentXml,
                        documentZip,
                        filter,
                        returnDocIdXml});
            // Ref and out values follow the return value in the results array, so slot 1 holds the
            // server's returnDocIdXml, which replaces the caller's variable.
            returnDocIdXml = ((string)(results[1]));
            // Slot 0 is still the method's return value, read after the ref value has been copied
            // back.
            return ((string)(results[0]));
        }
        
        /// <summary>
        /// Here returnDocIdXml is an ordinary parameter, so the caller's variable is never updated;
        /// the server's value reaches only the Results array given to the completion handler.
        /// </summary>
        public void SetExamUserNavigationAndItemResponsesForSecureClientAdminAsync(string token, string candidateToken, int examInstanceId, string userNavigationAndItemXml, string hash, string clientMachineName, string clientInformation, string mydocumentXml, byte[] documentZip, string filter, string returnDocIdXml) {
            this.SetExamUserNavigationAndItemResponsesForSecureClientAdminAsync(token, candidateToken, examInstanceId, userNavigationAndItemXml, hash, clientMachineName, clientInformation, mydocumentXml, documentZip, filter, returnDocIdXml, null);
        }
        
        /// <summary>
        /// The byte array has no base64 attribute in this overload, but InvokeAsync looks up the
        /// operation by name, so the serialization settings of the synchronous method apply to
        /// both.
        /// </summary>
        public void SetExamUserNavigationAndItemResponsesForSecureClientAdminAsync(string token, string candidateToken, int examInstanceId, string userNavigationAndItemXml, string hash, string clientMachineName, string clientInformation, string mydocumentXml, byte[] documentZip, string filter, string returnDocIdXml, object userState) {
            if ((this.SetExamUserNavigationAndItemResponsesForSecureClientAdminOperationCompleted == null)) {
                this.SetExamUserNavigationAndItemResponsesForSecureClientAdminOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSetExamUserNavigationAndItemResponsesForSecureClientAdminOperationCompleted);
            }
            // documentZip is sent base64-encoded, where every 3 bytes become 4 characters; for
            // example, a 3,000-byte archive takes 4,000 characters in the request body.
            this.InvokeAsync("SetExamUserNavigationAndItemResponsesForSecureClientAdmin", new object[] {
                        token,
                        candidateToken,
                        examInstanceId,
                        userNavigationAndItemXml,
                        hash,
                        clientMachineName,
                        clientInformation,
                        mydocumentXml,
                        documentZip,
                        filter,
                        returnDocIdXml}, this.SetExamUserNavigationAndItemResponsesForSecureClientAdminOperationCompleted, userState);
        }
        
        /// <summary>
        /// Raises the admin save handler; Results holds both the return string and the returned
        /// document id XML, in that order.
        /// </summary>
        private void OnSetExamUserNavigationAndItemResponsesForSecureClientAdminOperationCompleted(object arg) {
            if ((this.setExamUserNavigationAndItemResponsesForSecureClientAdminCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.setExamUserNavigationAndItemResponsesForSecureClientAdminCompleted(this, new SetExamUserNavigationAndItemResponsesForSecureClientAdminCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// A second admin save operation with the same parameter shape; only the action and
        /// operation names differ, so changes to one signature should be matched in the other.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://vendor.example/secureassess/SetExamUserNavigationAndItemResponsesForSecureClientAdmin" +
            "HTML", RequestNamespace="http://vendor.example/secureassess/", ResponseNamespace="http://vendor.example/secureassess/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string SetExamUserNavigationAndItemResponsesForSecureClientAdminHTML(string token, string candidateToken, int examInstanceId, string userNavigationAndItemXml, string hash, string clientMachineName, string clientInformation, string mydocumentXml, [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] documentZip, string filter, ref string returnDocIdXml) {
            // Same eleven-value layout as the admin save above; the order must match the
            // synchronous signature exactly.
            object[] results = this.Invoke("SetExamUserNavigationAndItemResponsesForSecureClientAdminHTML", new object[] {
                        token,
                        candidateToken,
                        examInstanceId,
                        userNavigationAndItemXml,
                        hash,
                        clientMachineName,
                        clientInformation,
                        mydocumentXml,
                        documentZip,
                        filter,
                        returnDocIdXml});
            // As above, slot 1 carries the updated returnDocIdXml back into the caller's ref
            // variable.
            returnDocIdXml = ((string)(results[1]));
            return ((string)(results[0]));
        }
        
        /// <summary>
        /// Forwards with a null userState; the returnDocIdXml passed here is only an input value.
        /// </summary>
        public void SetExamUserNavigationAndItemResponsesForSecureClientAdminHTMLAsync(string token, string candidateToken, int examInstanceId, string userNavigationAndItemXml, string hash, string clientMachineName, string clientInformation, string mydocumentXml, byte[] documentZip, string filter, string returnDocIdXml) {
            this.SetExamUserNavigationAndItemResponsesForSecureClientAdminHTMLAsync(token, candidateToken, examInstanceId, userNavigationAndItemXml, hash, clientMachineName, clientInformation, mydocumentXml, documentZip, filter, returnDocIdXml, null);
        }
        
        /// <summary>
        /// Builds the shared callback on first use, then queues the HTML variant of the admin save.
        /// </summary>
        public void SetExamUserNavigationAndItemResponsesForSecureClientAdminHTMLAsync(string token, string candidateToken, int examInstanceId, string userNavigationAndItemXml, string hash, string clientMachineName, string clientInformation, string mydocumentXml, byte[] documentZip, string filter, string returnDocIdXml, object userState) {
            if ((this.SetExamUserNavigationAndItemResponsesForSecureClientAdminHTMLOperationCompleted == null)) {
                this.SetExamUserNavigationAndItemResponsesForSecureClientAdminHTMLOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSetExamUserNavigationAndItemResponsesForSecureClientAdminHTMLOperationCompleted);
            }
            // The operation name passed here selects the method whose attributes drive
            // serialization, so it must stay identical to the synchronous method's name.
            this.InvokeAsync("SetExamUserNavigationAndItemResponsesForSecureClientAdminHTML", new object[] {
                        token,
                        candidateToken,
                        examInstanceId,
                        userNavigationAndItemXml,
                        hash,
                        clientMachineName,
                        clientInformation,
                        mydocumentXml,
                        documentZip,
                        filter,
                        returnDocIdXml}, this.SetExamUserNavigationAndItemResponsesForSecureClientAdminHTMLOperationCompleted, userState);
        }
        
        /// <summary>
        /// Raises the handler for the HTML admin save with the results array, error, cancel flag
        /// and user state.
        /// </summary>
        private void OnSetExamUserNavigationAndItemResponsesForSecureClientAdminHTMLOperationCompleted(object arg) {
            if ((this.setExamUserNavigationAndItemResponsesForSecureClientAdminHTMLCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.setExamUserNavigationAndItemResponsesForSecureClientAdminHTMLCompleted(this, new SetExamUserNavigationAndItemResponsesForSecureClientAdminHTMLCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Another save operation that adds an EResponseType argument; the name is used as written
        /// because it must match the server's operation name.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://vendor.example/secureassess/SetExamUserNavigationAndItemResponsesForSecureClientResil" +
            "iance", RequestNamespace="http://vendor.example/secureassess/", ResponseNamespace="http://vendor.example/secureassess/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string SetExamUserNavigationAndItemResponsesForSecureClientResiliance(string token, int examInstanceId, string userNavigationAndItemXml, string hash, EResponseType type) {
            // type is written as the name of its enum member; a value cast from an integer with no
            // matching member cannot be serialized, and the request fails.
            object[] results = this.Invoke("SetExamUserNavigationAndItemResponsesForSecureClientResiliance", new object[] {
                        token,
                        examInstanceId,
                        userNavigationAndItemXml,
                        hash,
                        type});
            // Returns the server's reply string unchanged, as the other save operations do.
            return ((string)(results[0]));
        }
        
        /// <summary>
        /// Forwards to the six-argument overload with a null userState.
        /// </summary>
        public void SetExamUserNavigationAndItemResponsesForSecureClientResilianceAsync(string token, int examInstanceId, string userNavigationAndItemXml, string hash, EResponseType type) {
            this.SetExamUserNavigationAndItemResponsesForSecureClientResilianceAsync(token, examInstanceId, userNavigationAndItemXml, hash, type, null);
        }
        
        /// <summary>
        /// Uses its own callback field, separate from the plain save operation's, so the two save
        /// paths raise different handlers.
        /// </summary>
        public void SetExamUserNavigationAndItemResponsesForSecureClientResilianceAsync(string token, int examInstanceId, string userNavigationAndItemXml, string hash, EResponseType type, object userState) {
            if ((this.SetExamUserNavigationAndItemResponsesForSecureClientResilianceOperationCompleted == null)) {
                this.SetExamUserNavigationAndItemResponsesForSecureClientResilianceOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSetExamUserNavigationAndItemResponsesForSecureClientResilianceOperationCompleted);
            }
            // The five values follow the synchronous parameter order, with type last.
            this.InvokeAsync("SetExamUserNavigationAndItemResponsesForSecureClientResiliance", new object[] {
                        token,
                        examInstanceId,
                        userNavigationAndItemXml,
                        hash,
                        type}, this.SetExamUserNavigationAndItemResponsesForSecureClientResilianceOperationCompleted, userState);
        }
        
        /// <summary>
        /// Raises the handler for this save variant; an unsubscribed handler means the reply is
        /// lost.
        /// </summary>
        private void OnSetExamUserNavigationAndItemResponsesForSecureClientResilianceOperationCompleted(object arg) {
            if ((this.setExamUserNavigationAndItemResponsesForSecureClientResilianceCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.setExamUserNavigationAndItemResponsesForSecureClientResilianceCompleted(this, new SetExamUserNavigationAndItemResponsesForSecureClientResilianceCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Same parameters as the previous operation but a distinct server action, so which one is
        /// called is decided entirely by the caller.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://vendor.example/secureassess/SetExamUserNavigationAndItemResponsesForSecureClientResil" +
            "iance_v2", RequestNamespace="http://vendor.example/secureassess/", ResponseNamespace="http://vendor.example/secureassess/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string SetExamUserNavigationAndItemResponsesForSecureClientResiliance_v2(string token, int examInstanceId, string userNavigationAndItemXml, string hash, EResponseType type) {
            // Sends the same five values as the first variant; only the operation name passed to
            // Invoke differs.
            object[] results = this.Invoke("SetExamUserNavigationAndItemResponsesForSecureClientResiliance_v2", new object[] {
                        token,
                        examInstanceId,
                        userNavigationAndItemXml,
                        hash,
                        type});
            // Slot 0 carries the reply string.
            return ((string)(results[0]));
        }
        
        /// <summary>
        /// Forwards with a null userState.
        /// </summary>
        public void SetExamUserNavigationAndItemResponsesForSecureClientResiliance_v2Async(string token, int examInstanceId, string userNavigationAndItemXml, string hash, EResponseType type) {
            this.SetExamUserNavigationAndItemResponsesForSecureClientResiliance_v2Async(token, examInstanceId, userNavigationAndItemXml, hash, type, null);
        }
        
        /// <summary>
        /// Keeps the _v2 callback separate, so completions of the two variants cannot be confused
        /// even when both are in flight.
        /// </summary>
        public void SetExamUserNavigationAndItemResponsesForSecureClientResiliance_v2Async(string token, int examInstanceId, string userNavigationAndItemXml, string hash, EResponseType type, object userState) {
            if ((this.SetExamUserNavigationAndItemResponsesForSecureClientResiliance_v2OperationCompleted == null)) {
                this.SetExamUserNavigationAndItemResponsesForSecureClientResiliance_v2OperationCompleted = new System.Threading.SendOrPostCallback(this.OnSetExamUserNavigationAndItemResponsesForSecureClientResiliance_v2OperationCompleted);
            }
            // Queues the _v2 request; the operation name here must match the synchronous method's
            // name exactly.
            this.InvokeAsync("SetExamUserNavigationAndItemResponsesForSecureClientResiliance_v2", new object[] {
                        token,
                        examInstanceId,
                        userNavigationAndItemXml,
                        hash,
                        type}, this.SetExamUserNavigationAndItemResponsesForSecureClientResiliance_v2OperationCompleted, userState);
        }
        
        /// <summary>
        /// Raises the _v2 completion handler with the typed wrapper.
        /// </summary>
        private void OnSetExamUserNavigationAndItemResponsesForSecureClientResiliance_v2OperationCompleted(object arg) {
            if ((this.setExamUserNavigationAndItemResponsesForSecureClientResiliance_v2Completed != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.setExamUserNavigationAndItemResponsesForSecureClientResiliance_v2Completed(this, new SetExamUserNavigationAndItemResponsesForSecureClientResiliance_v2CompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Reads back a stored item response for one item, item version and exam instance.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://vendor.example/secureassess/GetItemResponse", RequestNamespace="http://vendor.example/secureassess/", ResponseNamespace="http://vendor.example/secureassess/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetItemResponse(string token, string itemId, int itemVersion, int examInstanceId, string hash) {
            // itemId goes as text while itemVersion and examInstanceId go as integer elements, in
            // this order.
            object[] results = this.Invoke("GetItemResponse", new object[] {
                        token,
                        itemId,
                        itemVersion,
                        examInstanceId,
                        hash});
            // The stored response comes back as a single string.
            return ((string)(results[0]));
        }
        
        /// <summary>
        /// Forwards with a null userState.
        /// </summary>
        public void GetItemResponseAsync(string token, string itemId, int itemVersion, int examInstanceId, string hash) {
            this.GetItemResponseAsync(token, itemId, itemVersion, examInstanceId, hash, null);
        }
        
        /// <summary>
        /// Creates the shared response callback once, then queues the request.
        /// </summary>
        public void GetItemResponseAsync(string token, string itemId, int itemVersion, int examInstanceId, string hash, object userState) {
            if ((this.GetItemResponseOperationCompleted == null)) {
                this.GetItemResponseOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetItemResponseOperationCompleted);
            }
            // Five values are queued, with the hash last, in the synchronous order.
            this.InvokeAsync("GetItemResponse", new object[] {
                        token,
                        itemId,
                        itemVersion,
                        examInstanceId,
                        hash}, this.GetItemResponseOperationCompleted, userState);
        }
        
        /// <summary>
        /// Raises the item-response handler only when one is attached.
        /// </summary>
        private void OnGetItemResponseOperationCompleted(object arg) {
            if ((this.getItemResponseCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getItemResponseCompleted(this, new GetItemResponseCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Fetches an item result; unlike GetItemResponse it sends no hash, only four values.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://vendor.example/secureassess/GetItemResult", RequestNamespace="http://vendor.example/secureassess/", ResponseNamespace="http://vendor.example/secureassess/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetItemResult(string token, string itemId, int itemVersion, int examInstanceId) {
            // The four values must follow the synchronous order: token, item id, version, exam
            // instance id.
            object[] results = this.Invoke("GetItemResult", new object[] {
                        token,
                        itemId,
                        itemVersion,
                        examInstanceId});
            // The result is returned as a raw string.
            return ((string)(results[0]));
        }
        
        /// <summary>
        /// Forwards with a null userState.
        /// </summary>
        public void GetItemResultAsync(string token, string itemId, int itemVersion, int examInstanceId) {
            this.GetItemResultAsync(token, itemId, itemVersion, examInstanceId, null);
        }
        
        /// <summary>
        /// The item-result callback field is created on first use and reused afterwards.
        /// </summary>
        public void GetItemResultAsync(string token, string itemId, int itemVersion, int examInstanceId, object userState) {
            if ((this.GetItemResultOperationCompleted == null)) {
                this.GetItemResultOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetItemResultOperationCompleted);
            }
            this.InvokeAsync("GetItemResult", new object[] {
                        token,
                        itemId,
                        itemVersion,
                        examInstanceId}, this.GetItemResultOperationCompleted, userState);
        }
        
        /// <summary>
        /// Raises the item-result handler with the wrapped results and status.
        /// </summary>
        private void OnGetItemResultOperationCompleted(object arg) {
            if ((this.getItemResultCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getItemResultCompleted(this, new GetItemResultCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Queries the status of one exam instance with the token and hash.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://vendor.example/secureassess/GetExamInstanceStatus", RequestNamespace="http://vendor.example/secureassess/", ResponseNamespace="http://vendor.example/secureassess/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetExamInstanceStatus(string token, int examInstanceId, string hash) {
            // Three values are sent; the call blocks until the server answers or fails.
            object[] results = this.Invoke("GetExamInstanceStatus", new object[] {
                        token,
                        examInstanceId,
                        hash});
            // The status is text, and reading it is left to the caller.
            return ((string)(results[0]));
        }
        
        /// <summary>
        /// Forwards with a null userState.
        /// </summary>
        public void GetExamInstanceStatusAsync(string token, int examInstanceId, string hash) {
            this.GetExamInstanceStatusAsync(token, examInstanceId, hash, null);
        }
        
        /// <summary>
        /// Starts the status query without blocking; the result arrives through the callback
        /// created on first use.
        /// </summary>
        public void GetExamInstanceStatusAsync(string token, int examInstanceId, string hash, object userState) {
            if ((this.GetExamInstanceStatusOperationCompleted == null)) {
                this.GetExamInstanceStatusOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetExamInstanceStatusOperationCompleted);
            }
            // Queues the status request with the cached callback and the caller's userState, which
            // comes back unchanged on completion.
            this.InvokeAsync("GetExamInstanceStatus", new object[] {
                        token,
                        examInstanceId,
                        hash}, this.GetExamInstanceStatusOperationCompleted, userState);
        }
    }
}
