/*
 * Client-side SOAP proxy calls for a remote assessment service that send session, credential,
 * token and language requests and hand back the string each operation returns. Every operation has
 * a blocking form, which calls Invoke and reads the first result, and an event-based form, which
 * calls InvokeAsync with a lazily created SendOrPostCallback. That callback wraps the raw
 * InvokeCompletedEventArgs in an operation-specific args object and passes it to the delegate held
 * in one of the fields bbr to bbw. The four public events declared here keep their handlers in
 * fields bea to bed, and update them with a lock-free compare-and-swap loop instead of a lock.
 */
namespace SecureClientCore.AssessmentService {
    using System;
    using System.ComponentModel;
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    
    
    public partial class AssessmentService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <remarks/>
        public event CheckExamsStateCompletedEventHandler CheckExamsStateCompleted {
            // Lock-free subscribe: repeat until no other thread has changed the field between
            // reading it and writing the combined list.
            add {
                // Snapshot of the current invocation list; it may be null when nobody is
                // subscribed yet.
                CheckExamsStateCompletedEventHandler current = this.bea;
                CheckExamsStateCompletedEventHandler previous;
                do {
                    previous = current;
                    // Delegate.Combine builds a new immutable list and leaves the snapshot
                    // untouched, so a failed swap loses nothing. With a null snapshot the result
                    // is just value.
                    CheckExamsStateCompletedEventHandler combined = ((CheckExamsStateCompletedEventHandler)(System.Delegate.Combine(previous, value)));
                    // CompareExchange stores combined only if bea still equals previous, and
                    // always returns what bea held. If another thread subscribed in between,
                    // current differs from previous and the loop retries with the fresh list.
                    current = System.Threading.Interlocked.CompareExchange(ref this.bea, combined, previous);
                } while (((object)(current) != (object)(previous)));
            }
            // Lock-free unsubscribe using the same retry loop as add.
            remove {
                CheckExamsStateCompletedEventHandler current = this.bea;
                CheckExamsStateCompletedEventHandler previous;
                do {
                    previous = current;
                    // Delegate.Remove drops the last occurrence of value. If value is not
                    // subscribed, the list comes back unchanged and the swap still succeeds.
                    // Removing the only handler yields null.
                    CheckExamsStateCompletedEventHandler reduced = ((CheckExamsStateCompletedEventHandler)(System.Delegate.Remove(previous, value)));
                    current = System.Threading.Interlocked.CompareExchange(ref this.bea, reduced, previous);
                } while (((object)(current) != (object)(previous)));
            }
        }
        
        /// <remarks/>
        public event GetExamItemsExtraInfoForSecureClientCompletedEventHandler GetExamItemsExtraInfoForSecureClientCompleted {
            // Same compare-and-swap subscribe as the event above, here on field beb.
            add {
                GetExamItemsExtraInfoForSecureClientCompletedEventHandler current = this.beb;
                GetExamItemsExtraInfoForSecureClientCompletedEventHandler previous;
                do {
                    previous = current;
                    GetExamItemsExtraInfoForSecureClientCompletedEventHandler combined = ((GetExamItemsExtraInfoForSecureClientCompletedEventHandler)(System.Delegate.Combine(previous, value)));
                    current = System.Threading.Interlocked.CompareExchange(ref this.beb, combined, previous);
                } while (((object)(current) != (object)(previous)));
            }
            // Unsubscribe counterpart for beb; it retries whenever another thread altered the list
            // mid-update.
            remove {
                GetExamItemsExtraInfoForSecureClientCompletedEventHandler current = this.beb;
                GetExamItemsExtraInfoForSecureClientCompletedEventHandler previous;
                do {
                    previous = current;
                    GetExamItemsExtraInfoForSecureClientCompletedEventHandler reduced = ((GetExamItemsExtraInfoForSecureClientCompletedEventHandler)(System.Delegate.Remove(previous, value)));
                    current = System.Threading.Interlocked.CompareExchange(ref this.beb, reduced, previous);
                } while (((object)(current) != (object)(previous)));
            }
        }
        
        /// <remarks/>
        public event GetAvailableLanguagesCompletedEventHandler GetAvailableLanguagesCompleted {
            // Subscribe loop for field bec, following the same combine-then-swap steps.
            add {
                GetAvailableLanguagesCompletedEventHandler current = this.bec;
                GetAvailableLanguagesCompletedEventHandler previous;
                do {
                    previous = current;
                    GetAvailableLanguagesCompletedEventHandler combined = ((GetAvailableLanguagesCompletedEventHandler)(System.Delegate.Combine(previous, value)));
                    current = System.Threading.Interlocked.CompareExchange(ref this.bec, combined, previous);
                } while (((object)(current) != (object)(previous)));
            }
            // Unsubscribe loop for field bec.
            remove {
                GetAvailableLanguagesCompletedEventHandler current = this.bec;
                GetAvailableLanguagesCompletedEventHandler previous;
                do {
                    previous = current;
                    GetAvailableLanguagesCompletedEventHandler reduced = ((GetAvailableLanguagesCompletedEventHandler)(System.Delegate.Remove(previous, value)));
                    current = System.Threading.Interlocked.CompareExchange(ref this.bec, reduced, previous);
                } while (((object)(current) != (object)(previous)));
            }
        }
        
