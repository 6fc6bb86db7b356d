/*
 * Resolves, for an exam keycode, the base URL of the assessment server and of the delivery
 * service. Lookups first try the local client cache XML, matched on the keycode without its first
 * six characters. On a miss they query a remote service and write the answer back to the cache.
 * Instance fields hold the last keycode suffix, the loaded document and the last URLs found, so
 * one call's results feed the next. GetDeliveryServiceURLForAssessment falls back from the
 * delivery URL to the assessment server URL.
 */
using SecureClientCore.Logging;
using System;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;
using System.Xml;
using Newtonsoft.Json.Linq;
using SecureClientCore.Exceptions;
using System.Web;
using System.Linq;
namespace SecureClientCore.Utility {
	public partial class CKeycodeCmsLookup :IKeycodeCmsLookup{
		public static IConstantsFactory ConstantsFactory = new CConstantsFactory();
		/// <summary>
		/// Static initializers run in text order, so ConstantsFactory is already set here.
		/// Replacing ConstantsFactory later does not change this value.
		/// </summary>
		private static readonly string _deliveryURL = ConstantsFactory.GetConstants().ROOT_URL + "/delivery/getdeliveryurl?testKeyCode=";

		private readonly string m_localSurpassClientsFilePath = AppDomain.CurrentDomain.BaseDirectory + Constants.CLIENT_LOCAL_FILE;
		private readonly string m_LocalUrl;
		private XmlDocument m_clientInfoDoc;
		/// <summary>
		/// Shared by every lookup: set from the current keycode, used in the cache XPath and in
		/// cache writes, and compared in GetDeliveryServiceUrl to detect a new keycode.
		/// </summary>
		private string m_keyCodeSuffix;
		private string m_secureAssessDeliveryUrl;
		private string m_deliveryServiceUrl;
		private readonly object m_lock = new object();

		public CKeycodeCmsLookup(string localUrl) {
			m_LocalUrl = localUrl;
		}

		public bool IsDeferred { get; private set; }

		public string DeferredVersion { get; private set; }

		public string ClientName { get; private set; }

		private string ClientNodeXPath {
			get { return "//Client[@keycodeprefix='" + m_keyCodeSuffix + "']"; }
		}

