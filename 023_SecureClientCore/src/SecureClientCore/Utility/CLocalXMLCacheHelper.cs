/*
 * Keeps a client-locations XML document in step for one client, identified by its key-code suffix,
 * and writes the whole document back to disk. The constructor looks up that client's location node
 * once. UpdateURLOrAddNewClient then either rewrites the URL in that node or builds a new location
 * from the base client template, and both it and AddNewClient end by saving. AddDeliveryUrl looks
 * the node up again, so it can find one appended after construction. The helper changes the
 * model's document in place and holds no copy of it.
 */
using SecureClient.Common;
using SecureClientCore.Logging;
using Surpass.Common.Utility.Xml.Shared;
using System;
using System.Globalization;
using System.Text;
using System.Xml;

namespace SecureClientCore.Utility
{
    public partial class CLocalXMLCacheHelper
    {
        private readonly LocalXMLCacheModel m_cacheModel;
        /// <summary>
        /// Null when no location carries this suffix; it is not refreshed after AddLocationNode
        /// appends one, so only AddDeliveryUrl sees new nodes.
        /// </summary>
        private readonly XmlNode m_clientLocationNode;

        public CLocalXMLCacheHelper(LocalXMLCacheModel cacheModel)
        {
            m_cacheModel = cacheModel;
            // The suffix goes between the two tag constants to form the XPath that selects this
            // client's location.
            m_clientLocationNode = m_cacheModel.ClientInfoDoc.SelectSingleNode(Tags.XPATH_CLIENT_LOCATION + m_cacheModel.KeyCodeSuffix + Tags.CLIENT_LOCATION_END_TAG);
        }
        public void UpdateURLOrAddNewClient()
        {
            if (m_clientLocationNode != null)
            {
                UpdateURLInCache();
            }
            else
            {
                AddLocationNode();
            }
            SaveCacheFile();
        }
        public void AddNewClient()
        {
            AddLocationNode();
            SaveCacheFile();
        }

        private void UpdateURLInCache()
        {
            // Expects the URL to be the node's first child; any other children, such as a delivery
            // location, are left as they are.
            m_clientLocationNode.FirstChild.InnerText = m_cacheModel.URL;
        }
        private void AddLocationNode()
        {
            Logger.GetInstance().LogDebugEvent(SecureClientCoreResources.ClientCacheNodeNotFound, nameof(CLocalXMLCacheHelper), nameof(AddLocationNode), 431);
            XmlNode clientNode = m_cacheModel.ClientInfoDoc.SelectSingleNode(Tags.XPATH_BASE_CLIENT);
            if (clientNode == null)
            {
                return;
            }
            // Clone gives a deep copy of the template, so the copy keeps the template's attributes
            // and children until they are overwritten below.
            XmlNode customClientLocationNode = clientNode.Clone();
            if (customClientLocationNode.Attributes != null)
            {
                // The id and name attributes are set through the indexer, so the template must
                // already carry them; the two deferred attributes go through
                // CreateOrUpdateAttribute instead.
                customClientLocationNode.Attributes[Tags.CLIENT_LOCATION_ID].Value = m_cacheModel.KeyCodeSuffix;
                Logger.GetInstance().LogDebugEvent(string.Format(CultureInfo.InvariantCulture, Resources.SecureClientCore.LocalLocationUpdateSuffixFormat, m_cacheModel.KeyCodeSuffix), nameof(CLocalXMLCacheHelper), nameof(AddLocationNode), 17);

                customClientLocationNode.Attributes[Tags.CLIENT_LOCATION_NAME].Value = m_cacheModel.ClientName;
                Logger.GetInstance().LogDebugEvent(string.Format(CultureInfo.InvariantCulture, Resources.SecureClientCore.LocalLocationNameFormat, m_cacheModel.ClientName), nameof(CLocalXMLCacheHelper), nameof(AddLocationNode), 85);

                // XmlConvert writes the flag as lowercase "true" or "false".
                string isDeferred = XmlConvert.ToString(m_cacheModel.IsDeferred);
                customClientLocationNode.CreateOrUpdateAttribute(Tags.CLIENT_LOCATION_ISDEFERRED, isDeferred);
                Logger.GetInstance().LogDebugEvent(string.Format(CultureInfo.InvariantCulture, Resources.SecureClientCore.LocalLocationIsDeferredFormat, isDeferred), nameof(CLocalXMLCacheHelper), nameof(AddLocationNode), 896);

                customClientLocationNode.CreateOrUpdateAttribute(Tags.CLIENT_LOCATION_DEFERREDVERSION, m_cacheModel.DeferredVersion);
                Logger.GetInstance().LogDebugEvent(string.Format(CultureInfo.InvariantCulture, Resources.SecureClientCore.LocalLocationDeferredVersionFormat, m_cacheModel.DeferredVersion), nameof(CLocalXMLCacheHelper), nameof(AddLocationNode), 880);
            }
            customClientLocationNode.FirstChild.InnerText = m_cacheModel.URL;
            // Trims the clone to its first child, which now holds the URL; a template with three
            // children loses index 1 twice and keeps one child.
            while (customClientLocationNode.ChildNodes.Count > 1)
                customClientLocationNode.RemoveChild(customClientLocationNode.ChildNodes[1]);
            XmlNode locationsNode = m_cacheModel.ClientInfoDoc.SelectSingleNode(Tags.XPATH_BASE_LOCATIONS);
            // When the locations node is absent the new entry is dropped, but callers still save
            // the file.
            if (locationsNode != null)
                locationsNode.AppendChild(customClientLocationNode);
        }

        public void AddDeliveryUrl()
        {
            XmlNode customClientNode = m_cacheModel.ClientInfoDoc.SelectSingleNode(Tags.XPATH_CLIENT_LOCATION + m_cacheModel.KeyCodeSuffix + Tags.CLIENT_LOCATION_END_TAG);
            if (customClientNode == null)
                return;
            // The delivery element is appended after the existing children, so the URL stays
            // first.
            XmlElement deliveryNode = m_cacheModel.ClientInfoDoc.CreateElement(Tags.DELIVERY_LOCATION);
            deliveryNode.InnerText = m_cacheModel.DeliveryhubURL;
            customClientNode.AppendChild(deliveryNode);
            SaveCacheFile();
        }
        private void SaveCacheFile()
        {
            try
            {
                // Overwrites the file at the model's path with the whole document, indented and
                // UTF-8 encoded.
                var xmlTextWriter = new XmlTextWriter(m_cacheModel.SurpassClientsFilePath, Encoding.UTF8) { Formatting = Formatting.Indented };
                m_cacheModel.ClientInfoDoc.WriteTo(xmlTextWriter);
                xmlTextWriter.Flush();
                xmlTextWriter.Close();
            }
            catch (Exception ex)
            {
                Logger.GetInstance().LogCriticalError(ex.Message, nameof(CLocalXMLCacheHelper), nameof(SaveCacheFile), 318);
                // Wraps the caught exception's InnerException, not the exception itself; its
                // message is only in the log line above.
                throw new CCoreException(ex.InnerException, EErrorCodes.FileError);
            }
        }

        /// <summary>
        /// Input for the helper; every value is read at call time, except KeyCodeSuffix, which the
        /// constructor also uses for its one lookup.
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
    }
}
