/*
 * Client-side SOAP proxy calls for session tokens, user validation, permissions, user details and
 * alias-term setup on a remote assessment web service. Each operation follows one pattern. A
 * blocking method sends the request through the base class's Invoke and casts the first result to
 * string. A pair of Async overloads start the same request through InvokeAsync with a completion
 * callback that is created once and then reused. A private On...OperationCompleted handler unpacks
 * the generic InvokeCompletedEventArgs into operation-specific event args and raises the matching
 * Completed event. The Async overloads and their handlers share those per-operation callback
 * fields and events.
 */
namespace SecureClientCore.AssessmentService
{
    #pragma warning disable 1591

    public partial class AssessmentService : global::System.Web.Services.Protocols.SoapHttpClientProtocol
    {
        /// <remarks/>
        public event CheckExamsStateCompletedEventHandler CheckExamsStateCompleted;
        
        /// <remarks/>
        public event GetExamItemsExtraInfoForSecureClientCompletedEventHandler GetExamItemsExtraInfoForSecureClientCompleted;
        
        /// <remarks/>
        public event GetAvailableLanguagesCompletedEventHandler GetAvailableLanguagesCompleted;
        
        /// <remarks/>
        public event GetNextItemCompletedEventHandler GetNextItemCompleted;
        
        /// <remarks/>
        [global::System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://assessment-vendor.example/secureassess/GetTokenFromSession", RequestNamespace = "http://assessment-vendor.example/secureassess/", ResponseNamespace = "http://assessment-vendor.example/secureassess/", Use = global::System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = global::System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetTokenFromSession()
        {
            // An empty argument array makes the request body an empty wrapper element, since this
            // operation takes no parameters; the call blocks until the response arrives or the
            // base class throws on a SOAP fault or transport error.
            object[] results = this.Invoke("GetTokenFromSession", new object[0]);
            // Invoke returns the method's return value at index 0, followed by any out parameters,
            // so index 0 is the string result here.
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public void GetTokenFromSessionAsync()
        {
            // Passing null as userState means the completion event cannot be told apart from other
            // pending calls of the same operation, nor cancelled individually through CancelAsync.
            this.GetTokenFromSessionAsync(null);
        }
        
        /// <remarks/>
        public void GetTokenFromSessionAsync(object userState)
        {
            // The callback is built on first use and kept in the field, so later calls reuse the
            // same delegate instead of allocating a new one each time.
            if ((this.GetTokenFromSessionOperationCompleted == null))
            {
                this.GetTokenFromSessionOperationCompleted = new global::System.Threading.SendOrPostCallback(this.OnGetTokenFromSessionOperationCompleted);
            }
            // Returns at once; when the response is ready the base class runs the callback through
            // the synchronization context captured at this call, so UI-thread callers get the
            // event on the UI thread.
            this.InvokeAsync("GetTokenFromSession", new object[0], this.GetTokenFromSessionOperationCompleted, userState);
        }
        
        /// <summary>
        /// Runs after every asynchronous GetTokenFromSession call finishes, whether it succeeded,
        /// failed or was cancelled.
        /// </summary>
        private void OnGetTokenFromSessionOperationCompleted(object arg)
        {
            // With no subscriber the outcome, including any error, is dropped without notice.
            if ((this.GetTokenFromSessionCompleted != null))
            {
                global::System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((global::System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Results, Error, Cancelled and UserState are passed through unchanged, so
                // handlers must check Error and Cancelled before using the result.
                this.GetTokenFromSessionCompleted(this, new GetTokenFromSessionCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [global::System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://assessment-vendor.example/secureassess/ValidateUser", RequestNamespace = "http://assessment-vendor.example/secureassess/", ResponseNamespace = "http://assessment-vendor.example/secureassess/", Use = global::System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = global::System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string ValidateUser(string username, string password)
        {
            // The order of this array must match the parameter order of the wrapped request;
            // swapping the two entries would send the password as the username.
            object[] results = this.Invoke("ValidateUser", new object[] {
                        username,
                        password});
            // The service replies with a plain string, and any meaning it carries is left for the
            // caller to interpret.
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public void ValidateUserAsync(string username, string password)
        {
            // Delegates with a null userState, as the other single-argument Async overloads do.
            this.ValidateUserAsync(username, password, null);
        }
        
        /// <remarks/>
        public void ValidateUserAsync(string username, string password, object userState)
        {
            if ((this.ValidateUserOperationCompleted == null))
            {
                this.ValidateUserOperationCompleted = new global::System.Threading.SendOrPostCallback(this.OnValidateUserOperationCompleted);
            }
            // The credentials are captured in the argument array now, so later changes to the
            // caller's variables do not affect the request in flight.
            this.InvokeAsync("ValidateUser", new object[] {
                        username,
                        password}, this.ValidateUserOperationCompleted, userState);
        }
        
        private void OnValidateUserOperationCompleted(object arg)
        {
            if ((this.ValidateUserCompleted != null))
            {
                global::System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((global::System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // The caller's userState comes back here, so one handler can match results to the
                // ValidateUser call that started them.
                this.ValidateUserCompleted(this, new ValidateUserCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [global::System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://assessment-vendor.example/secureassess/GetAllPermissionsForToken", RequestNamespace = "http://assessment-vendor.example/secureassess/", ResponseNamespace = "http://assessment-vendor.example/secureassess/", Use = global::System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = global::System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetAllPermissionsForToken(string token)
        {
            // The token is sent as the single child element of the wrapped request, and the
            // permissions come back as one string.
            object[] results = this.Invoke("GetAllPermissionsForToken", new object[] {
                        token});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public void GetAllPermissionsForTokenAsync(string token)
        {
            this.GetAllPermissionsForTokenAsync(token, null);
        }
        
        /// <remarks/>
        public void GetAllPermissionsForTokenAsync(string token, object userState)
        {
            // The same lazy callback setup as the other operations, kept in this operation's own
            // field so completions from different operations do not cross.
            if ((this.GetAllPermissionsForTokenOperationCompleted == null))
            {
                this.GetAllPermissionsForTokenOperationCompleted = new global::System.Threading.SendOrPostCallback(this.OnGetAllPermissionsForTokenOperationCompleted);
            }
            this.InvokeAsync("GetAllPermissionsForToken", new object[] {
                        token}, this.GetAllPermissionsForTokenOperationCompleted, userState);
        }
        
        /// <summary>
        /// Converts the base class's generic completion data into the typed args expected by
        /// GetAllPermissionsForTokenCompleted subscribers.
        /// </summary>
        private void OnGetAllPermissionsForTokenOperationCompleted(object arg)
        {
            if ((this.GetAllPermissionsForTokenCompleted != null))
            {
                global::System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((global::System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetAllPermissionsForTokenCompleted(this, new GetAllPermissionsForTokenCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [global::System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://assessment-vendor.example/secureassess/DestroyToken", RequestNamespace = "http://assessment-vendor.example/secureassess/", ResponseNamespace = "http://assessment-vendor.example/secureassess/", Use = global::System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = global::System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]

        public string DestroyToken(string token)
        {
            // Blocking request for the DestroyToken operation, returning the service's string
            // reply without checking it.
            object[] results = this.Invoke("DestroyToken", new object[] {
                        token});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public void DestroyTokenAsync(string token)
        {
            this.DestroyTokenAsync(token, null);
        }
        /// <summary>
        /// Overload that carries a caller-supplied userState, which is handed back in
        /// DestroyTokenCompletedEventArgs when the request ends.
        /// </summary>
        public void DestroyTokenAsync(string token, object userState)
        {
            if ((this.DestroyTokenOperationCompleted == null))
            {
                this.DestroyTokenOperationCompleted = new global::System.Threading.SendOrPostCallback(this.OnDestroyTokenOperationCompleted);
            }
            // The SOAP action named here must match the one in the method's SoapDocumentMethod
            // attribute; otherwise the async and blocking paths would call different server
            // operations.
            this.InvokeAsync("DestroyToken", new object[] {
                        token}, this.DestroyTokenOperationCompleted, userState);
        }
        /// <summary>
        /// Raises DestroyTokenCompleted only if a handler is attached at completion time; handlers
        /// attached after that miss this result.
        /// </summary>
        private void OnDestroyTokenOperationCompleted(object arg)
        {
            if ((this.DestroyTokenCompleted != null))
            {
                global::System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((global::System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.DestroyTokenCompleted(this, new DestroyTokenCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [global::System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://assessment-vendor.example/secureassess/GetUserDetail", RequestNamespace = "http://assessment-vendor.example/secureassess/", ResponseNamespace = "http://assessment-vendor.example/secureassess/", Use = global::System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = global::System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetUserDetail(string token)
        {
            // Sends the token and blocks until the service returns the user detail as a single
            // string.
            object[] results = this.Invoke("GetUserDetail", new object[] {
                        token});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public void GetUserDetailAsync(string token)
        {
            this.GetUserDetailAsync(token, null);
        }
       
        /// <remarks/>
        public void GetUserDetailAsync(string token, object userState)
        {
            // The field check keeps one SendOrPostCallback per operation for the life of this
            // proxy instance.
            if ((this.GetUserDetailOperationCompleted == null))
            {
                this.GetUserDetailOperationCompleted = new global::System.Threading.SendOrPostCallback(this.OnGetUserDetailOperationCompleted);
            }
            this.InvokeAsync("GetUserDetail", new object[] {
                        token}, this.GetUserDetailOperationCompleted, userState);
        }
        
        private void OnGetUserDetailOperationCompleted(object arg)
        {
            if ((this.GetUserDetailCompleted != null))
            {
                global::System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((global::System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // The typed args wrap the raw results array, and the string value sits at index 0
                // as in the blocking call.
                this.GetUserDetailCompleted(this, new GetUserDetailCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
  
        /// <remarks/>
        [global::System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://assessment-vendor.example/secureassess/InitialiseAliasTerms", RequestNamespace = "http://assessment-vendor.example/secureassess/", ResponseNamespace = "http://assessment-vendor.example/secureassess/", Use = global::System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = global::System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string InitialiseAliasTerms(string languageCode)
        {
            // The language code is sent as given, with no local validation, and the service's
            // reply string is returned directly.
            object[] results = this.Invoke("InitialiseAliasTerms", new object[] {
                        languageCode});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public void InitialiseAliasTermsAsync(string languageCode)
        {
            this.InitialiseAliasTermsAsync(languageCode, null);
        }
        
        /// <remarks/>
        public void InitialiseAliasTermsAsync(string languageCode, object userState)
        {
            // Builds the completion callback for InitialiseAliasTerms on first use so the event
            // handler below is reached for each async call.
            if ((this.InitialiseAliasTermsOperationCompleted == null))
            {
                this.InitialiseAliasTermsOperationCompleted = new global::System.Threading.SendOrPostCallback(this.OnInitialiseAliasTermsOperationCompleted);
            }
            this.InvokeAsync("InitialiseAliasTerms", new object[] {
                        languageCode}, this.InitialiseAliasTermsOperationCompleted, userState);
        }
        
        private void OnInitialiseAliasTermsOperationCompleted(object arg)
        {
            if ((this.InitialiseAliasTermsCompleted != null))
            {
                global::System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((global::System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // The last step of the async path: the generic completion data is rewrapped and
                // InitialiseAliasTermsCompleted is raised with this proxy as the sender.
                this.InitialiseAliasTermsCompleted(this, new InitialiseAliasTermsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
    }
        
    #pragma warning restore 1591
}