        /// <remarks/>
        public event GetNextItemCompletedEventHandler GetNextItemCompleted {
            // Subscribe loop for field bed.
            add {
                GetNextItemCompletedEventHandler current = this.bed;
                GetNextItemCompletedEventHandler previous;
                do {
                    previous = current;
                    GetNextItemCompletedEventHandler combined = ((GetNextItemCompletedEventHandler)(System.Delegate.Combine(previous, value)));
                    current = System.Threading.Interlocked.CompareExchange(ref this.bed, combined, previous);
                } while (((object)(current) != (object)(previous)));
            }
            // Unsubscribe loop for field bed. As with the others, an unknown handler leaves the
            // list as it was.
            remove {
                GetNextItemCompletedEventHandler current = this.bed;
                GetNextItemCompletedEventHandler previous;
                do {
                    previous = current;
                    GetNextItemCompletedEventHandler reduced = ((GetNextItemCompletedEventHandler)(System.Delegate.Remove(previous, value)));
                    current = System.Threading.Interlocked.CompareExchange(ref this.bed, reduced, previous);
                } while (((object)(current) != (object)(previous)));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://assessment-vendor.example/secureassess/GetTokenFromSession", RequestNamespace="http://assessment-vendor.example/secureassess/", ResponseNamespace="http://assessment-vendor.example/secureassess/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetTokenFromSession() {
            // The operation takes no parameters, so an empty array is sent. Invoke blocks until
            // the response arrives and throws a SoapException if the server returns a SOAP fault.
            // results[0] is the single return value, cast to string.
            object[] results = this.Invoke("GetTokenFromSession", new object[0]);
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public void GetTokenFromSessionAsync() {
            // Passes a null userState, so callers who need no correlation object can use the
            // shorter overload.
            this.GetTokenFromSessionAsync(null);
        }
        
        /// <remarks/>
        public void GetTokenFromSessionAsync(object userState) {
            // The callback delegate is built on the first async call and reused for every later
            // one.
            if ((this.GetTokenFromSessionOperationCompleted == null)) {
                this.GetTokenFromSessionOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetTokenFromSessionOperationCompleted);
            }
            // InvokeAsync returns at once. The completion callback is later posted through the
            // synchronization context that was current when this call started, which on a UI
            // thread means the UI thread.
            this.InvokeAsync("GetTokenFromSession", new object[0], this.GetTokenFromSessionOperationCompleted, userState);
        }
        
        /// <summary>
        /// Runs when the async call finishes, whether it succeeds, faults or is cancelled. arg is
        /// the framework's InvokeCompletedEventArgs.
        /// </summary>
        private void OnGetTokenFromSessionOperationCompleted(object arg) {
            // If no delegate is stored in bbr, the result and any error are discarded without
            // notice.
            if ((this.bbr != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Copies Results, Error, Cancelled and UserState across, so a handler can tell
                // failure from success and match the reply to its own userState.
                this.bbr(this, new GetTokenFromSessionCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://assessment-vendor.example/secureassess/ValidateUser", RequestNamespace="http://assessment-vendor.example/secureassess/", ResponseNamespace="http://assessment-vendor.example/secureassess/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string ValidateUser(string username, string password) {
            // username and password are sent as wrapped parameters in that order; the order must
            // match the service's message definition.
            object[] results = this.Invoke("ValidateUser", new object[] {
                        username,
                        password});
            // The server's reply comes back as one string, cast from the first result slot.
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public void ValidateUserAsync(string username, string password) {
            this.ValidateUserAsync(username, password, null);
        }
        
        /// <remarks/>
        public void ValidateUserAsync(string username, string password, object userState) {
            // Created once and reused, exactly like the callback for GetTokenFromSession.
            if ((this.ValidateUserOperationCompleted == null)) {
                this.ValidateUserOperationCompleted = new System.Threading.SendOrPostCallback(this.OnValidateUserOperationCompleted);
            }
            // Sends the same two-element parameter array as the blocking ValidateUser, but
            // asynchronously.
            this.InvokeAsync("ValidateUser", new object[] {
                        username,
                        password}, this.ValidateUserOperationCompleted, userState);
        }
        
        /// <summary>
        /// Delivers the ValidateUser outcome to the delegate in bbs. With no delegate there,
        /// nothing is raised.
        /// </summary>
        private void OnValidateUserOperationCompleted(object arg) {
            if ((this.bbs != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.bbs(this, new ValidateUserCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://assessment-vendor.example/secureassess/GetAllPermissionsForToken", RequestNamespace="http://assessment-vendor.example/secureassess/", ResponseNamespace="http://assessment-vendor.example/secureassess/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetAllPermissionsForToken(string token) {
            // The token string is the sole wrapped parameter, and the reply is one string read
            // from results[0].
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
            // The callback is built on the first async call and reused for later calls.
            if ((this.GetAllPermissionsForTokenOperationCompleted == null)) {
                this.GetAllPermissionsForTokenOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetAllPermissionsForTokenOperationCompleted);
            }
            this.InvokeAsync("GetAllPermissionsForToken", new object[] {
                        token}, this.GetAllPermissionsForTokenOperationCompleted, userState);
        }
        
        /// <summary>
        /// Forwards the completion to the delegate in bbt, if one is set.
        /// </summary>
        private void OnGetAllPermissionsForTokenOperationCompleted(object arg) {
            if ((this.bbt != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.bbt(this, new GetAllPermissionsForTokenCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://assessment-vendor.example/secureassess/DestroyToken", RequestNamespace="http://assessment-vendor.example/secureassess/", ResponseNamespace="http://assessment-vendor.example/secureassess/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string DestroyToken(string token) {
            // Sends the token for this operation and returns the server's string reply; a SOAP
            // fault surfaces as an exception from Invoke.
            object[] results = this.Invoke("DestroyToken", new object[] {
                        token});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public void DestroyTokenAsync(string token) {
            this.DestroyTokenAsync(token, null);
        }
        
        /// <remarks/>
        public void DestroyTokenAsync(string token, object userState) {
            // Lazily builds the completion callback, then reuses it.
            if ((this.DestroyTokenOperationCompleted == null)) {
                this.DestroyTokenOperationCompleted = new System.Threading.SendOrPostCallback(this.OnDestroyTokenOperationCompleted);
            }
            this.InvokeAsync("DestroyToken", new object[] {
                        token}, this.DestroyTokenOperationCompleted, userState);
        }
        
        /// <summary>
        /// Wraps the outcome in DestroyTokenCompletedEventArgs for the delegate in bbu. With no
        /// delegate, the reply is dropped.
        /// </summary>
        private void OnDestroyTokenOperationCompleted(object arg) {
            if ((this.bbu != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.bbu(this, new DestroyTokenCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://assessment-vendor.example/secureassess/GetUserDetail", RequestNamespace="http://assessment-vendor.example/secureassess/", ResponseNamespace="http://assessment-vendor.example/secureassess/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetUserDetail(string token) {
            // Same request shape as GetAllPermissionsForToken: one token in, one string out.
            object[] results = this.Invoke("GetUserDetail", new object[] {
                        token});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public void GetUserDetailAsync(string token) {
            this.GetUserDetailAsync(token, null);
        }
        
        /// <remarks/>
        public void GetUserDetailAsync(string token, object userState) {
            // The callback is built on the first async call and reused afterwards.
            if ((this.GetUserDetailOperationCompleted == null)) {
                this.GetUserDetailOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetUserDetailOperationCompleted);
            }
            this.InvokeAsync("GetUserDetail", new object[] {
                        token}, this.GetUserDetailOperationCompleted, userState);
        }
        
        /// <summary>
        /// Forwards the completion to the delegate in bbv, if one is set.
        /// </summary>
        private void OnGetUserDetailOperationCompleted(object arg) {
            if ((this.bbv != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.bbv(this, new GetUserDetailCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://assessment-vendor.example/secureassess/InitialiseAliasTerms", RequestNamespace="http://assessment-vendor.example/secureassess/", ResponseNamespace="http://assessment-vendor.example/secureassess/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string InitialiseAliasTerms(string languageCode) {
            // Sends languageCode as the only parameter and returns the first result as a string.
            object[] results = this.Invoke("InitialiseAliasTerms", new object[] {
                        languageCode});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public void InitialiseAliasTermsAsync(string languageCode) {
            this.InitialiseAliasTermsAsync(languageCode, null);
        }
        
        /// <remarks/>
        public void InitialiseAliasTermsAsync(string languageCode, object userState) {
            // The callback is built once, on the first async call.
            if ((this.InitialiseAliasTermsOperationCompleted == null)) {
                this.InitialiseAliasTermsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnInitialiseAliasTermsOperationCompleted);
            }
            // Non-blocking form; the result arrives later through
            // OnInitialiseAliasTermsOperationCompleted.
            this.InvokeAsync("InitialiseAliasTerms", new object[] {
                        languageCode}, this.InitialiseAliasTermsOperationCompleted, userState);
        }
        
        /// <summary>
        /// Last completion handler; the outcome goes to the delegate in bbw only when one is
        /// present.
        /// </summary>
        private void OnInitialiseAliasTermsOperationCompleted(object arg) {
            if ((this.bbw != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.bbw(this, new InitialiseAliasTermsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
    }
}