		public string GetSecureAssessUrl(string keycode) {
			// A non-empty local URL replaces every lookup, and it is returned for both kinds of
			// URL.
			if (m_LocalUrl != string.Empty) {
				return m_LocalUrl;
			}
			// The cache file is loaded once and reused. A missing or malformed file makes Load
			// throw to the caller.
			if (m_clientInfoDoc == null) {
				lock (m_lock) {
					m_clientInfoDoc = new XmlDocument();
					m_clientInfoDoc.Load(m_localSurpassClientsFilePath);
				}
			}
			// For example, "ABCDEF12gh" gives "12GH". A keycode shorter than six characters makes
			// Substring throw.
			m_keyCodeSuffix = GetKeyCodeWithoutPrefix(keycode);

			var clientNode = m_clientInfoDoc.SelectSingleNode(ClientNodeXPath);
			if (clientNode != null) {
				UpdateClientInfo(clientNode);
				// The assessment server URL is taken from the matched node's first child.
				m_secureAssessDeliveryUrl = clientNode.FirstChild.InnerText;
				return m_secureAssessDeliveryUrl;
			}
			lock (m_lock) {
				// Fills m_secureAssessDeliveryUrl, ClientName and the deferred properties as side
				// effects and adds the client to the cache.
				GetSecureAssessUrlFromServerNotAvailableInLocalClientCache(keycode);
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
			m_keyCodeSuffix = GetKeyCodeWithoutPrefix(keycode);

			var clientNode = m_clientInfoDoc.SelectSingleNode(ClientNodeXPath);
			if (clientNode != null)
			{
				UpdateClientInfo(clientNode);
				// A cached client without a HubDeliveryURL child falls through to the remote
				// lookup below.
				var deliveryNode = clientNode.SelectSingleNode("HubDeliveryURL");
				if (deliveryNode != null)
				{
					m_deliveryServiceUrl = deliveryNode.InnerText;
					return m_deliveryServiceUrl;
				}

			}
			lock (m_lock)
			{
				// When there is no connection the result is null, with no remote call.
				m_deliveryServiceUrl = CConnection.GetInstance().IsConnected ? GetDeliveryServiceUrlFromServerNotAvailableInLocalClientCache(keycode) : null;
			}

			return m_deliveryServiceUrl;
			
		}

		public void SetDeliveryRootConstant(string deliveryUrl)
        {
			// Writes into the shared constants object, so every reader of DELIVERY_ROOT sees the
			// new URL.
			ConstantsFactory.GetConstants().DELIVERY_ROOT = deliveryUrl;// cache the delivery url
		}

		public string GetDeliveryServiceUrl(string keycode)
		{
			try
			{
				// reset temp cache m_deliveryServiceUrl if key changed
				if (m_keyCodeSuffix != GetKeyCodeWithoutPrefix(keycode))
				{
					m_deliveryServiceUrl = null;
				}
				if (!string.IsNullOrEmpty(m_deliveryServiceUrl)){ //cached in temp variable
					return m_deliveryServiceUrl;
				}
				return GetDeliveryAssessUrl(keycode);
			}
			catch (CCoreException exception)
			{
				Logger.GetInstance().LogException(exception, Constants.MODULE_NAME, GetType().Name);
				throw;
			}
			catch (WebException webException)
			{
				Logger.GetInstance().LogCriticalError("Webservice method cannot be contacted: " + webException.Message +
													  " from the following URL: " + Constants.SURPASS_CMS_TEST_INFO, Constants.MODULE_NAME,
											 GetType().Name, 416);
				// CCoreException passes through unchanged. Web and other errors are logged and
				// rethrown as CCoreException with the load-assessment error code.
				throw new CCoreException(webException.Message, EErrorCodes.ELoadAssessmentException);
			}
			catch (Exception exception)
			{
				Logger.GetInstance().LogCriticalError("Exception encountered when obtaining and back office delivery location from " + Constants.SURPASS_CMS_TEST_INFO, Constants.MODULE_NAME, GetType().Name, 177);
				throw new CCoreException(exception.Message, EErrorCodes.ELoadAssessmentException);
			}
		}

		public string GetDeliveryServiceURLForAssessment(string keyCode)
		{
			try
			{
				var deliveryURL = GetDeliveryServiceUrl(keyCode);
				if (!string.IsNullOrEmpty(deliveryURL))
				{
					if (!deliveryURL.EndsWith("/")) { deliveryURL = deliveryURL + "/"; }
					return deliveryURL;
				}
			}
			catch (Exception exception)
			{
				Logger.GetInstance().LogException(exception, Constants.CLIENTREQUEST_MODULE, MethodBase.GetCurrentMethod().Name);
				// Both an exception and an empty delivery URL lead to the assessment server URL.
				// That lookup can itself throw.
				return GetSecureAssessUrl(keyCode);
			}
			return GetSecureAssessUrl(keyCode);
		}

		private void GetSecureAssessUrlFromServerNotAvailableInLocalClientCache(string keycode){
			// Fixed query tail, sent as given.
			const string LastParameter = "&lastlogin=%2B%2BE9GGHhh2djoGojUrufeyaC8MdUFQvIptr8uLgxUtI%3D&lastid=reset";

			try {
				
				// Joined in this order with no separators. The last part is the suffix length as
				// text, for example "4" for "12GH".
				var parmeters = new string[] {ConstantsFactory.GetConstants().CMS_PORTAL,
				ConstantsFactory.GetConstants().CMS_PORTAL_API,
				keycode,
				LastParameter,
				m_keyCodeSuffix.Length.ToString()};
				
				var url = string.Concat(parmeters);
				var req = (HttpWebRequest)WebRequest.Create(new Uri(url));
				// The proxy is built for the portal in unified client mode, and otherwise for the
				// server root and path.
				var prefix = ConstantsFactory.GetConstants().UNIFIED_CLIENT_MODE ? ConstantsFactory.GetConstants().CMS_PORTAL : ConstantsFactory.GetConstants().SERVER_ROOT + ConstantsFactory.GetConstants().SERVER_URL;
				req.Proxy = CConnection.GetInstance().BuildProxy(prefix);
				var credentialBuffer = Encoding.ASCII.GetBytes(Constants.CCheckCallback);
				// Basic authentication: the ASCII bytes of a constant, Base64 encoded.
				req.Headers.Add("Authorization", string.Format("Basic {0}", Convert.ToBase64String(credentialBuffer)));
				req.Accept = Constants.CCheckRequestMime;

				using (var resp = (HttpWebResponse)req.GetResponse()) {
					var dataStream = resp.GetResponseStream();

					if (null != dataStream) {
						using (var structured_reader = new XmlTextReader(dataStream)) {
							// A null resolver stops the reader from fetching external resources
							// named in the response.
							structured_reader.XmlResolver = null;
							// Elements are matched by name anywhere in the response. Any element
							// that is absent leaves its earlier value in place.
							while (structured_reader.Read()) {
								if (structured_reader.IsStartElement()) {
									switch (structured_reader.Name) {
										case Constants.XML_CLIENT_NAME:
											ClientName = structured_reader.ReadString();
											break;
										case Constants.XML_KEY_URL:
											m_secureAssessDeliveryUrl = structured_reader.ReadString();
											break;
										case Constants.XML_KEY_DEFERRED:
											// A value other than true or false makes Parse throw,
											// and the general catch turns that into a
											// CCoreException.
											IsDeferred = Boolean.Parse(structured_reader.ReadString());
											break;
										case Constants.XML_KEY_DEFERRED_VERSION:
											DeferredVersion = structured_reader.ReadString();
											break;
									}
								}
							}
						}
					}
				}
				// Runs only after the whole response is read, adding the client as a new cache
				// entry.
				AddOrUpdateClient();
			}
			catch (CCoreException exception) {
				Logger.GetInstance().LogException(exception, Constants.MODULE_NAME, GetType().Name);
				throw;
			}
			catch (WebException webException) {

				Logger.GetInstance().LogCriticalError("Webservice method cannot be contacted: " +
				                                      webException.Message + " from the following URL: " +
				                                      keycode, Constants.MODULE_NAME,
				                                      GetType().Name, 418);
				throw new CCoreException(webException.Message, EErrorCodes.ELoadAssessmentException);
			} catch (Exception exception) {
				Logger.GetInstance().LogCriticalError("Exception encountered when obtaining secureassess delivery location from " + keycode, Constants.MODULE_NAME, GetType().Name, 181);
				throw new CCoreException(exception.Message, EErrorCodes.ELoadAssessmentException);
			}
		}
		private string GetDeliveryServiceUrlFromServerNotAvailableInLocalClientCache(string keycode)//query from delivery service if not able to load from existing sureasses.xml
		{
            try
            {
				// GetSecureAssessUrl may go to the server and take m_lock while this thread
				// already holds it. Monitor locks are re-entrant, so this does not deadlock.
				var uri = new Uri(GetSecureAssessUrl(keycode) + _deliveryURL + keycode);
				// Set again after the nested lookup so the cache write uses this keycode's suffix.
				m_keyCodeSuffix = GetKeyCodeWithoutPrefix(keycode);

				using (var deliveryResponse = (HttpWebResponse)WebRequest.Create(uri).GetResponse())
				{
					var deliveryStreamReader = new StreamReader(deliveryResponse.GetResponseStream());
					string deliveryReadToEnd = deliveryStreamReader.ReadToEnd();

					if (deliveryReadToEnd != null)
					{
						JObject getDeliveryUrlResponse = JObject.Parse(deliveryReadToEnd);
						// A missing key gives null and ToString throws. The general catch below
						// then returns null.
						m_deliveryServiceUrl = getDeliveryUrlResponse[Constants.DELIVERY_URL_RESPONSE].ToString();

						//load the cms delivery url and keycode prefix into local xml for a faster load next time
						if (!String.IsNullOrWhiteSpace(m_deliveryServiceUrl))
						{
							if (!m_deliveryServiceUrl.EndsWith("/"))
							{
								m_deliveryServiceUrl = m_deliveryServiceUrl + "/";
							}

							// Passing true stores the delivery URL on the cached client instead of
							// adding a new client.
							AddOrUpdateClient(true);
						}
					}
				}
				return m_deliveryServiceUrl;
			}
			catch (WebException exception)
			{
				Logger.GetInstance().LogCriticalError("Delivery service exception: " + exception.Message + " for: " + keycode,
					Constants.MODULE_NAME, GetType().Name, 418);
			}catch(Exception exception)
            {
				Logger.GetInstance().LogCriticalError("Error occured when reading deliveryservice url for: " + keycode + " - " + exception.Message,
					Constants.MODULE_NAME, GetType().Name, 181);
			}

			// Clearing the field on failure stops GetDeliveryServiceUrl from returning a stale
			// URL.
			return m_deliveryServiceUrl = null;
        }
		/// <summary>
		/// The flag only chooses between AddDeliveryUrl and AddNewClient. It is unrelated to the
		/// IsDeferred property, which is always copied into the model.
		/// </summary>
		private void AddOrUpdateClient(bool isDeferred = false) {
			var cacheModel = new CLocalXMLCacheHelper.LocalXMLCacheModel {
				SurpassClientsFilePath = m_localSurpassClientsFilePath,
				ClientInfoDoc = m_clientInfoDoc,
				URL = m_secureAssessDeliveryUrl,
				KeyCodeSuffix = m_keyCodeSuffix,
				ClientName = ClientName,
				IsDeferred = IsDeferred,
				DeferredVersion = DeferredVersion,
				DeliveryhubURL = m_deliveryServiceUrl
			};

			var xmlCacheHelper = new CLocalXMLCacheHelper(cacheModel);
			if (isDeferred) {
				xmlCacheHelper.AddDeliveryUrl();
			} else {
				xmlCacheHelper.AddNewClient();
			}
		}

		private string GetKeyCodeWithoutPrefix(string keyCode) {
			return keyCode.Substring(6).ToUpper();
		}

		private void UpdateClientInfo(XmlNode node) {
			var attrs = node.Attributes;
			if (attrs != null) {
				var deferredAttributeNode = attrs[Constants.IS_DEFERRED_KEY];

				// A missing attribute gives false, and the comparison ignores case.
				IsDeferred = string.Equals(deferredAttributeNode?.Value, Constants.CHAR_TRUE_KEY, StringComparison.OrdinalIgnoreCase);
				var deferredVersion = attrs[Constants.DEFERRED_VERSION_KEY];
				DeferredVersion = deferredVersion?.Value ?? string.Empty;
				// The client name attribute is required. If it is absent, reading Value throws
				// NullReferenceException.
				ClientName = attrs[Constants.CLIENT_NAME_KEY].Value;
			}
		}
	}
}
