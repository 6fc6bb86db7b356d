/*
 * Exposes the remote assessment operations as ordinary .NET calls: checking keycodes, confirming
 * candidate details, and fetching exam scripts, results, summary feedback and alias terms. Each
 * operation has a blocking method that passes its arguments to Invoke in parameter order and casts
 * the first returned element to string. Each also has a non-blocking form that calls InvokeAsync
 * with a completion callback created on first use and then kept in a field. When the reply
 * arrives, that callback raises the matching Completed event, but only if a handler is attached.
 * The shorter async overloads forward with a null userState.
 */
namespace SecureClientCore.AssessmentService {
    using System.Web.Services;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    using System;
    using System.Xml.Serialization;


    public partial class AssessmentService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zalnolia.com/secureassess/GetAliasTermsForExam", RequestNamespace="http://zalnolia.com/secureassess/", ResponseNamespace="http://zalnolia.com/secureassess/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetAliasTermsForExam(string token, int examInstanceId, string languageCode) {
            // Invoke finds the SOAP binding by this method name, serializes the array by position
            // into the wrapped request element, and blocks until the reply is read. An error
            // response is thrown as an exception rather than returned, so callers must catch
            // around every blocking call here.
            object[] results = this.Invoke("GetAliasTermsForExam", new object[] {
                        token,
                        examInstanceId,
                        languageCode});
            // Element zero holds the operation's return value; a missing or nil value casts to a
            // null string rather than throwing, so callers should expect null as well as text.
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public void GetAliasTermsForExamAsync(string token, int examInstanceId, string languageCode) {
            // The null userState means the completed event args carry no caller token, so
            // overlapping calls through this overload can only be told apart by their results.
            this.GetAliasTermsForExamAsync(token, examInstanceId, languageCode, null);
        }
        
