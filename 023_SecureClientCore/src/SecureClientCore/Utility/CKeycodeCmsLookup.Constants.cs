namespace SecureClientCore.Utility
{
    public partial class CKeycodeCmsLookup
    {
        /// <summary>
        /// The names the lookup logs under, the local client cache file and the names in the CMS reply and
        /// in the cache (the cache nodes are written by CLocalXMLCacheHelper under the same names).
        /// </summary>
        private static class Constants
        {
            public const string CLIENT_LOCAL_FILE = "LocalClients.xml";

            public const string MODULE_NAME = "CKeycodeCmsLookup";
            public const string CLIENTREQUEST_MODULE = "ClientRequest";
            public const string SURPASS_CMS_TEST_INFO = "the CMS portal (CMS_PORTAL + CMS_PORTAL_API)";

            // Basic credentials of the CMS client check, and the type of its reply.
            public const string CCheckCallback = "<CMS_CHECK_CREDENTIALS>";
            public const string CCheckRequestMime = "application/xml";

            // Elements of the CMS reply.
            public const string XML_CLIENT_NAME = "ClientName";
            public const string XML_KEY_URL = "Url";
            public const string XML_KEY_DEFERRED = "IsDeferred";
            public const string XML_KEY_DEFERRED_VERSION = "DeferredVersion";

            // Member of the delivery service's JSON reply.
            public const string DELIVERY_URL_RESPONSE = "deliveryUrl";

            // Attributes of a cached Client node.
            public const string IS_DEFERRED_KEY = "isdeferred";
            public const string CHAR_TRUE_KEY = "true";
            public const string DEFERRED_VERSION_KEY = "deferredversion";
            public const string CLIENT_NAME_KEY = "name";
        }
    }
}
