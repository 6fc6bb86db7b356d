namespace SecureClientCore.Utility
{
    public partial class CLocalXMLCacheHelper
    {
        /// <summary>
        /// The local client cache: &lt;Clients&gt;&lt;Client keycodeprefix="..." name="..." isdeferred="..."
        /// deferredversion="..."&gt;&lt;Url&gt;...&lt;/Url&gt;&lt;HubDeliveryURL&gt;...&lt;/HubDeliveryURL&gt;&lt;/Client&gt;&lt;/Clients&gt;
        /// (the names CKeycodeCmsLookup reads).
        /// </summary>
        private static class Tags
        {
            public const string XPATH_CLIENT_LOCATION = "//Client[@keycodeprefix='";
            public const string CLIENT_LOCATION_END_TAG = "']";
            public const string XPATH_BASE_CLIENT = "//Client";
            public const string XPATH_BASE_LOCATIONS = "//Clients";
            public const string CLIENT_LOCATION_ID = "keycodeprefix";
            public const string CLIENT_LOCATION_NAME = "name";
            public const string CLIENT_LOCATION_ISDEFERRED = "isdeferred";
            public const string CLIENT_LOCATION_DEFERREDVERSION = "deferredversion";
            public const string DELIVERY_LOCATION = "HubDeliveryURL";
        }

        private static class SecureClientCoreResources
        {
            public const string ClientCacheNodeNotFound = "The client is not in the local cache: writing its details to the local cache";
        }

        private static class Resources
        {
            public static class SecureClientCore
            {
                public const string LocalLocationUpdateSuffixFormat = "Update local cache for client suffix: '{0}'";
                public const string LocalLocationNameFormat = "Update local cache for client '{0}'";
                public const string LocalLocationIsDeferredFormat = "Update local cache for client deferred: '{0}'";
                public const string LocalLocationDeferredVersionFormat = "Update local cache for client deferred version: '{0}'";
            }
        }
    }
}
