namespace ZALNOLIA.Surpass.SecureClient.Properties
{
    /// <summary>
    /// The program's application settings (applicationSettings section
    /// "ZALNOLIA.Surpass.SecureClient.Properties.Settings" of the program's config file; the defaults
    /// below apply where the config file has none).
    /// </summary>
    internal sealed class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        private static readonly Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default => defaultInstance;

        /// <summary>The custom client file beside the program (suffix, URL and name of a custom client).</summary>
        [global::System.Configuration.ApplicationScopedSetting]
        [global::System.Configuration.DefaultSettingValue("CustomClient.json")]
        public string CUSTOM_CLIENT_FILENAME => (string)this[nameof(CUSTOM_CLIENT_FILENAME)];

        /// <summary>The local delivery page of the legacy (local) exam form, below the program folder.</summary>
        [global::System.Configuration.ApplicationScopedSetting]
        [global::System.Configuration.DefaultSettingValue("ClientApp/delivery/index.html")]
        public string assessmentDeliveryPath => (string)this[nameof(assessmentDeliveryPath)];

        /// <summary>The delivery page of the web form, below the server root (and below the program folder offline).</summary>
        [global::System.Configuration.ApplicationScopedSetting]
        [global::System.Configuration.DefaultSettingValue("ClientApp/delivery/index.html")]
        public string assessmentDeliveryPathForWeb => (string)this[nameof(assessmentDeliveryPathForWeb)];

        /// <summary>The HTML delivery folder, below clientAppFolder.</summary>
        [global::System.Configuration.ApplicationScopedSetting]
        [global::System.Configuration.DefaultSettingValue("delivery")]
        public string assessmentDeliveryPathForHtml => (string)this[nameof(assessmentDeliveryPathForHtml)];

        /// <summary>The folder of the client's local pages, below the program folder.</summary>
        [global::System.Configuration.ApplicationScopedSetting]
        [global::System.Configuration.DefaultSettingValue("ClientApp/")]
        public string clientAppFolder => (string)this[nameof(clientAppFolder)];

        /// <summary>The admin console's folder, below clientAppFolder.</summary>
        [global::System.Configuration.ApplicationScopedSetting]
        [global::System.Configuration.DefaultSettingValue("adminconsole")]
        public string adminConsolePath => (string)this[nameof(adminConsolePath)];

        /// <summary>Put before an organisation code, the keycode the CMS look-up finds the organisation's server by (it drops a keycode's first six characters).</summary>
        [global::System.Configuration.ApplicationScopedSetting]
        [global::System.Configuration.DefaultSettingValue("xxxxxx")]
        public string cmsServer => (string)this[nameof(cmsServer)];

        /// <summary>The endpoint failed deliveries are uploaded to, below the SecureAssess address.</summary>
        [global::System.Configuration.ApplicationScopedSetting]
        [global::System.Configuration.DefaultSettingValue("FailedDeliveryUpload.ashx")]
        public string failedDeliveryUploadEndpoint => (string)this[nameof(failedDeliveryUploadEndpoint)];
    }
}
