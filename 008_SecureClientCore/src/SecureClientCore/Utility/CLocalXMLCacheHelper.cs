/*
 * Keeps a local XML cache of client entries under server/clients in the model's document, and
 * writes it back to a file. The constructor finds the entry whose Suffix attribute matches the
 * model's suffix, once. The public methods then either rewrite that entry's URL or append a new
 * entry cloned from the first existing client. Each save writes the whole document to the model's
 * file path, and a failed write is logged and rethrown as a CCoreException.
 */
using SecureClientCore.Logging;
using SecureClient.Common;
using System;
using System.Globalization;
using System.Xml;

namespace SecureClientCore.Utility
{
    public class CLocalXMLCacheHelper
    {
        /// <summary>
        /// Inputs for one cache operation; ClientInfoDoc is edited in place and written to
        /// SurpassClientsFilePath.
        /// </summary>
        public class LocalXMLCacheModel
        {
            public string SurpassClientsFilePath { get; set; }
            public XmlDocument ClientInfoDoc { get; set; }
            public string URL { get; set; }
            public string KeyCodeSuffix { get; set; }
            public string ClientName { get; set; }
            public bool IsDeferred { get; set; }
            public string DeferredVersion { get; set; }
            public string DeliveryhubURL { get; set; }
        }
        private readonly LocalXMLCacheModel m_cacheModel;
        /// <summary>
        /// Found once at construction, so entries appended later by this instance do not change
        /// which branch UpdateURLOrAddNewClient takes.
        /// </summary>
        private readonly XmlNode m_clientLocationNode;

        public CLocalXMLCacheHelper(LocalXMLCacheModel cacheModel)
        {
            m_cacheModel = cacheModel;
            m_clientLocationNode = m_cacheModel.ClientInfoDoc.SelectSingleNode("server/clients/client[@Suffix='" + m_cacheModel.KeyCodeSuffix + "']");
        }

        /// <summary>
        /// Checks if the client caches the clients URL information, if so it updates it
        /// If it doesn't, create a new entry.
        /// </summary>
        public void UpdateURLOrAddNewClient()
        {
            // With no matching entry one is appended; otherwise only its URL text changes. The
            // file is saved in both cases, even when nothing was appended.
            if (m_clientLocationNode == null)
            {
                writeClientDetailsToLocalXml();
            }
            else
            {
                updateClientURL();
            }
            saveXmlFile();
        }

        /// <summary>
        /// Always adds new client information.
        /// </summary>
        public void AddNewClient()
        {
            // Appends without checking for an existing entry with the same suffix, so repeated
            // calls add duplicates.
            writeClientDetailsToLocalXml();
            saveXmlFile();
        }

        private void updateClientURL()
        {
            // The URL is kept as the text of the entry's first child node.
            m_clientLocationNode.FirstChild.InnerText = m_cacheModel.URL;
        }

        private void writeClientDetailsToLocalXml()
        {
            ILogger logger = Logger.GetInstance();
            logger.LogDebugEvent("Writing client details to local cache");

            // The first client entry serves as the template; with none present nothing is
            // appended.
            var URLElement = m_cacheModel.ClientInfoDoc.SelectSingleNode("server/clients/client");
            if (URLElement == null)
            {
                return;
            }
            // Clone copies the whole subtree, so child nodes come along and are trimmed below.
            var serviceElement = URLElement.Clone();
            
            //Ensure we have a node for the original KeyCodeSuffix attribute
            if (serviceElement.Attributes != null)
            {
                serviceElement.Attributes["Suffix"].Value = m_cacheModel.KeyCodeSuffix;
                logger.LogDebugEvent(string.Format(CultureInfo.InvariantCulture, "Update local cache for client suffix: '{0}'", m_cacheModel.KeyCodeSuffix));

                serviceElement.Attributes["Name"].Value = m_cacheModel.ClientName;
                logger.LogDebugEvent(string.Format(CultureInfo.InvariantCulture, "Update local cache for client '{0}', changing suffix to same as found in URL where expected", m_cacheModel.ClientName));

                // XmlConvert writes the bool as lowercase "true" or "false".
                var deferredInfo = XmlConvert.ToString(m_cacheModel.IsDeferred);

                serviceElement.CreateOrUpdateAttribute("deferred", deferredInfo);
                logger.LogDebugEvent(string.Format(CultureInfo.InvariantCulture, "Update local cache for client deferred : '{0}'", deferredInfo));

                serviceElement.CreateOrUpdateAttribute("deferredVersion", m_cacheModel.DeferredVersion);
                logger.LogDebugEvent(string.Format(CultureInfo.InvariantCulture, "Update local cache for client deferred version: '{0}'", m_cacheModel.DeferredVersion));
            }
            // The first child takes the new URL and every later child is removed, such as a copied
            // deliveryhubUrl element, leaving one child.
            serviceElement.FirstChild.InnerText = m_cacheModel.URL;
            while (serviceElement.ChildNodes.Count > 1)
            { 
                serviceElement.RemoveChild(serviceElement.ChildNodes[1]);
            }
            XmlNode node = m_cacheModel.ClientInfoDoc.SelectSingleNode("server/clients");
            if (node != null)
            {
                node.AppendChild(serviceElement);
            }
        }

        public void AddDeliveryUrl()
        {
            // Looks the entry up again instead of using the field, so an entry appended since
            // construction is found; each call adds another deliveryhubUrl element.
            XmlNode node = m_cacheModel.ClientInfoDoc.SelectSingleNode("/server/clients/client[@Suffix='" + m_cacheModel.KeyCodeSuffix + "']");
            // Without a matching entry the method returns without saving.
            if (node == null) return;
            XmlElement e = m_cacheModel.ClientInfoDoc.CreateElement("deliveryhubUrl");
            node.AppendChild(e);
            e.InnerText = m_cacheModel.DeliveryhubURL;
            saveXmlFile();
        }

        private void saveXmlFile()
        {
            try
            {
                // Overwrites the file with the whole document, indented and UTF-8 encoded.
                XmlTextWriter xmltw = new XmlTextWriter(m_cacheModel.SurpassClientsFilePath, System.Text.Encoding.UTF8) { Formatting = Formatting.Indented };
                m_cacheModel.ClientInfoDoc.WriteTo(xmltw);
                xmltw.Flush();
                xmltw.Close();
            }
            catch (Exception ex)
            {
                Logger.GetInstance().LogCriticalError(ex.Message);
                // The CCoreException carries the caught exception's InnerException, not the
                // exception itself, with the caching error code.
                throw new CCoreException(ex.InnerException, EErrorCodes.UnableToCacheDetailsLocally);
            }
        }
    }
}