        /// <remarks/>
        public void GetAliasTermsForExamAsync(string token, int examInstanceId, string languageCode, object userState) {
            // The callback delegate is built once and reused by every later async call of this
            // operation, so repeated calls do not allocate new delegates.
            if ((this.GetAliasTermsForExamOperationCompleted == null)) {
                this.GetAliasTermsForExamOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetAliasTermsForExamOperationCompleted);
            }
            // InvokeAsync returns at once; the completion callback is posted back through the
            // synchronization context captured here, so a call started on a UI thread reports on
            // that thread.
            this.InvokeAsync("GetAliasTermsForExam", new object[] {
                        token,
                        examInstanceId,
                        languageCode}, this.GetAliasTermsForExamOperationCompleted, userState);
        }
        
        /// <summary>
        /// Runs after the async call ends, whether it succeeded, failed or was cancelled; the
        /// argument is the protocol's InvokeCompletedEventArgs.
        /// </summary>
        private void OnGetAliasTermsForExamOperationCompleted(object arg) {
            // With no handler attached the reply, including any error, is silently dropped, so
            // subscribe to the event before starting the call.
            if ((this.GetAliasTermsForExamCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // The whole results array is handed on as received, together with the error, the
                // cancelled flag and the caller's userState.
                this.GetAliasTermsForExamCompleted(this, new GetAliasTermsForExamCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zalnolia.com/secureassess/ValidateKeyCodeForSecureClientAdminConsole", RequestNamespace="http://zalnolia.com/secureassess/", ResponseNamespace="http://zalnolia.com/secureassess/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string ValidateKeyCodeForSecureClientAdminConsole(string keyCode, int examInstanceId, string token, string hash, string clientAppName, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] System.Nullable<int> hashingConfigId, string challenge, string challengeResponse) {
            // Eight values go out in this exact order. Because hashingConfigId is marked
            // IsNullable, a null value is still sent as an element flagged nil instead of being
            // left out.
            object[] results = this.Invoke("ValidateKeyCodeForSecureClientAdminConsole", new object[] {
                        keyCode,
                        examInstanceId,
                        token,
                        hash,
                        clientAppName,
                        hashingConfigId,
                        challenge,
                        challengeResponse});
            // The server's reply comes back as a single string; any parsing of its content is left
            // to the caller.
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public void ValidateKeyCodeForSecureClientAdminConsoleAsync(string keyCode, int examInstanceId, string token, string hash, string clientAppName, System.Nullable<int> hashingConfigId, string challenge, string challengeResponse) {
            // Forwards to the full overload with a null userState, so the completed event cannot
            // tell apart two such calls made at once.
            this.ValidateKeyCodeForSecureClientAdminConsoleAsync(keyCode, examInstanceId, token, hash, clientAppName, hashingConfigId, challenge, challengeResponse, null);
        }
        
        /// <remarks/>
        public void ValidateKeyCodeForSecureClientAdminConsoleAsync(string keyCode, int examInstanceId, string token, string hash, string clientAppName, System.Nullable<int> hashingConfigId, string challenge, string challengeResponse, object userState) {
            // Creates the shared completion callback on the first async use of this operation;
            // later calls reuse it.
            if ((this.ValidateKeyCodeForSecureClientAdminConsoleOperationCompleted == null)) {
                this.ValidateKeyCodeForSecureClientAdminConsoleOperationCompleted = new System.Threading.SendOrPostCallback(this.OnValidateKeyCodeForSecureClientAdminConsoleOperationCompleted);
            }
            // The argument order repeats the blocking method exactly, because the serializer
            // matches values to parameters by position, not by name.
            this.InvokeAsync("ValidateKeyCodeForSecureClientAdminConsole", new object[] {
                        keyCode,
                        examInstanceId,
                        token,
                        hash,
                        clientAppName,
                        hashingConfigId,
                        challenge,
                        challengeResponse}, this.ValidateKeyCodeForSecureClientAdminConsoleOperationCompleted, userState);
        }
        
        /// <summary>
        /// Completion target for the admin-console keycode check; it converts the protocol's
        /// generic arguments into the operation's own event args type.
        /// </summary>
        private void OnValidateKeyCodeForSecureClientAdminConsoleOperationCompleted(object arg) {
            // When nothing is subscribed, the result and any error are discarded here without
            // notice.
            if ((this.ValidateKeyCodeForSecureClientAdminConsoleCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // The sender is this proxy instance, so one handler can serve several proxies and
                // still tell where a reply came from.
                this.ValidateKeyCodeForSecureClientAdminConsoleCompleted(this, new ValidateKeyCodeForSecureClientAdminConsoleCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zalnolia.com/secureassess/ValidateKeycode", RequestNamespace="http://zalnolia.com/secureassess/", ResponseNamespace="http://zalnolia.com/secureassess/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string ValidateKeycode(string keyCode, string hash, bool isPrecacheMode, EDeliveryEngine currentDeliveryEngine, string clientAppName, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] System.Nullable<int> hashingConfigId, string challenge, string challengeResponse) {
            // The EDeliveryEngine value is written as its enum member name by the XML serializer,
            // so a value that is not a named member of the enum cannot be sent.
            object[] results = this.Invoke("ValidateKeycode", new object[] {
                        keyCode,
                        hash,
                        isPrecacheMode,
                        currentDeliveryEngine,
                        clientAppName,
                        hashingConfigId,
                        challenge,
                        challengeResponse});
            // The reply string is returned unchanged to the caller.
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public void ValidateKeycodeAsync(string keyCode, string hash, bool isPrecacheMode, EDeliveryEngine currentDeliveryEngine, string clientAppName, System.Nullable<int> hashingConfigId, string challenge, string challengeResponse) {
            // Same arguments as the full overload, with userState set to null.
            this.ValidateKeycodeAsync(keyCode, hash, isPrecacheMode, currentDeliveryEngine, clientAppName, hashingConfigId, challenge, challengeResponse, null);
        }
        
        /// <remarks/>
        public void ValidateKeycodeAsync(string keyCode, string hash, bool isPrecacheMode, EDeliveryEngine currentDeliveryEngine, string clientAppName, System.Nullable<int> hashingConfigId, string challenge, string challengeResponse, object userState) {
            // The delegate is cached in its field so every ValidateKeycode async call reports
            // through the same handler method.
            if ((this.ValidateKeycodeOperationCompleted == null)) {
                this.ValidateKeycodeOperationCompleted = new System.Threading.SendOrPostCallback(this.OnValidateKeycodeOperationCompleted);
            }
            // If the parameter list of ValidateKeycode changes, this array must change with it in
            // both content and order.
            this.InvokeAsync("ValidateKeycode", new object[] {
                        keyCode,
                        hash,
                        isPrecacheMode,
                        currentDeliveryEngine,
                        clientAppName,
                        hashingConfigId,
                        challenge,
                        challengeResponse}, this.ValidateKeycodeOperationCompleted, userState);
        }
        
        /// <summary>
        /// Raises ValidateKeycodeCompleted on the captured context once the async request has
        /// finished.
        /// </summary>
        private void OnValidateKeycodeOperationCompleted(object arg) {
            if ((this.ValidateKeycodeCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Results stay in the raw array form here; the typed event args decide how element
                // zero is exposed.
                this.ValidateKeycodeCompleted(this, new ValidateKeycodeCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zalnolia.com/secureassess/ValidateKeycodeForHtml", RequestNamespace="http://zalnolia.com/secureassess/", ResponseNamespace="http://zalnolia.com/secureassess/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string ValidateKeycodeForHtml(string keyCode, string hash, bool isPrecacheMode, EDeliveryEngine currentDeliveryEngine, string clientAppName, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] System.Nullable<int> hashingConfigId, string challenge, string challengeResponse) {
            // Takes the same eight arguments as ValidateKeycode; only the operation name and SOAP
            // action differ, so the server decides what differs in the reply.
            object[] results = this.Invoke("ValidateKeycodeForHtml", new object[] {
                        keyCode,
                        hash,
                        isPrecacheMode,
                        currentDeliveryEngine,
                        clientAppName,
                        hashingConfigId,
                        challenge,
                        challengeResponse});
            // Element zero of the reply is the operation's return string.
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public void ValidateKeycodeForHtmlAsync(string keyCode, string hash, bool isPrecacheMode, EDeliveryEngine currentDeliveryEngine, string clientAppName, System.Nullable<int> hashingConfigId, string challenge, string challengeResponse) {
            // Shorter overload that passes a null userState.
            this.ValidateKeycodeForHtmlAsync(keyCode, hash, isPrecacheMode, currentDeliveryEngine, clientAppName, hashingConfigId, challenge, challengeResponse, null);
        }
        
        /// <remarks/>
        public void ValidateKeycodeForHtmlAsync(string keyCode, string hash, bool isPrecacheMode, EDeliveryEngine currentDeliveryEngine, string clientAppName, System.Nullable<int> hashingConfigId, string challenge, string challengeResponse, object userState) {
            // Sets up the completion callback on first use; without it InvokeAsync would have no
            // way to raise ValidateKeycodeForHtmlCompleted.
            if ((this.ValidateKeycodeForHtmlOperationCompleted == null)) {
                this.ValidateKeycodeForHtmlOperationCompleted = new System.Threading.SendOrPostCallback(this.OnValidateKeycodeForHtmlOperationCompleted);
            }
            // The string passed here must equal the blocking method's name, because the protocol
            // uses it to find that method's binding and parameter list.
            this.InvokeAsync("ValidateKeycodeForHtml", new object[] {
                        keyCode,
                        hash,
                        isPrecacheMode,
                        currentDeliveryEngine,
                        clientAppName,
                        hashingConfigId,
                        challenge,
                        challengeResponse}, this.ValidateKeycodeForHtmlOperationCompleted, userState);
        }
        
        /// <summary>
        /// Handles completion for the HTML keycode check and forwards to the event when a handler
        /// is attached.
        /// </summary>
        private void OnValidateKeycodeForHtmlOperationCompleted(object arg) {
            if ((this.ValidateKeycodeForHtmlCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Error and Cancelled are copied through as they are; a handler must check them
                // before reading the result.
                this.ValidateKeycodeForHtmlCompleted(this, new ValidateKeycodeForHtmlCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zalnolia.com/secureassess/ConfirmCandidateDetails", RequestNamespace="http://zalnolia.com/secureassess/", ResponseNamespace="http://zalnolia.com/secureassess/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string ConfirmCandidateDetails(string token, int examInstanceId, string keyCode, string hash, string clientInformation) {
            // Sends the token, exam instance, keycode, hash and client information together in one
            // request; no value is checked on this side, so null strings go out as they are.
            object[] results = this.Invoke("ConfirmCandidateDetails", new object[] {
                        token,
                        examInstanceId,
                        keyCode,
                        hash,
                        clientInformation});
            // The returned string is the server's reply, passed back unparsed.
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public void ConfirmCandidateDetailsAsync(string token, int examInstanceId, string keyCode, string hash, string clientInformation) {
            // Delegates with a null userState.
            this.ConfirmCandidateDetailsAsync(token, examInstanceId, keyCode, hash, clientInformation, null);
        }
        
        /// <remarks/>
        public void ConfirmCandidateDetailsAsync(string token, int examInstanceId, string keyCode, string hash, string clientInformation, object userState) {
            // The callback is created once and stored so later calls do not allocate a new
            // delegate.
            if ((this.ConfirmCandidateDetailsOperationCompleted == null)) {
                this.ConfirmCandidateDetailsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnConfirmCandidateDetailsOperationCompleted);
            }
            // Five arguments in the same order as the blocking ConfirmCandidateDetails signature.
            this.InvokeAsync("ConfirmCandidateDetails", new object[] {
                        token,
                        examInstanceId,
                        keyCode,
                        hash,
                        clientInformation}, this.ConfirmCandidateDetailsOperationCompleted, userState);
        }
        
        /// <summary>
        /// Called when the async confirmation ends; it does nothing unless a handler is attached to
        /// ConfirmCandidateDetailsCompleted.
        /// </summary>
        private void OnConfirmCandidateDetailsOperationCompleted(object arg) {
            if ((this.ConfirmCandidateDetailsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Wraps the raw results, error, cancelled flag and userState into the operation's
                // own event args.
                this.ConfirmCandidateDetailsCompleted(this, new ConfirmCandidateDetailsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zalnolia.com/secureassess/ConfirmCandidateDetailsForHtml", RequestNamespace="http://zalnolia.com/secureassess/", ResponseNamespace="http://zalnolia.com/secureassess/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string ConfirmCandidateDetailsForHtml(string token, int examInstanceId, string keyCode, string hash, string clientInformation) {
            // Same five arguments as ConfirmCandidateDetails, sent under the HTML-specific
            // operation name.
            object[] results = this.Invoke("ConfirmCandidateDetailsForHtml", new object[] {
                        token,
                        examInstanceId,
                        keyCode,
                        hash,
                        clientInformation});
            // Returns element zero of the reply as a string, or null if the server sent none.
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public void ConfirmCandidateDetailsForHtmlAsync(string token, int examInstanceId, string keyCode, string hash, string clientInformation) {
            // Null userState forwarded to the full overload.
            this.ConfirmCandidateDetailsForHtmlAsync(token, examInstanceId, keyCode, hash, clientInformation, null);
        }
        
        /// <remarks/>
        public void ConfirmCandidateDetailsForHtmlAsync(string token, int examInstanceId, string keyCode, string hash, string clientInformation, object userState) {
            // First async use of this operation creates the delegate; later uses reuse it.
            if ((this.ConfirmCandidateDetailsForHtmlOperationCompleted == null)) {
                this.ConfirmCandidateDetailsForHtmlOperationCompleted = new System.Threading.SendOrPostCallback(this.OnConfirmCandidateDetailsForHtmlOperationCompleted);
            }
            // Array order must track the blocking method's parameters exactly.
            this.InvokeAsync("ConfirmCandidateDetailsForHtml", new object[] {
                        token,
                        examInstanceId,
                        keyCode,
                        hash,
                        clientInformation}, this.ConfirmCandidateDetailsForHtmlOperationCompleted, userState);
        }
        
        /// <summary>
        /// Converts the completion argument and raises ConfirmCandidateDetailsForHtmlCompleted.
        /// </summary>
        private void OnConfirmCandidateDetailsForHtmlOperationCompleted(object arg) {
            if ((this.ConfirmCandidateDetailsForHtmlCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // The proxy passes itself as the sender.
                this.ConfirmCandidateDetailsForHtmlCompleted(this, new ConfirmCandidateDetailsForHtmlCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zalnolia.com/secureassess/ConfirmCandidateDetailsForSecureClient", RequestNamespace="http://zalnolia.com/secureassess/", ResponseNamespace="http://zalnolia.com/secureassess/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string ConfirmCandidateDetailsForSecureClient(string token, int examInstanceId, string keyCode, string hash, string clientInformation, bool isPrecacheMode) {
            // Compared with ConfirmCandidateDetails, the only extra argument is isPrecacheMode,
            // which is placed last to match the parameter list.
            object[] results = this.Invoke("ConfirmCandidateDetailsForSecureClient", new object[] {
                        token,
                        examInstanceId,
                        keyCode,
                        hash,
                        clientInformation,
                        isPrecacheMode});
            // The single string in the reply is returned to the caller.
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public void ConfirmCandidateDetailsForSecureClientAsync(string token, int examInstanceId, string keyCode, string hash, string clientInformation, bool isPrecacheMode) {
            // Forwards with a null userState, so a handler cannot match this call to the event it
            // raises.
            this.ConfirmCandidateDetailsForSecureClientAsync(token, examInstanceId, keyCode, hash, clientInformation, isPrecacheMode, null);
        }
        
        /// <remarks/>
        public void ConfirmCandidateDetailsForSecureClientAsync(string token, int examInstanceId, string keyCode, string hash, string clientInformation, bool isPrecacheMode, object userState) {
            // Creates the shared callback for this operation on its first async call.
            if ((this.ConfirmCandidateDetailsForSecureClientOperationCompleted == null)) {
                this.ConfirmCandidateDetailsForSecureClientOperationCompleted = new System.Threading.SendOrPostCallback(this.OnConfirmCandidateDetailsForSecureClientOperationCompleted);
            }
            // Six values, ending with isPrecacheMode, in signature order.
            this.InvokeAsync("ConfirmCandidateDetailsForSecureClient", new object[] {
                        token,
                        examInstanceId,
                        keyCode,
                        hash,
                        clientInformation,
                        isPrecacheMode}, this.ConfirmCandidateDetailsForSecureClientOperationCompleted, userState);
        }
        
        /// <summary>
        /// Completion handler for the secure-client confirmation; results and errors are dropped
        /// when no handler is attached.
        /// </summary>
        private void OnConfirmCandidateDetailsForSecureClientOperationCompleted(object arg) {
            if ((this.ConfirmCandidateDetailsForSecureClientCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // All four completion values go into the typed event args.
                this.ConfirmCandidateDetailsForSecureClientCompleted(this, new ConfirmCandidateDetailsForSecureClientCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zalnolia.com/secureassess/GetExamScriptForSecureClient", RequestNamespace="http://zalnolia.com/secureassess/", ResponseNamespace="http://zalnolia.com/secureassess/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetExamScriptForSecureClient(string token, int examInstanceId, string hash) {
            // Requests the exam script using the token, exam instance and hash; the script comes
            // back as a single string, so large scripts are held in memory in full.
            object[] results = this.Invoke("GetExamScriptForSecureClient", new object[] {
                        token,
                        examInstanceId,
                        hash});
            // Casts the first reply element; a nil reply gives null.
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public void GetExamScriptForSecureClientAsync(string token, int examInstanceId, string hash) {
            // Same call with a null userState.
            this.GetExamScriptForSecureClientAsync(token, examInstanceId, hash, null);
        }
        
        /// <remarks/>
        public void GetExamScriptForSecureClientAsync(string token, int examInstanceId, string hash, object userState) {
            // Lazily builds the completion delegate for this operation.
            if ((this.GetExamScriptForSecureClientOperationCompleted == null)) {
                this.GetExamScriptForSecureClientOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetExamScriptForSecureClientOperationCompleted);
            }
            // Three arguments in the blocking method's order.
            this.InvokeAsync("GetExamScriptForSecureClient", new object[] {
                        token,
                        examInstanceId,
                        hash}, this.GetExamScriptForSecureClientOperationCompleted, userState);
        }
        
        /// <summary>
        /// Raises GetExamScriptForSecureClientCompleted once the script request finishes.
        /// </summary>
        private void OnGetExamScriptForSecureClientOperationCompleted(object arg) {
            if ((this.GetExamScriptForSecureClientCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Cancellation and errors arrive through the same event as success, so a handler
                // must check them first.
                this.GetExamScriptForSecureClientCompleted(this, new GetExamScriptForSecureClientCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zalnolia.com/secureassess/GetExamScriptForSecureClient_v2", RequestNamespace="http://zalnolia.com/secureassess/", ResponseNamespace="http://zalnolia.com/secureassess/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetExamScriptForSecureClient_v2(string token, int examInstanceId, string hash) {
            // The operation name includes the _v2 suffix and must match this method's name
            // exactly; it is a separate server operation from GetExamScriptForSecureClient even
            // though the arguments are the same.
            object[] results = this.Invoke("GetExamScriptForSecureClient_v2", new object[] {
                        token,
                        examInstanceId,
                        hash});
            // Returns the reply string as sent.
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public void GetExamScriptForSecureClient_v2Async(string token, int examInstanceId, string hash) {
            // Passes a null userState on to the full overload.
            this.GetExamScriptForSecureClient_v2Async(token, examInstanceId, hash, null);
        }
        
        /// <remarks/>
        public void GetExamScriptForSecureClient_v2Async(string token, int examInstanceId, string hash, object userState) {
            // The _v2 operation keeps its own callback field, separate from the older script call.
            if ((this.GetExamScriptForSecureClient_v2OperationCompleted == null)) {
                this.GetExamScriptForSecureClient_v2OperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetExamScriptForSecureClient_v2OperationCompleted);
            }
            // Token, exam instance id and hash, in that order.
            this.InvokeAsync("GetExamScriptForSecureClient_v2", new object[] {
                        token,
                        examInstanceId,
                        hash}, this.GetExamScriptForSecureClient_v2OperationCompleted, userState);
        }
        
        /// <summary>
        /// Forwards the _v2 completion to its own event, so handlers of the older script event
        /// never see these replies.
        /// </summary>
        private void OnGetExamScriptForSecureClient_v2OperationCompleted(object arg) {
            if ((this.GetExamScriptForSecureClient_v2Completed != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Builds the _v2 event args from the raw completion values.
                this.GetExamScriptForSecureClient_v2Completed(this, new GetExamScriptForSecureClient_v2CompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zalnolia.com/secureassess/GetExamScript", RequestNamespace="http://zalnolia.com/secureassess/", ResponseNamespace="http://zalnolia.com/secureassess/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetExamScript(string token, int examInstanceId, string hash) {
            // Takes the same three arguments as the secure-client script calls, but goes to the
            // plain GetExamScript operation.
            object[] results = this.Invoke("GetExamScript", new object[] {
                        token,
                        examInstanceId,
                        hash});
            // Element zero of the reply, cast to string.
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public void GetExamScriptAsync(string token, int examInstanceId, string hash) {
            // Null userState variant.
            this.GetExamScriptAsync(token, examInstanceId, hash, null);
        }
        
        /// <remarks/>
        public void GetExamScriptAsync(string token, int examInstanceId, string hash, object userState) {
            // The callback is created once for GetExamScript and then reused.
            if ((this.GetExamScriptOperationCompleted == null)) {
                this.GetExamScriptOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetExamScriptOperationCompleted);
            }
            // Argument order follows the blocking GetExamScript signature.
            this.InvokeAsync("GetExamScript", new object[] {
                        token,
                        examInstanceId,
                        hash}, this.GetExamScriptOperationCompleted, userState);
        }
        
        /// <summary>
        /// Raises GetExamScriptCompleted only when a handler is attached.
        /// </summary>
        private void OnGetExamScriptOperationCompleted(object arg) {
            if ((this.GetExamScriptCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Passes on the raw result array along with error, cancellation and userState.
                this.GetExamScriptCompleted(this, new GetExamScriptCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zalnolia.com/secureassess/GetResultForExamInstance", RequestNamespace="http://zalnolia.com/secureassess/", ResponseNamespace="http://zalnolia.com/secureassess/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetResultForExamInstance(string token, int examInstanceId, string hash) {
            // Fetches the result for one exam instance; the same token and hash are passed as in
            // the script calls.
            object[] results = this.Invoke("GetResultForExamInstance", new object[] {
                        token,
                        examInstanceId,
                        hash});
            // The result is returned as the raw reply string.
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public void GetResultForExamInstanceAsync(string token, int examInstanceId, string hash) {
            // Forwards with no userState.
            this.GetResultForExamInstanceAsync(token, examInstanceId, hash, null);
        }
        
        /// <remarks/>
        public void GetResultForExamInstanceAsync(string token, int examInstanceId, string hash, object userState) {
            // Lazily creates the completion callback for result retrieval.
            if ((this.GetResultForExamInstanceOperationCompleted == null)) {
                this.GetResultForExamInstanceOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetResultForExamInstanceOperationCompleted);
            }
            // Three arguments in signature order.
            this.InvokeAsync("GetResultForExamInstance", new object[] {
                        token,
                        examInstanceId,
                        hash}, this.GetResultForExamInstanceOperationCompleted, userState);
        }
        
        /// <summary>
        /// Completion handler for result retrieval; it does nothing when no handler is attached.
        /// </summary>
        private void OnGetResultForExamInstanceOperationCompleted(object arg) {
            if ((this.GetResultForExamInstanceCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Wraps the completion values for GetResultForExamInstanceCompleted.
                this.GetResultForExamInstanceCompleted(this, new GetResultForExamInstanceCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zalnolia.com/secureassess/GetExamSummaryFeedbackResultForExamInstance", RequestNamespace="http://zalnolia.com/secureassess/", ResponseNamespace="http://zalnolia.com/secureassess/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetExamSummaryFeedbackResultForExamInstance(string token, int examInstanceId, string hash) {
            // Asks for summary feedback for an exam instance; the arguments match
            // GetResultForExamInstance, but the operation name differs.
            object[] results = this.Invoke("GetExamSummaryFeedbackResultForExamInstance", new object[] {
                        token,
                        examInstanceId,
                        hash});
            // Returns the reply's first element as a string.
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public void GetExamSummaryFeedbackResultForExamInstanceAsync(string token, int examInstanceId, string hash) {
            // Forwards to the four-argument overload with a null userState, as the other short
            // async overloads do.
            this.GetExamSummaryFeedbackResultForExamInstanceAsync(token, examInstanceId, hash, null);
        }
    }
}
