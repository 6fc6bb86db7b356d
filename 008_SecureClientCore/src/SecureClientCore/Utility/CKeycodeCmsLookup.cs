/*
 * Resolves the URLs a keycode should be delivered from, and holds a helper that unpacks a
 * segmented deflate payload. CKeycodeCmsLookup first looks in a local XML file of known clients,
 * keyed by the keycode with its first three characters dropped and the rest upper-cased. On a miss
 * it queries a remote portal for the client record, or asks the secure-assess server for a
 * delivery hub URL, and then writes what it learned back to that file through
 * CLocalXMLCacheHelper. The last suffix, the URLs and the client properties live in instance
 * fields that every lookup overwrites, so ClientNodeXPath and the cache writer always act on the
 * most recent keycode. CAS3ByteDecompressor reads a big-endian length table ended by -1, inflates
 * each listed segment and then the remaining tail, and joins the results in order.
 */
using System;
using System.IO;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Xml;
using SecureClientCore.Data.SimpleEncryption;
using SecureClientCore.Logging;
using Newtonsoft.Json.Linq;
using SecureClientCore.Model.Html;
using System.Net.Sockets;

namespace SecureClientCore.Utility
{
    /// <summary>
    /// Decompress reassigns every field before use, so one instance can be reused for sequential
    /// calls but not shared by concurrent callers.
    /// </summary>
    internal class CAS3ByteDecompressor
    {
        // Always pass in the data you got from the server; it'll work it out
        public byte[] Decompress(byte[] src)
        {
            // Input layout: big-endian 32-bit segment lengths, a -1 terminator, the compressed
            // segments in that order, then a final compressed tail with no length entry. Example:
            // a header of 10, 20, -1 takes 12 bytes; bytes 12-21 and 22-41 are the two listed
            // segments, and everything from byte 42 onward is the tail.
            m_memStream = new MemoryStream(src);
            m_binR = new CBigEndianBinaryReader(m_memStream);

            int val;
            m_map = new System.Collections.Generic.List<int>();
            m_parts = new System.Collections.Generic.List<byte[]>();

            m_input = src;
            // If the first value is -1 the map stays empty, and the whole body after those four
            // bytes is treated as the single tail segment.
            while ((val = m_binR.ReadInt32()) != -1)
            {
                if (val != -1)
                {
                    m_map.Add(val);
                }
            }

            // The position now sits just past the terminator, which is where the first segment
            // begins.
            m_currentSplitOffset = m_binR.BaseStream.Position;
            m_mapPosition = 0;

            part1();

            var numParts = m_parts.Count;
            var totalLen = 0L;

            // The lengths are summed as a long and used as the size of one output array, into
            // which each part is copied back to back in list order.
            for (var i = 0; i < m_parts.Count; i++)
                totalLen += m_parts[i].Length;

            var ret = new byte[totalLen];

            var x = 0;
            var dstOffset = 0;

            while (x < m_parts.Count)
            {
                System.Buffer.BlockCopy(m_parts[x], 0, ret, dstOffset, m_parts[x].Length);
                dstOffset += m_parts[x].Length;
                x++;
            }

            return ret;
        }

        /// <summary>
        /// Reads each segment in map order straight from the stream, so the map lengths must match
        /// the stored segments exactly. Each segment is inflated as raw deflate data by Ionic.Zlib
        /// and appended to m_parts, and then the tail is handled.
        /// </summary>
        private void part1()
        {
            byte[] impBuf;

            var curMapPos = m_mapPosition;
            var mapLength = m_map.Count;

            while (curMapPos != mapLength)
            {
                var entryLen = m_map[m_mapPosition];

                // This running offset grows by each segment length, so after each full read it
                // matches the stream position.
                m_currentSplitOffset += entryLen;

                impBuf = m_binR.ReadBytes(entryLen);
                impBuf = Ionic.Zlib.DeflateStream.UncompressBuffer(impBuf);

                m_parts.Add(impBuf);

                m_mapPosition++;
                curMapPos = m_mapPosition;
            }

            part2();
        }

        private void part2()
        {
            byte[] impBuf;

            // Everything after the last listed segment is read in one go; Convert.ToInt32 throws
            // OverflowException if that remainder exceeds the int range.
            impBuf = m_binR.ReadBytes(Convert.ToInt32((m_binR.BaseStream.Length - m_binR.BaseStream.Position)));
            impBuf = Ionic.Zlib.DeflateStream.UncompressBuffer(impBuf);

            m_parts.Add(impBuf);
        }

