using System;
using System.IO;
using System.Xml;

namespace SecureClientCore.Utility
{
    /// <summary>
    /// The proxy the launcher's proxy screen saved (&lt;proxy&gt;&lt;useProxy&gt;...&lt;/useProxy&gt;&lt;server/&gt;&lt;port/&gt;...&lt;/proxy&gt;
    /// in configfiles/Proxy.xml beside the program, its password encrypted with the launcher's proxy key).
    /// </summary>
    public static class CProxySettings
    {
        public const string PROXY_FILE = "/configfiles/Proxy.xml";

        /// <summary>The key the launcher encrypts the proxy password with.</summary>
        public const string PROXY_ENCRYPTION_PASSWORD = "ENCRYPTION_KEY_PLACEHOLDER";

        /// <summary>
        /// The saved proxy, or null when there is none (read each time, so a proxy saved later is seen).
        /// </summary>
        public static XmlDocument PROXY_XML
        {
            get
            {
                var path = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('\\', '/') + PROXY_FILE;
                if (!File.Exists(path))
                {
                    return null;
                }

                try
                {
                    var document = new XmlDocument { XmlResolver = null };
                    document.Load(path);
                    return document;
                }
                catch (XmlException)
                {
                    return null;
                }
            }
        }

        public static bool PROXY_USEPROXY
        {
            get
            {
                bool useProxy;
                var node = PROXY_XML?.SelectSingleNode("/proxy/useProxy");
                return node != null && bool.TryParse(node.InnerText.Trim(), out useProxy) && useProxy;
            }
        }
    }
}
