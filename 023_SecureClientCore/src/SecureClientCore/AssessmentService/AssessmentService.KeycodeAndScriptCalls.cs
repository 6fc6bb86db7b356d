/*
 * Calls SOAP operations of a remote service in wrapped document/literal style, each returning a
 * string. Each operation has a blocking method, a short Async overload and a full Async overload.
 * The blocking method packs its arguments into an object array, passes it to
 * SoapHttpClientProtocol.Invoke and casts the returned value to string. The short Async overload
 * passes a null userState to the full one, which hands the same array to InvokeAsync with a
 * per-operation callback. When the call ends, the base class posts to the matching On...Completed
 * handler, which raises that operation's completion delegate if it has subscribers.
 */
#pragma warning disable 1591

namespace SecureClientCore.AssessmentService {
    using System;
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    using System.ComponentModel;
    
    
    /// <remarks/>
    public partial class AssessmentService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://exams.example/secureassess/GetAliasTermsForExam", RequestNamespace="http://exams.example/secureassess/", ResponseNamespace="http://exams.example/secureassess/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetAliasTermsForExam(string token, int examInstanceId, string languageCode) {
            // Invoke finds this method's SOAP mapping on the proxy class by the name stored here.
            // It must therefore name a method carrying SoapDocumentMethodAttribute, which supplies
            // the SOAPAction and the request and response namespaces used on the wire.
            string methodName = qb.fiw(90563);
            // Invoke reads this array by position against the named method's parameter list. Its
            // length must cover every slot written below, and each argument's slot must match that
            // argument's place in the signature, or the request element gets the wrong child
            // values.
            object[] parameters = new object[qe.fja(6)];
            parameters[qe.fja(0)] = token;
            parameters[qe.fja(1)] = examInstanceId;
            parameters[qe.fja(4)] = languageCode;
            // Invoke blocks until the response arrives. A SOAP fault from the server surfaces as a
            // SoapException and transport failures as a WebException, and both propagate to the
            // caller unchanged.
            object[] results = this.Invoke(methodName, parameters);
            // Invoke's results carry the operation's return value ahead of any out values. A nil
            // or missing result element comes back as null, and casting null to string yields null
            // rather than throwing, so callers must handle a null string.
            return ((string)(results[qe.fja(0)]));
        }
        
        /// <remarks/>
        public void GetAliasTermsForExamAsync(string token, int examInstanceId, string languageCode) {
            // Passes a null userState, so the completion event cannot tell overlapping calls of
            // this operation apart. A non-null userState that is still pending in another call is
            // rejected by the base class.
            this.GetAliasTermsForExamAsync(token, examInstanceId, languageCode, null);
        }

        /// <summary>
        /// Starts the request without blocking and reports the outcome through the completion
        /// delegate. userState is handed back unchanged in the event args and is the key
        /// CancelAsync takes to stop this call.
        /// </summary>
        public void GetAliasTermsForExamAsync(string token, int examInstanceId, string languageCode, object userState) {
            // The callback delegate is built on the first async call and kept in the field. Later
            // calls reuse it, so every completion of this operation is posted to the same handler.
            if ((this.GetAliasTermsForExamOperationCompleted == null)) {
                this.GetAliasTermsForExamOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetAliasTermsForExamOperationCompleted);
            }
            // This overload builds its own name for InvokeAsync, which resolves the SOAP mapping
            // by that name exactly as Invoke does. The blocking method's variable is not shared
            // with it.
            string methodName = qb.fiw(90540);
            // The array follows the same positional rule as the blocking method: its slots must
            // line up with the parameters of the method the name resolves to.
            object[] parameters = new object[qe.fja(6)];
            parameters[qe.fja(0)] = token;
            parameters[qe.fja(1)] = examInstanceId;
            parameters[qe.fja(4)] = languageCode;
            // InvokeAsync returns at once and sends the request in the background. On completion
            // the callback runs through the synchronization context captured at this call, so
            // under a UI message loop the handler runs on the thread that started the call.
            this.InvokeAsync(methodName, parameters, this.GetAliasTermsForExamOperationCompleted, userState);
        }

        /// <summary>
        /// Runs after InvokeAsync finishes, whether it succeeded, failed or was cancelled. With no
        /// subscriber the outcome is dropped silently, including any error.
        /// </summary>
        private void OnGetAliasTermsForExamOperationCompleted(object arg) {
            if ((this.getAliasTermsForExamCompleted != null)) {
                // The base class posts an InvokeCompletedEventArgs to this callback. Its Results
                // array holds the return value only when Error is null and Cancelled is false.
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // The raw results array is forwarded rather than the cast string, so the typed
                // args decide how the value is exposed. The sender is this proxy instance.
                this.getAliasTermsForExamCompleted(this, new GetAliasTermsForExamCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://exams.example/secureassess/ValidateKeyCodeForSecureClientAdminConsole", RequestNamespace="http://exams.example/secureassess/", ResponseNamespace="http://exams.example/secureassess/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string ValidateKeyCodeForSecureClientAdminConsole(string keyCode, int examInstanceId, string token, string hash, string clientAppName, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] System.Nullable<int> hashingConfigId, string challenge, string challengeResponse) {
            // Name lookup works as in the other blocking calls. The SOAPAction and namespaces come
            // from the attribute on this method.
            string methodName = qb.fiw(90553);
            // This operation takes eight arguments, so the array is larger than for the
            // three-argument calls. A slot expression that evaluates past its length throws
            // IndexOutOfRangeException before any request is sent.
            object[] parameters = new object[qe.fja(45)];
            parameters[qe.fja(0)] = keyCode;
            parameters[qe.fja(1)] = examInstanceId;
            parameters[qe.fja(4)] = token;
            parameters[qe.fja(6)] = hash;
            parameters[qe.fja(9)] = clientAppName;
            // A null hashingConfigId becomes a null reference in the array. Because of
            // IsNullable=true on the parameter, the serializer writes it as an element marked
            // xsi:nil instead of leaving the element out.
            parameters[qe.fja(10)] = hashingConfigId;
            parameters[qe.fja(11)] = challenge;
            // Each slot is fixed by the argument's position in the signature, not by the order of
            // these assignments. Reordering the lines changes nothing, but changing a slot
            // expression moves the value to another element.
            parameters[qe.fja(8)] = challengeResponse;
            // Blocks like the other synchronous calls. A server fault surfaces as SoapException,
            // and a nil result becomes a null string after the cast below.
            object[] results = this.Invoke(methodName, parameters);
            return ((string)(results[qe.fja(0)]));
        }
        
        /// <remarks/>
        public void ValidateKeyCodeForSecureClientAdminConsoleAsync(string keyCode, int examInstanceId, string token, string hash, string clientAppName, System.Nullable<int> hashingConfigId, string challenge, string challengeResponse) {
            // Forwards a null userState, the one state value that does not identify the call in
            // the completion event or for CancelAsync.
            this.ValidateKeyCodeForSecureClientAdminConsoleAsync(keyCode, examInstanceId, token, hash, clientAppName, hashingConfigId, challenge, challengeResponse, null);
        }

        /// <summary>
        /// The argument list must stay in step with the blocking method's, since both feed the same
        /// positional array layout to the base class.
        /// </summary>
        public void ValidateKeyCodeForSecureClientAdminConsoleAsync(string keyCode, int examInstanceId, string token, string hash, string clientAppName, System.Nullable<int> hashingConfigId, string challenge, string challengeResponse, object userState) {
            // The delegate is created once and reused for every later async call of this
            // operation.
            if ((this.ValidateKeyCodeForSecureClientAdminConsoleOperationCompleted == null)) {
                this.ValidateKeyCodeForSecureClientAdminConsoleOperationCompleted = new System.Threading.SendOrPostCallback(this.OnValidateKeyCodeForSecureClientAdminConsoleOperationCompleted);
            }
            string methodName = qb.fiw(90476);
            // Same eight-slot layout as the blocking call, so a change to one method's slot
            // mapping has to be made in both.
            object[] parameters = new object[qe.fja(45)];
            parameters[qe.fja(0)] = keyCode;
            parameters[qe.fja(1)] = examInstanceId;
            parameters[qe.fja(4)] = token;
            parameters[qe.fja(6)] = hash;
            parameters[qe.fja(9)] = clientAppName;
            // A null hashingConfigId is sent as a nil element here too, because serialization
            // follows the SOAP mapping of the method the name resolves to.
            parameters[qe.fja(10)] = hashingConfigId;
            parameters[qe.fja(11)] = challenge;
            parameters[qe.fja(8)] = challengeResponse;
            // Returns immediately; the outcome arrives later through the callback field, posted on
            // the context captured at this call.
            this.InvokeAsync(methodName, parameters, this.ValidateKeyCodeForSecureClientAdminConsoleOperationCompleted, userState);
        }

        private void OnValidateKeyCodeForSecureClientAdminConsoleOperationCompleted(object arg) {
            // Nothing is raised without subscribers, so errors from unobserved calls are lost.
            if ((this.validateKeyCodeForSecureClientAdminConsoleCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // The typed completed args carry the results array, any error, the cancel flag and
                // the caller's userState.
                this.validateKeyCodeForSecureClientAdminConsoleCompleted(this, new ValidateKeyCodeForSecureClientAdminConsoleCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://exams.example/secureassess/ValidateKeycode", RequestNamespace="http://exams.example/secureassess/", ResponseNamespace="http://exams.example/secureassess/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string ValidateKeycode(string keyCode, string hash, bool isPrecacheMode, EDeliveryEngine currentDeliveryEngine, string clientAppName, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] System.Nullable<int> hashingConfigId, string challenge, string challengeResponse) {
            // Takes a bool and an enum alongside the strings, so the boxed values in this array
            // are serialized according to their declared parameter types in the SOAP mapping.
            string methodName = qb.fiw(90435);
            object[] parameters = new object[qe.fja(45)];
            parameters[qe.fja(0)] = keyCode;
            parameters[qe.fja(1)] = hash;
            // The bool is boxed into the array and serialized as an XML boolean.
            parameters[qe.fja(4)] = isPrecacheMode;
            // XmlSerializer writes an enum by its XML member name rather than its numeric value.
            parameters[qe.fja(6)] = currentDeliveryEngine;
            parameters[qe.fja(9)] = clientAppName;
            parameters[qe.fja(10)] = hashingConfigId;
            parameters[qe.fja(11)] = challenge;
            parameters[qe.fja(8)] = challengeResponse;
            // Blocks until the reply or a fault arrives. Faults and transport errors propagate as
            // exceptions.
            object[] results = this.Invoke(methodName, parameters);
            // A nil return yields null, so a caller comparing the result must allow for a null
            // string.
            return ((string)(results[qe.fja(0)]));
        }
        
        /// <remarks/>
        public void ValidateKeycodeAsync(string keyCode, string hash, bool isPrecacheMode, EDeliveryEngine currentDeliveryEngine, string clientAppName, System.Nullable<int> hashingConfigId, string challenge, string challengeResponse) {
            // Short form that forwards a null userState to the full overload.
            this.ValidateKeycodeAsync(keyCode, hash, isPrecacheMode, currentDeliveryEngine, clientAppName, hashingConfigId, challenge, challengeResponse, null);
        }

        /// <summary>
        /// Mirrors the blocking ValidateKeycode argument for argument, so both must change together
        /// if the operation's signature changes.
        /// </summary>
        public void ValidateKeycodeAsync(string keyCode, string hash, bool isPrecacheMode, EDeliveryEngine currentDeliveryEngine, string clientAppName, System.Nullable<int> hashingConfigId, string challenge, string challengeResponse, object userState) {
            // The callback delegate is built on first use and reused afterwards.
            if ((this.ValidateKeycodeOperationCompleted == null)) {
                this.ValidateKeycodeOperationCompleted = new System.Threading.SendOrPostCallback(this.OnValidateKeycodeOperationCompleted);
            }
            string methodName = qb.fiw(90451);
            object[] parameters = new object[qe.fja(45)];
            parameters[qe.fja(0)] = keyCode;
            parameters[qe.fja(1)] = hash;
            parameters[qe.fja(4)] = isPrecacheMode;
            parameters[qe.fja(6)] = currentDeliveryEngine;
            parameters[qe.fja(9)] = clientAppName;
            parameters[qe.fja(10)] = hashingConfigId;
            parameters[qe.fja(11)] = challenge;
            parameters[qe.fja(8)] = challengeResponse;
            // The request runs in the background, and completion is posted back through the stored
            // callback with userState attached.
            this.InvokeAsync(methodName, parameters, this.ValidateKeycodeOperationCompleted, userState);
        }

        private void OnValidateKeycodeOperationCompleted(object arg) {
            // Without a subscriber the completion, including any fault, is discarded.
            if ((this.validateKeycodeCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.validateKeycodeCompleted(this, new ValidateKeycodeCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://exams.example/secureassess/ValidateKeycodeForHtml", RequestNamespace="http://exams.example/secureassess/", ResponseNamespace="http://exams.example/secureassess/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string ValidateKeycodeForHtml(string keyCode, string hash, bool isPrecacheMode, EDeliveryEngine currentDeliveryEngine, string clientAppName, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] System.Nullable<int> hashingConfigId, string challenge, string challengeResponse) {
            // Same eight-argument shape and slot layout as ValidateKeycode. Only the operation
            // name and the SOAPAction in the attribute differ.
            string methodName = qb.fiw(90403);
            object[] parameters = new object[qe.fja(45)];
            parameters[qe.fja(0)] = keyCode;
            parameters[qe.fja(1)] = hash;
            // isPrecacheMode and currentDeliveryEngine are serialized from their declared types,
            // just as in ValidateKeycode.
            parameters[qe.fja(4)] = isPrecacheMode;
            parameters[qe.fja(6)] = currentDeliveryEngine;
            parameters[qe.fja(9)] = clientAppName;
            parameters[qe.fja(10)] = hashingConfigId;
            parameters[qe.fja(11)] = challenge;
            parameters[qe.fja(8)] = challengeResponse;
            // A fault aborts with an exception; otherwise the returned string may be null when the
            // server sends nil.
            object[] results = this.Invoke(methodName, parameters);
            return ((string)(results[qe.fja(0)]));
        }
        
        /// <remarks/>
        public void ValidateKeycodeForHtmlAsync(string keyCode, string hash, bool isPrecacheMode, EDeliveryEngine currentDeliveryEngine, string clientAppName, System.Nullable<int> hashingConfigId, string challenge, string challengeResponse) {
            // Forwards null as userState, so this call cannot be singled out for CancelAsync.
            this.ValidateKeycodeForHtmlAsync(keyCode, hash, isPrecacheMode, currentDeliveryEngine, clientAppName, hashingConfigId, challenge, challengeResponse, null);
        }

        public void ValidateKeycodeForHtmlAsync(string keyCode, string hash, bool isPrecacheMode, EDeliveryEngine currentDeliveryEngine, string clientAppName, System.Nullable<int> hashingConfigId, string challenge, string challengeResponse, object userState) {
            // Lazily creates the callback delegate that the base class posts completion to.
            if ((this.ValidateKeycodeForHtmlOperationCompleted == null)) {
                this.ValidateKeycodeForHtmlOperationCompleted = new System.Threading.SendOrPostCallback(this.OnValidateKeycodeForHtmlOperationCompleted);
            }
            string methodName = qb.fiw(90378);
            object[] parameters = new object[qe.fja(45)];
            parameters[qe.fja(0)] = keyCode;
            parameters[qe.fja(1)] = hash;
            parameters[qe.fja(4)] = isPrecacheMode;
            parameters[qe.fja(6)] = currentDeliveryEngine;
            parameters[qe.fja(9)] = clientAppName;
            parameters[qe.fja(10)] = hashingConfigId;
            parameters[qe.fja(11)] = challenge;
            parameters[qe.fja(8)] = challengeResponse;
            // Non-blocking. The result, error or cancellation arrives in the completion event.
            this.InvokeAsync(methodName, parameters, this.ValidateKeycodeForHtmlOperationCompleted, userState);
        }

        private void OnValidateKeycodeForHtmlOperationCompleted(object arg) {
            // The completion is dropped when nobody subscribes.
            if ((this.validateKeycodeForHtmlCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.validateKeycodeForHtmlCompleted(this, new ValidateKeycodeForHtmlCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://exams.example/secureassess/ConfirmCandidateDetails", RequestNamespace="http://exams.example/secureassess/", ResponseNamespace="http://exams.example/secureassess/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string ConfirmCandidateDetails(string token, int examInstanceId, string keyCode, string hash, string clientInformation) {
            // Five string and int arguments go into a smaller array than the key code calls, sized
            // to this operation's parameter count.
            string methodName = qb.fiw(90389);
            object[] parameters = new object[qe.fja(10)];
            parameters[qe.fja(0)] = token;
            parameters[qe.fja(1)] = examInstanceId;
            parameters[qe.fja(4)] = keyCode;
            parameters[qe.fja(6)] = hash;
            // clientInformation travels as a plain string element; a null value is sent as
            // whatever the mapping gives a null string.
            parameters[qe.fja(9)] = clientInformation;
            object[] results = this.Invoke(methodName, parameters);
            // The cast yields null rather than throwing when the server returns nil.
            return ((string)(results[qe.fja(0)]));
        }
        
        /// <remarks/>
        public void ConfirmCandidateDetailsAsync(string token, int examInstanceId, string keyCode, string hash, string clientInformation) {
            // Uses a null userState, allowed for several pending calls but giving no way to tell
            // them apart.
            this.ConfirmCandidateDetailsAsync(token, examInstanceId, keyCode, hash, clientInformation, null);
        }

        public void ConfirmCandidateDetailsAsync(string token, int examInstanceId, string keyCode, string hash, string clientInformation, object userState) {
            // Creates the shared callback once; later calls reuse it.
            if ((this.ConfirmCandidateDetailsOperationCompleted == null)) {
                this.ConfirmCandidateDetailsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnConfirmCandidateDetailsOperationCompleted);
            }
            string methodName = qb.fiw(90365);
            object[] parameters = new object[qe.fja(10)];
            parameters[qe.fja(0)] = token;
            parameters[qe.fja(1)] = examInstanceId;
            parameters[qe.fja(4)] = keyCode;
            parameters[qe.fja(6)] = hash;
            parameters[qe.fja(9)] = clientInformation;
            // Starts the request and returns. The handler later wraps the base class's completion
            // args.
            this.InvokeAsync(methodName, parameters, this.ConfirmCandidateDetailsOperationCompleted, userState);
        }

        private void OnConfirmCandidateDetailsOperationCompleted(object arg) {
            // No subscriber means the outcome is ignored.
            if ((this.confirmCandidateDetailsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.confirmCandidateDetailsCompleted(this, new ConfirmCandidateDetailsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://exams.example/secureassess/ConfirmCandidateDetailsForHtml", RequestNamespace="http://exams.example/secureassess/", ResponseNamespace="http://exams.example/secureassess/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string ConfirmCandidateDetailsForHtml(string token, int examInstanceId, string keyCode, string hash, string clientInformation) {
            // Same five-argument layout as ConfirmCandidateDetails, differing only in the
            // operation it names.
            string methodName = qb.fiw(90309);
            object[] parameters = new object[qe.fja(10)];
            parameters[qe.fja(0)] = token;
            parameters[qe.fja(1)] = examInstanceId;
            parameters[qe.fja(4)] = keyCode;
            parameters[qe.fja(6)] = hash;
            parameters[qe.fja(9)] = clientInformation;
            object[] results = this.Invoke(methodName, parameters);
            // Returns the first result value cast to string, null on a nil reply.
            return ((string)(results[qe.fja(0)]));
        }
        
        /// <remarks/>
        public void ConfirmCandidateDetailsForHtmlAsync(string token, int examInstanceId, string keyCode, string hash, string clientInformation) {
            this.ConfirmCandidateDetailsForHtmlAsync(token, examInstanceId, keyCode, hash, clientInformation, null);
        }

        public void ConfirmCandidateDetailsForHtmlAsync(string token, int examInstanceId, string keyCode, string hash, string clientInformation, object userState) {
            // Builds this operation's completion callback on first use.
            if ((this.ConfirmCandidateDetailsForHtmlOperationCompleted == null)) {
                this.ConfirmCandidateDetailsForHtmlOperationCompleted = new System.Threading.SendOrPostCallback(this.OnConfirmCandidateDetailsForHtmlOperationCompleted);
            }
            string methodName = qb.fiw(90276);
            object[] parameters = new object[qe.fja(10)];
            parameters[qe.fja(0)] = token;
            parameters[qe.fja(1)] = examInstanceId;
            parameters[qe.fja(4)] = keyCode;
            parameters[qe.fja(6)] = hash;
            parameters[qe.fja(9)] = clientInformation;
            // Non-blocking call; completion is posted on the context captured here.
            this.InvokeAsync(methodName, parameters, this.ConfirmCandidateDetailsForHtmlOperationCompleted, userState);
        }

        private void OnConfirmCandidateDetailsForHtmlOperationCompleted(object arg) {
            // Completion is raised only when a handler is attached.
            if ((this.confirmCandidateDetailsForHtmlCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.confirmCandidateDetailsForHtmlCompleted(this, new ConfirmCandidateDetailsForHtmlCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://exams.example/secureassess/ConfirmCandidateDetailsForSecureClient", RequestNamespace="http://exams.example/secureassess/", ResponseNamespace="http://exams.example/secureassess/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string ConfirmCandidateDetailsForSecureClient(string token, int examInstanceId, string keyCode, string hash, string clientInformation, bool isPrecacheMode) {
            // Adds isPrecacheMode to the confirmation arguments, so this array holds six slots
            // instead of five.
            string methodName = qb.fiw(90247);
            object[] parameters = new object[qe.fja(11)];
            parameters[qe.fja(0)] = token;
            parameters[qe.fja(1)] = examInstanceId;
            parameters[qe.fja(4)] = keyCode;
            parameters[qe.fja(6)] = hash;
            parameters[qe.fja(9)] = clientInformation;
            // The bool is boxed into the extra slot, which must match its place last in the
            // signature.
            parameters[qe.fja(10)] = isPrecacheMode;
            object[] results = this.Invoke(methodName, parameters);
            // A fault surfaces as SoapException; a nil reply gives null.
            return ((string)(results[qe.fja(0)]));
        }
        
        /// <remarks/>
        public void ConfirmCandidateDetailsForSecureClientAsync(string token, int examInstanceId, string keyCode, string hash, string clientInformation, bool isPrecacheMode) {
            this.ConfirmCandidateDetailsForSecureClientAsync(token, examInstanceId, keyCode, hash, clientInformation, isPrecacheMode, null);
        }

        /// <summary>
        /// The full overload: userState identifies this call in the completion event and for
        /// CancelAsync.
        /// </summary>
        public void ConfirmCandidateDetailsForSecureClientAsync(string token, int examInstanceId, string keyCode, string hash, string clientInformation, bool isPrecacheMode, object userState) {
            // The callback delegate is created once and reused.
            if ((this.ConfirmCandidateDetailsForSecureClientOperationCompleted == null)) {
                this.ConfirmCandidateDetailsForSecureClientOperationCompleted = new System.Threading.SendOrPostCallback(this.OnConfirmCandidateDetailsForSecureClientOperationCompleted);
            }
            string methodName = qb.fiw(90238);
            object[] parameters = new object[qe.fja(11)];
            parameters[qe.fja(0)] = token;
            parameters[qe.fja(1)] = examInstanceId;
            parameters[qe.fja(4)] = keyCode;
            parameters[qe.fja(6)] = hash;
            parameters[qe.fja(9)] = clientInformation;
            parameters[qe.fja(10)] = isPrecacheMode;
            // Returns immediately and reports through the completion delegate later.
            this.InvokeAsync(methodName, parameters, this.ConfirmCandidateDetailsForSecureClientOperationCompleted, userState);
        }

        private void OnConfirmCandidateDetailsForSecureClientOperationCompleted(object arg) {
            // The outcome is discarded when no handler is attached.
            if ((this.confirmCandidateDetailsForSecureClientCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.confirmCandidateDetailsForSecureClientCompleted(this, new ConfirmCandidateDetailsForSecureClientCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://exams.example/secureassess/GetExamScriptForSecureClient", RequestNamespace="http://exams.example/secureassess/", ResponseNamespace="http://exams.example/secureassess/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetExamScriptForSecureClient(string token, int examInstanceId, string hash) {
            // Three-argument call: token, examInstanceId and hash go into a three-slot positional
            // array.
            string methodName = qb.fiw(90201);
            object[] parameters = new object[qe.fja(6)];
            parameters[qe.fja(0)] = token;
            parameters[qe.fja(1)] = examInstanceId;
            parameters[qe.fja(4)] = hash;
            object[] results = this.Invoke(methodName, parameters);
            // The returned string comes from the first result value and may be null.
            return ((string)(results[qe.fja(0)]));
        }
        
        /// <remarks/>
        public void GetExamScriptForSecureClientAsync(string token, int examInstanceId, string hash) {
            this.GetExamScriptForSecureClientAsync(token, examInstanceId, hash, null);
        }

        public void GetExamScriptForSecureClientAsync(string token, int examInstanceId, string hash, object userState) {
            // Lazily creates the callback for this operation.
            if ((this.GetExamScriptForSecureClientOperationCompleted == null)) {
                this.GetExamScriptForSecureClientOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetExamScriptForSecureClientOperationCompleted);
            }
            string methodName = qb.fiw(90170);
            object[] parameters = new object[qe.fja(6)];
            parameters[qe.fja(0)] = token;
            parameters[qe.fja(1)] = examInstanceId;
            parameters[qe.fja(4)] = hash;
            // InvokeAsync posts the outcome back through the stored callback.
            this.InvokeAsync(methodName, parameters, this.GetExamScriptForSecureClientOperationCompleted, userState);
        }

        private void OnGetExamScriptForSecureClientOperationCompleted(object arg) {
            // Nothing is raised without subscribers.
            if ((this.getExamScriptForSecureClientCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getExamScriptForSecureClientCompleted(this, new GetExamScriptForSecureClientCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://exams.example/secureassess/GetExamScriptForSecureClient_v2", RequestNamespace="http://exams.example/secureassess/", ResponseNamespace="http://exams.example/secureassess/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetExamScriptForSecureClient_v2(string token, int examInstanceId, string hash) {
            // Same arguments and array layout as GetExamScriptForSecureClient; the name and the
            // attribute select a separate operation.
            string methodName = qb.fiw(90143);
            object[] parameters = new object[qe.fja(6)];
            parameters[qe.fja(0)] = token;
            parameters[qe.fja(1)] = examInstanceId;
            parameters[qe.fja(4)] = hash;
            object[] results = this.Invoke(methodName, parameters);
            // Null when the server returns nil, as in the other calls.
            return ((string)(results[qe.fja(0)]));
        }
        
        /// <remarks/>
        public void GetExamScriptForSecureClient_v2Async(string token, int examInstanceId, string hash) {
            this.GetExamScriptForSecureClient_v2Async(token, examInstanceId, hash, null);
        }

        public void GetExamScriptForSecureClient_v2Async(string token, int examInstanceId, string hash, object userState) {
            // First use creates the callback; later calls reuse it.
            if ((this.GetExamScriptForSecureClient_v2OperationCompleted == null)) {
                this.GetExamScriptForSecureClient_v2OperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetExamScriptForSecureClient_v2OperationCompleted);
            }
            string methodName = qb.fiw(91135);
            object[] parameters = new object[qe.fja(6)];
            parameters[qe.fja(0)] = token;
            parameters[qe.fja(1)] = examInstanceId;
            parameters[qe.fja(4)] = hash;
            // Non-blocking; completion carries the results array and userState.
            this.InvokeAsync(methodName, parameters, this.GetExamScriptForSecureClient_v2OperationCompleted, userState);
        }

        private void OnGetExamScriptForSecureClient_v2OperationCompleted(object arg) {
            // Completion is dropped if no handler is attached.
            if ((this.getExamScriptForSecureClient_v2Completed != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getExamScriptForSecureClient_v2Completed(this, new GetExamScriptForSecureClient_v2CompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://exams.example/secureassess/GetExamScript", RequestNamespace="http://exams.example/secureassess/", ResponseNamespace="http://exams.example/secureassess/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetExamScript(string token, int examInstanceId, string hash) {
            // Blocking three-argument call that follows the same packing and result rules as the
            // other script calls.
            string methodName = qb.fiw(91103);
            object[] parameters = new object[qe.fja(6)];
            parameters[qe.fja(0)] = token;
            parameters[qe.fja(1)] = examInstanceId;
            parameters[qe.fja(4)] = hash;
            object[] results = this.Invoke(methodName, parameters);
            return ((string)(results[qe.fja(0)]));
        }
        
        /// <remarks/>
        public void GetExamScriptAsync(string token, int examInstanceId, string hash) {
            this.GetExamScriptAsync(token, examInstanceId, hash, null);
        }

        public void GetExamScriptAsync(string token, int examInstanceId, string hash, object userState) {
            // Builds the callback once for this operation.
            if ((this.GetExamScriptOperationCompleted == null)) {
                this.GetExamScriptOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetExamScriptOperationCompleted);
            }
            string methodName = qb.fiw(91089);
            object[] parameters = new object[qe.fja(6)];
            parameters[qe.fja(0)] = token;
            parameters[qe.fja(1)] = examInstanceId;
            parameters[qe.fja(4)] = hash;
            // Returns at once; the outcome comes back through the callback.
            this.InvokeAsync(methodName, parameters, this.GetExamScriptOperationCompleted, userState);
        }

        private void OnGetExamScriptOperationCompleted(object arg) {
            // Raises the completion only when subscribed.
            if ((this.getExamScriptCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getExamScriptCompleted(this, new GetExamScriptCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://exams.example/secureassess/GetResultForExamInstance", RequestNamespace="http://exams.example/secureassess/", ResponseNamespace="http://exams.example/secureassess/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetResultForExamInstance(string token, int examInstanceId, string hash) {
            // Same three-argument packing; the named operation decides what the returned string
            // holds.
            string methodName = qb.fiw(91043);
            object[] parameters = new object[qe.fja(6)];
            parameters[qe.fja(0)] = token;
            parameters[qe.fja(1)] = examInstanceId;
            parameters[qe.fja(4)] = hash;
            object[] results = this.Invoke(methodName, parameters);
            // A nil return from the server gives a null string.
            return ((string)(results[qe.fja(0)]));
        }
        
        /// <remarks/>
        public void GetResultForExamInstanceAsync(string token, int examInstanceId, string hash) {
            this.GetResultForExamInstanceAsync(token, examInstanceId, hash, null);
        }

        public void GetResultForExamInstanceAsync(string token, int examInstanceId, string hash, object userState) {
            // Creates this operation's callback on first use.
            if ((this.GetResultForExamInstanceOperationCompleted == null)) {
                this.GetResultForExamInstanceOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetResultForExamInstanceOperationCompleted);
            }
            string methodName = qb.fiw(91016);
            object[] parameters = new object[qe.fja(6)];
            parameters[qe.fja(0)] = token;
            parameters[qe.fja(1)] = examInstanceId;
            parameters[qe.fja(4)] = hash;
            // Non-blocking request; the result is delivered through the stored callback.
            this.InvokeAsync(methodName, parameters, this.GetResultForExamInstanceOperationCompleted, userState);
        }

        private void OnGetResultForExamInstanceOperationCompleted(object arg) {
            // No subscriber means the result and any error are ignored.
            if ((this.getResultForExamInstanceCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getResultForExamInstanceCompleted(this, new GetResultForExamInstanceCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://exams.example/secureassess/GetExamSummaryFeedbackResultForExamInstance", RequestNamespace="http://exams.example/secureassess/", ResponseNamespace="http://exams.example/secureassess/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetExamSummaryFeedbackResultForExamInstance(string token, int examInstanceId, string hash) {
            // Blocking three-argument call with the same packing, fault and null-result rules as
            // the calls above.
            string methodName = qb.fiw(91025);
            object[] parameters = new object[qe.fja(6)];
            parameters[qe.fja(0)] = token;
            parameters[qe.fja(1)] = examInstanceId;
            parameters[qe.fja(4)] = hash;
            object[] results = this.Invoke(methodName, parameters);
            return ((string)(results[qe.fja(0)]));
        }
        
        /// <remarks/>
        public void GetExamSummaryFeedbackResultForExamInstanceAsync(string token, int examInstanceId, string hash) {
            // Forwards a null userState to the full overload.
            this.GetExamSummaryFeedbackResultForExamInstanceAsync(token, examInstanceId, hash, null);
        }

        public void GetExamSummaryFeedbackResultForExamInstanceAsync(string token, int examInstanceId, string hash, object userState) {
            // The callback field is filled once and reused for later calls.
            if ((this.GetExamSummaryFeedbackResultForExamInstanceOperationCompleted == null)) {
                this.GetExamSummaryFeedbackResultForExamInstanceOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetExamSummaryFeedbackResultForExamInstanceOperationCompleted);
            }
            string methodName = qb.fiw(90949);
            object[] parameters = new object[qe.fja(6)];
            parameters[qe.fja(0)] = token;
            parameters[qe.fja(1)] = examInstanceId;
            parameters[qe.fja(4)] = hash;
            // Starts the request and returns. Completion is posted to the delegate stored in the
            // field checked above, on the context captured at this call.
            this.InvokeAsync(methodName, parameters, this.GetExamSummaryFeedbackResultForExamInstanceOperationCompleted, userState);
        }
    }
}

#pragma warning restore 1591