        long m_currentSplitOffset = 0;
        System.Collections.Generic.List<int> m_map;   // lengths of the compressed segments, terminated by -1 in the input
        System.Collections.Generic.List<byte[]> m_parts; // Decompressed parts, in input order.
        int m_mapPosition;                          // the running iteration through map file
        byte[] m_input;                             // the input data
        MemoryStream m_memStream;
        CBigEndianBinaryReader m_binR;
    }

    public class CKeycodeCmsLookup : IKeycodeCmsLookup
    {
        /// <summary>
        /// This field is public and mutable. _deliveryURL below is computed only once, from
        /// whatever constants this returns when the type is first initialised, because static
        /// initialisers run in textual order.
        /// </summary>
        public static IConstantsFactory ConstantsFactory = new CConstantsFactory();

        private static readonly string _deliveryURL = ConstantsFactory.GetConstants().ROOT_URL + "surpass/resources/api/secureclient/get-deliveryhub-url.php?e=";

        /// <summary>
        /// Appended verbatim as the e= query value of every delivery-hub request.
        /// </summary>
        private const string guidForWebmode = "00000000-0000-0000-0000-000000000000";

        private readonly string m_LocalUrl;
        private readonly string m_localSurpassClientsFilePath;
        /// <summary>
        /// Guards loading the cache document and the network lookups. C# locks are re-entrant, so
        /// the nested call from SetDeliveryhubUrlInXml back into GetSecureAssessUrl on the same
        /// thread does not deadlock.
        /// </summary>
        private readonly object m_lock = new object();

        private XmlDocument m_clientInfoDoc;
        /// <summary>
        /// Shared by ClientNodeXPath and the cache writer. It is set from the current keycode
        /// before each XPath query, so calls for different keycodes overwrite each other.
        /// </summary>
        private string m_keyCodeSuffix;
        private string m_secureAssessDeliveryUrl;
        private string m_deliveryServiceUrl;

        public CKeycodeCmsLookup(string localUrl)
        {
            m_LocalUrl = localUrl;

            m_localSurpassClientsFilePath = AppDomain.CurrentDomain.BaseDirectory + Constants.LOCAL_SURPASSCLIENTSCONFIG;
        }

        public bool IsDeferred { get; private set; }

        public string DeferredVersion { get; private set; }

        public string ClientName { get; private set; }

        private string ClientNodeXPath { get { return "key_codes/key_code[@suffix = " + ToXPathLiteral(m_keyCodeSuffix) + "]"; } }

        /// <summary>
        /// Builds an XPath string literal that matches the value exactly: single quotes when it
        /// contains none, double quotes when it contains no double quote, and otherwise a concat of
        /// the pieces. Example: a'b"c becomes concat('a',"'",'b"c').
        /// </summary>
        private static string ToXPathLiteral(string value)
        {
            if (!value.Contains("'"))
            {
                return "'" + value + "'";
            }
            if (!value.Contains("\""))
            {
                return "\"" + value + "\"";
            }
            return "concat('" + value.Replace("'", "',\"'\",'") + "')";
        }

        public string GetSecureAssessUrl(string keycode)
        {
            // A non-empty local URL short-circuits all lookups, so neither the cache file nor the
            // network is touched.
            if (m_LocalUrl != string.Empty)
            {
                return m_LocalUrl;
            }
            // The document is loaded on first use and kept for the lifetime of the instance; it is
            // not reread from disk here.
            if (m_clientInfoDoc == null)
            {
                lock (m_lock)
                {
                    m_clientInfoDoc = new XmlDocument();
                    m_clientInfoDoc.Load(m_localSurpassClientsFilePath);
                }
            }
            // Example: keycode ABC1234x gives the suffix 1234X.
            m_keyCodeSuffix = this.GetKeycodeSuffix(keycode);
            var xmlClientNode = m_clientInfoDoc.SelectSingleNode(ClientNodeXPath);
            if (xmlClientNode != null)
            {
                SetUpClientProperties(xmlClientNode);
                // The first child node of a cached entry supplies the secure-assess URL.
                m_secureAssessDeliveryUrl = xmlClientNode.FirstChild.InnerText;
            }
            else
            {
                lock (m_lock)
                {
                    // On a cache miss the portal is queried, which also fills ClientName,
                    // IsDeferred and DeferredVersion and adds the entry to the cache file.
                    SetRemoteLookupData(keycode);
                }
            }
            return m_secureAssessDeliveryUrl;
        }

