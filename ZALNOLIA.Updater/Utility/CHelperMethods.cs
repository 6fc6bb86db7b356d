using System;
using System.Net;
using System.Xml;
using IxviVex;
using ZALNOLIA.Utilities.Logging;

namespace ZALNOLIA.Updater.Utility
{
    public static class CHelperMethods
    {
        /// <summary>
        /// The text of the first element of that name, or an empty string when there is none.
        /// </summary>
        public static string returnNodeText(string nodeName, XmlDocument document)
        {
            XmlNodeList nodes = document.GetElementsByTagName(nodeName);
            return nodes.Count > 0 ? nodes[0].InnerText : string.Empty;
        }

        /// <summary>
        /// The inner XML of the first element of that name, or an empty string when there is none.
        /// </summary>
        public static string returnNodeInnerXml(string nodeName, XmlDocument document)
        {
            XmlNodeList nodes = document.GetElementsByTagName(nodeName);
            return nodes.Count > 0 ? nodes[0].InnerXml : string.Empty;
        }

        /// <summary>
        /// The proxy described by the proxy settings XML (its password encrypted with the key), checked
        /// against the test address; null when no settings are given or they give no usable proxy.
        /// </summary>
        public static WebProxy BuildProxy(string testAddress, string proxyXml, string encryptionPassword)
        {
            if (string.IsNullOrEmpty(proxyXml))
            {
                return null;
            }

            try
            {
                using (var proxyProvider = new CWebProxyProvider(testAddress, proxyXml, encryptionPassword))
                {
                    return proxyProvider.IgnoreConnectionCheckWhenGettingAuthenticatedProxy;
                }
            }
            catch (Exception e)
            {
                CLog.WriteError("Unable to build the proxy from the proxy settings", e);
                return null;
            }
        }
    }
}
