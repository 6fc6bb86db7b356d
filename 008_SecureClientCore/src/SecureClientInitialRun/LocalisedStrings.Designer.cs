namespace SecureClientInitialRun {
    using System;
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class LocalisedStrings {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal LocalisedStrings() {
        }
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if ((resourceMan == null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("SecureClientInitialRun.LocalisedStrings", typeof(LocalisedStrings).Assembly);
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
        
        /// <summary>
        ///   Looks up the launch argument that skips the updater.
        /// </summary>
        internal static string LaunchArg_RunUpdater {
            get {
                return ResourceManager.GetString("LaunchArg_RunUpdater", resourceCulture);
            }
        }
        
        internal static string LaunchArg_RunWebClient {
            get {
                return ResourceManager.GetString("LaunchArg_RunWebClient", resourceCulture);
            }
        }
        
        internal static string LaunchArg_SetProxy {
            get {
                return ResourceManager.GetString("LaunchArg_SetProxy", resourceCulture);
            }
        }
        
        internal static string LaunchArg_IsRestartAfterFinish {
            get {
                return ResourceManager.GetString("LaunchArg_IsRestartAfterFinish", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up the launch argument that carries the language (it takes a value).
        /// </summary>
        internal static string LaunchArg_Language {
            get {
                return ResourceManager.GetString("LaunchArg_Language", resourceCulture);
            }
        }
    }
}