        public string GetDeliveryAssessUrl(string keycode)
        {
            if (m_LocalUrl != string.Empty)
            {
                return m_LocalUrl;
            }
            if (m_clientInfoDoc == null)
            {
                lock (m_lock)
                {
                    m_clientInfoDoc = new XmlDocument();
                    m_clientInfoDoc.Load(m_localSurpassClientsFilePath);
                }
            }
            m_keyCodeSuffix = this.GetKeycodeSuffix(keycode);
            var xmlClientNode = m_clientInfoDoc.SelectSingleNode(ClientNodeXPath);
            if (xmlClientNode != null)
            {
                SetUpClientProperties(xmlClientNode);
                // A cached client may have no deliveryHubURL child, in which case control falls
                // through to the network fetch below.
                var xmlDeliveryNode = xmlClientNode.SelectSingleNode("deliveryHubURL");
                if (xmlDeliveryNode != null)
                {
                    m_deliveryServiceUrl = xmlDeliveryNode.InnerText;
                    return m_deliveryServiceUrl;
                }
            }
            lock (m_lock)
            {
                // When offline the result is null, which GetDeliveryServiceURLForAssessment turns
                // into a fallback to the secure-assess URL.
                m_deliveryServiceUrl = CConnection.GetInstance().IsConnected ? SetDeliveryhubUrlInXml(keycode) : null;
            }
            return m_deliveryServiceUrl;
        }

        public void SetDeliveryRootConstant(string deliveryUrl)
        {
            ConstantsFactory.GetConstants().DELIVERY_ROOT = deliveryUrl;
        }

        public string GetDeliveryServiceUrl(string keycode)
        {
            try
            {
                // The stored delivery URL belongs only to the last suffix resolved; a different
                // suffix clears it so that it is looked up afresh.
                if (m_keyCodeSuffix != this.GetKeycodeSuffix(keycode))
                {
                    m_deliveryServiceUrl = null;
                }
                if (!string.IsNullOrEmpty(m_deliveryServiceUrl))
                {
                    return m_deliveryServiceUrl;
                }
                return GetDeliveryAssessUrl(keycode);
            }
            catch(CCoreException coreEx)
            {
                // A CCoreException is logged and rethrown unchanged, while any other failure below
                // is wrapped as a CCoreException with eSC_CN_BROKEN, so callers see one exception
                // type.
                Logger.GetInstance().LogException(coreEx, "Surpass.Client.SecureClientStarter.starter", "GetDeliveryServiceUrl", 46);
                throw;
            }
            catch (WebException webEx)
            {
                Logger.GetInstance().LogCriticalError("SERVICE COMMUNICATION ERROR: " + webEx.Message + ". Please check service is online.", "Surpass.Client.SecureClientStarter.starter", "GetDeliveryServiceUrl", 83);
                throw new CCoreException(webEx.Message, EErrorCodes.eSC_CN_BROKEN);
            }
            catch (Exception ex)
            {
                Logger.GetInstance().LogCriticalError("ACCESS TO SERVICE FAILED. The service may be offline", "Surpass.Client.SecureClientStarter.starter", "GetDeliveryServiceUrl", 770);
                throw new CCoreException(ex.Message, EErrorCodes.eSC_CN_BROKEN);
            }
        }
        /// <summary>
        /// Returns the delivery hub url (ending with "/") when one is available,
        /// otherwise the secure assess url.
        /// </summary>
        public string GetDeliveryServiceURLForAssessment(string keyCode)
        {
            try
            {
                
                // Any exception here, including the wrapped CCoreException, is logged and replaced
                // by the secure-assess URL; a failure in that fallback itself propagates to the
                // caller.
                string deliveryUrl = GetDeliveryServiceUrl(keyCode);
                if (!string.IsNullOrEmpty(deliveryUrl))
                {
                    // Cached XML values are returned exactly as stored, so the trailing slash is
                    // enforced here as well as where the URL is fetched.
                    if (!deliveryUrl.EndsWith("/"))
                    {
                        deliveryUrl += "/";
                    }
                    return deliveryUrl;
                }
            }
            catch (Exception ex)
            {
                Logger.GetInstance().LogException(ex, "SetDeliveryhubUrlInXml", "Surpass.Client.SecureClientCore.Utility.CKeycodeCmsLookup", 771);
                return GetSecureAssessUrl(keyCode);
            }
            return GetSecureAssessUrl(keyCode);
        }

