namespace SecureClientCore.Properties {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    ///   (its strings are in Resources.resx beside it).
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Resources() {
        }
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("SecureClientCore.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string AssessmentCanContinueInOfflineMode {
            get {
                return ResourceManager.GetString("AssessmentCanContinueInOfflineMode", resourceCulture);
            }
        }
        
        internal static string ClientKeycodeFileChanged {
            get {
                return ResourceManager.GetString("ClientKeycodeFileChanged", resourceCulture);
            }
        }
        
        internal static string ClientNoDeferredService {
            get {
                return ResourceManager.GetString("ClientNoDeferredService", resourceCulture);
            }
        }
        
        internal static string DefaultErrorsXml {
            get {
                return ResourceManager.GetString("DefaultErrorsXml", resourceCulture);
            }
        }
        
        internal static string DestroyTokenSuccessful {
            get {
                return ResourceManager.GetString("DestroyTokenSuccessful", resourceCulture);
            }
        }
        
        internal static string InLockoutPleaseWait {
            get {
                return ResourceManager.GetString("InLockoutPleaseWait", resourceCulture);
            }
        }
        
        internal static string LockdownMode {
            get {
                return ResourceManager.GetString("LockdownMode", resourceCulture);
            }
        }
        
        internal static string SickbayMode {
            get {
                return ResourceManager.GetString("SickbayMode", resourceCulture);
            }
        }
        
        internal static string TheServerWasNotAbleToConfirmTheCandidateOnlineDueToConnectionError {
            get {
                return ResourceManager.GetString("TheServerWasNotAbleToConfirmTheCandidateOnlineDueToConnectionError", resourceCulture);
            }
        }
        
        internal static string TotalNumberOfAttemptsUploaded {
            get {
                return ResourceManager.GetString("TotalNumberOfAttemptsUploaded", resourceCulture);
            }
        }
    }
}