        private void SetRemoteLookupData(string keycode)
        {
            try
            {
                // The full keycode is sent, followed by the suffix length as the filter value; for
                // example, keycode ABC1234 ends the URL with ABC1234&filter=4.
                var url = string.Concat(ConstantsFactory.GetConstants().CMS_PORTAL, ConstantsFactory.GetConstants().CMS_PORTAL_API, keycode, "&filter=",  m_keyCodeSuffix.Length.ToString());
                var request = (HttpWebRequest)WebRequest.Create(new Uri(url));

                // The proxy is built against the portal address in unified client mode, and
                // against the server root plus the server URL otherwise.
                var serverUrl = ConstantsFactory.GetConstants().UNIFIED_CLIENT_MODE ? ConstantsFactory.GetConstants().CMS_PORTAL : ConstantsFactory.GetConstants().SERVER_ROOT + ConstantsFactory.GetConstants().SERVER_URL;

                request.Proxy = CConnection.GetInstance().BuildProxy(serverUrl);

                // Credentials are sent as HTTP Basic authentication: their ASCII bytes are
                // Base64-encoded into the Authorization header.
                var buffer = Encoding.ASCII.GetBytes("<username>:<password>");
                request.Headers.Add("Authorization", $"Basic {Convert.ToBase64String(buffer)}");
                request.Accept = "application/xml";

                using (var res = (HttpWebResponse)request.GetResponse())
                {
                    if (res.GetResponseStream() != null)
                    {
                        using (var reader = new System.Xml.XmlTextReader(res.GetResponseStream()))
                        {
                            // With no resolver and DTDs ignored, the reader does not fetch
                            // external entities declared in the response.
                            reader.XmlResolver = null;
                            reader.DtdProcessing = DtdProcessing.Ignore;
                            while (reader.Read())
                            {
                                if (reader.IsStartElement())
                                {
                                    // Only these four element names are used, wherever they sit in
                                    // the tree, and a property missing from the response keeps its
                                    // value from an earlier lookup. bool.Parse accepts only true
                                    // or false in any case; anything else ends in the general
                                    // catch as a CCoreException.
                                    switch (reader.Name)
                                    {
                                        case "name":
                                            ClientName = reader.ReadString();
                                            break;
                                        case "url":
                                            m_secureAssessDeliveryUrl = reader.ReadString();
                                            break;
                                        case "isDeferred":
                                            IsDeferred = bool.Parse(reader.ReadString());
                                            break;
                                        case "deferredVersion":
                                            DeferredVersion = reader.ReadString();
                                            break;
                                    }
                                }
                            }
                        }
                    }
                }
                

                // Code to cache the looked up url
                WriteClientDetailsToLocalXml();
            }
            catch (CCoreException coreEx)
            {
                Logger.GetInstance().LogException(coreEx, "Surpass.Client.SecureClientCore", "SetRemoteLookupData", 772);
                throw;
            }
            catch (WebException webEx)
            {
                Logger.GetInstance().LogCriticalError("SERVICE COMMUNICATION ERROR: " + webEx.Message + ". Please check service is online - http://" + keycode, "Surpass.Client.SecureClientCore", "SetRemoteLookupData", 773);
                throw new CCoreException(webEx.Message, EErrorCodes.eSC_CN_BROKEN);
            }
            catch (Exception ex)
            {
                Logger.GetInstance().LogCriticalError("ACCESS TO SERVICE FAILED. http://" + keycode, "Surpass.Client.SecureClientCore", "SetRemoteLookupData", 774);
                throw new CCoreException(ex.Message, EErrorCodes.eSC_CN_BROKEN);
            }
        }

        private string SetDeliveryhubUrlInXml(string keycode)
        {
            try
            {
                // The request URI is the secure-assess URL followed by _deliveryURL and
                // guidForWebmode. On a cache miss, GetSecureAssessUrl may itself query the portal
                // first.
                var apiUrl = new Uri(GetSecureAssessUrl(keycode) + _deliveryURL + guidForWebmode);
                m_keyCodeSuffix = GetKeycodeSuffix(keycode);
                var webRequest = WebRequest.Create(apiUrl);
                using (var response = (HttpWebResponse)webRequest.GetResponse())
                {
                    var JsonResponse = new StreamReader(response.GetResponseStream()).ReadToEnd();
                    if (JsonResponse != null)
                    {
                        //get json content from server
                        var jsonObject = JObject.Parse(JsonResponse);
                        // If the response has no deliveryHubUrl, the JObject indexer returns null,
                        // ToString throws, and the general catch returns null.
                        m_deliveryServiceUrl = jsonObject["deliveryHubUrl"].ToString();
                        //return delivery url if available
                        if (!string.IsNullOrWhiteSpace(m_deliveryServiceUrl))
                        {
                            if (!m_deliveryServiceUrl.EndsWith("/"))
                            {
                                m_deliveryServiceUrl = m_deliveryServiceUrl + "/";
                            }
                            // Only the delivery URL is added to the existing cache entry; no new
                            // client entry is written.
                            WriteClientDetailsToLocalXml(true);
                            return m_deliveryServiceUrl;
                        }
                    }
                }
            }
            catch (WebException webEx)
            {
                Logger.GetInstance().LogCriticalError("SERVICE COMMUNICATION ERROR: " + webEx.Message + ". Please check service is online http://" + keycode, "Surpass.Client.SecureClientCore.Utility", "SetDeliveryhubUrlInXml_v3", 775);
                m_deliveryServiceUrl = null;
                return null;
            }
            catch (Exception ex)
            {
                Logger.GetInstance().LogCriticalError("ACCESS TO SERVICE FAILED. " + keycode + "get-deliveryhub-url.php?e=" + ex.Message , "Surpass.Client.SecureClientCore.Utility", "SetDeliveryhubUrlInXml_v3", 776);
                m_deliveryServiceUrl = null;
                return null;
            }
            // Reached when the hub URL came back blank, and that blank value is returned
            // unchanged.
            return m_deliveryServiceUrl;
        }

        private void WriteClientDetailsToLocalXml(bool onlyAddDeliveryUrl = false)
        {
            // The helper gets a snapshot of the current fields, so the suffix and URLs for this
            // keycode must already be set before this is called.
            var localXmlCacheHelper = new CLocalXMLCacheHelper(new CLocalXMLCacheHelper.LocalXMLCacheModel()
            { 
                SurpassClientsFilePath = m_localSurpassClientsFilePath,
                ClientInfoDoc = m_clientInfoDoc,
                URL = m_secureAssessDeliveryUrl,
                KeyCodeSuffix = m_keyCodeSuffix,
                ClientName = ClientName,
                IsDeferred = IsDeferred,
                DeferredVersion = DeferredVersion,
                DeliveryhubURL = m_deliveryServiceUrl
            });

            if (onlyAddDeliveryUrl)
            {
                localXmlCacheHelper.AddDeliveryUrl();
            }
            else
            {
                localXmlCacheHelper.AddNewClient();
            }
        }

        private string GetKeycodeSuffix(string keycode)
        {
            // Throws ArgumentOutOfRangeException for keycodes shorter than three characters; a
            // keycode of exactly three characters gives an empty suffix.
            return keycode.Substring(3).ToUpper();
        }

        private void SetUpClientProperties(XmlNode xmlClientNode)
        {
            var attributeCollection = xmlClientNode.Attributes;
            if (attributeCollection != null)
            {
                // A missing isDeferred attribute, or any value other than a case-insensitive True,
                // gives false; a missing deferredVersion gives an empty string.
                this.IsDeferred = string.Equals(attributeCollection["isDeferred"]?.Value, bool.TrueString, StringComparison.OrdinalIgnoreCase);
                this.DeferredVersion = attributeCollection["deferredVersion"]?.Value ?? string.Empty;
                // The name attribute is required: without it the indexer returns null and this
                // line throws NullReferenceException.
                this.ClientName = attributeCollection["name"].Value;
            }
        }
    }
}
