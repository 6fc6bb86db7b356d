/*
 * Wraps three remote update services behind the updater's interfaces. AppUpdateProviderWebService
 * queries a central service with a fixed token, parses the returned version list, and saves
 * downloaded updates to storage. CCentral talks to the same kind of central service with a
 * caller-supplied key and can apply a proxy that it builds from XML settings. CLocal reports pings
 * and update outcomes to a helper service. Replies arrive as XML strings, which are scanned
 * element by element with DTD processing prohibited.
 */
namespace ZALNOLIA.Updater.Remote
{
	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using System.IO;
	using System.Net;
	using System.Xml;

	using ZALNOLIA.Updater.centralservice;
	using ZALNOLIA.Updater.Configuration;
	using ZALNOLIA.Updater.localservice;
	using ZALNOLIA.Utilities.Logging;

	internal class AppUpdateProviderWebService : AppUpdateProviderServiceBase, IUpdateProvider, IDisposable
	{
		#region Class Variables
		/// <summary>
		/// Created once in the constructor and released by Dispose, so this provider owns the
		/// service client.
		/// </summary>
		private readonly UpdateService _updateService;
		private bool _disposed;
		#endregion

		#region Constructors
		public AppUpdateProviderWebService(Utility.IStorage storage,
			WebProxy proxy, string webServiceUrl,
			int timeout) : base(storage)
		{
			// Url and Timeout are set before first use; without a proxy argument the client keeps
			// whatever proxy it defaults to.
			_updateService = new UpdateService() { Url = webServiceUrl, Timeout = timeout };

			if (proxy != null)
			{
				_updateService.Proxy = proxy;
			}
		}
		#endregion

		#region IUpdateProvider
		public decimal[] GetAvailableUpdateVersions(string programName, decimal currentVersion)
		{
			CLog.WriteDebug("Fetching available update versions from the web service");

			var stringXml = _updateService.GetAvailableUpdateVersions(CConstants.WEB_SERVICE_UPDATE_TOKEN, programName, currentVersion);
			CLog.WriteDebug("Web Service Output (stringXml): " + stringXml);

			// Turning the XML into versions is left to the inherited ParseVersionXml, so the
			// result format depends on that base method.
			return ParseVersionXml(stringXml);
		}

		public string GetUpdate(string programName, decimal currentVersion, decimal requiredVersion)
		{
			// The whole update arrives as one byte array in memory before anything is written.
			var update = _updateService.GetUpdate(CConstants.WEB_SERVICE_UPDATE_TOKEN,
				programName, currentVersion, requiredVersion);

			// save the update to the store
			return _storage.StoreByteArray(update, CConstants.DEFAULT_TEMPORARY_FILE_EXTENSION);
		}
		#endregion

		#region IDisposable
		/// <summary>
		/// Disposes of resources
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
		}

		/// <summary>
		/// Dispose method, called by the IDisposable implementation
		/// </summary>
		/// <param name="disposing">
		/// Whether we are calling the dispose method or not
		/// </param>
		protected virtual void Dispose(bool disposing)
		{
			// The client is disposed only on the first explicit call; later calls find _disposed
			// set and do nothing.
			if (!_disposed)
			{
				if (disposing)
				{
					_updateService?.Dispose();
				}
			}

			// Set outside the check, so even a call with disposing false marks the instance as
			// disposed.
			_disposed = true;
		}
		#endregion
	}

	internal class CCentral : ICentral
	{
		#region Class Variables
		private UpdateService _updateService;
		/// <summary>
		/// Caps SetLocalVersion at five calls to the service.
		/// </summary>
		private readonly int _maximumRetries = 5;
		#endregion

		#region Constructors
		public CCentral(string webServiceUrl, string proxyDetails, int timeout)
		{
			// The proxy is parsed before the client exists; a null result leaves the client's own
			// proxy setting in place.
			var proxySettings = this.ParseProxySettings(proxyDetails);

			_updateService = new UpdateService();
			_updateService.Url = webServiceUrl;
			_updateService.Timeout = timeout;

			if (proxySettings != null)
			{
				_updateService.Proxy = proxySettings;
			}
		}
		#endregion

		#region ICentral
		public decimal[] GetAvailableUpdateVersions(string commsKey, decimal currentVersion)
		{
			var versionsList = new List<string>();

			CLog.WriteDebug("Fetching available update versions: " +
				"CURRENT COMMS KEY: " + commsKey +
				" CURRENT VERSION: " + currentVersion.ToString());

			var stringXml = _updateService.GetAvailableUpdateVersionsForLocal(commsKey, currentVersion);

			CLog.WriteDebug("GetAvailableUpdateVersionsForLocal: " + stringXml);

			var xmlReader = new XmlTextReader(new StringReader(stringXml)) { DtdProcessing = DtdProcessing.Prohibit };

			// Every element named Version is collected, whatever its depth, in document order.
			while (xmlReader.Read())
			{
				// check each element to find one of interest
				if (xmlReader.NodeType == XmlNodeType.Element
					&& xmlReader.LocalName == "Version")
				{
					versionsList.Add(xmlReader.ReadString());
				}
			}

			xmlReader.Close();

			CLog.WriteDebug("Number of versions: " + versionsList.Count.ToString());

			if (versionsList.Count > 0)
			{
				// Parsing uses the invariant culture so a dot is always the decimal separator;
				// text that is not a number makes decimal.Parse throw. Sorting is numeric, not
				// textual: "1.2" and "1.10" become 1.2 and 1.10, ordered 1.10 then 1.2.
				var sortableArray = versionsList.ConvertAll(version => decimal.Parse(version, CultureInfo.InvariantCulture));
				sortableArray.Sort();
				return sortableArray.ToArray();
			}

			// No Version elements gives an empty array rather than null.
			return new decimal[0];
		}

		public byte[] GetUpdate(string commsKey, decimal currentVersion, decimal requiredVersion)
		{
			CLog.WriteDebug("Update fetching: " +
				"CURRENT COMMS KEY: " + commsKey +
				" CURRENT VERSION: " + currentVersion.ToString() +
				" REQUIRED VERSION: " + requiredVersion.ToString() +
				" URL: " + _updateService.Url.ToString(CultureInfo.InvariantCulture));

			return _updateService.GetUpdateForLocal(commsKey, currentVersion, requiredVersion);
		}

		public bool SetLocalVersion(string commsKey, decimal version)
		{
			var successful = false;
			var stringXml = string.Empty;
			var attempts = 0;
			var exceptionMessage = string.Empty;

			// The loop stops on the first call that does not throw, or after five attempts.
			while (attempts < _maximumRetries
				&& successful == false)
			{
				try
				{
					stringXml = _updateService.SetVersionForLocal(commsKey, version);
					successful = true;
				}
				catch (Exception exception)
				{
					exceptionMessage = exception.Message;
					// log it and return, in the hope that next time it doesn't error
					CLog.WriteDebug("SetVersionForLocal Exception ("
						+ attempts.ToString(CultureInfo.InvariantCulture)
						+ "/" + _maximumRetries.ToString(CultureInfo.InvariantCulture)
						+ "): " + exceptionMessage);
				}
				finally
				{
					attempts++;
				}
			}

			var localSuccessful = false;

			// If all five attempts throw, the reply is never parsed and the method returns false.
			if (successful)
			{
				CLog.WriteDebug("SetVersionForLocal returned: " + stringXml);

				var xmlReader = new XmlTextReader(new StringReader(stringXml)) { DtdProcessing = DtdProcessing.Prohibit };

				while (xmlReader.Read())
				{
					// check each element to find one of interest
					if ((xmlReader.NodeType == XmlNodeType.Element)
						&& (xmlReader.LocalName == "SetVersionResult"))
					{
						// The comparison ignores case, so "True" counts as success; when several
						// SetVersionResult elements appear, the last one decides. A missing
						// element leaves the result false.
						localSuccessful = xmlReader.ReadString().ToLower(CultureInfo.InvariantCulture) == "true";
					}
				}

				xmlReader.Close();
			}

			return localSuccessful;
		}
		#endregion

		#region Class Methods

		private WebProxy ParseProxySettings(string proxyXml)
		{
			var isProxySet = false;
			var proxyAddress = string.Empty;
			var proxyUserName = string.Empty;
			var proxyPassword = string.Empty;
			var proxyPort = -1;
			var proxyBypassLocal = false;

			var xmlReader = new XmlTextReader(new StringReader(proxyXml)) { DtdProcessing = DtdProcessing.Prohibit };

			while (xmlReader.Read())
			{
				// check each element to find one of interest
				if (xmlReader.NodeType == XmlNodeType.Element)
				{
					switch (xmlReader.LocalName)
					{
						// A value that bool.Parse rejects is logged and leaves the proxy switched
						// off.
						case "ApplyProxy":
							try
							{
								isProxySet = bool.Parse(xmlReader.ReadString());
							}
							catch (Exception exception)
							{
								CLog.WriteError("Error parsing ApplyProxy setting", exception);
							}
							break;
						case "ProxyAddress":
							proxyAddress = xmlReader.ReadString();
							break;
						case "ProxyPort":
							try
							{
								var portString = xmlReader.ReadString();

								// An empty port keeps -1, which later selects the constructor that
								// takes only an address.
								if (portString != string.Empty)
								{
									proxyPort = int.Parse(portString);
								}
							}
							catch (Exception exception)
							{
								CLog.WriteError("Error parsing ProxyPort setting", exception);
							}
							break;
						case "ProxyBypassLocal":
							try
							{
								proxyBypassLocal = bool.Parse(xmlReader.ReadString());
							}
							catch (Exception exception)
							{
								CLog.WriteError("Error parsing ProxyBypassLocal setting", exception);
							}
							break;
						case "ProxyUserName":
							proxyUserName = xmlReader.ReadString();
							break;
						case "ProxyPassword":
							proxyPassword = xmlReader.ReadString();
							break;
					}
				}
			}

			xmlReader.Close();

			// When ApplyProxy is absent or false, every other setting is ignored and null is
			// returned. For example, ApplyProxy "true" with ProxyPort "8080" gives a WebProxy
			// built from the address and port 8080.
			if (isProxySet)
			{
				WebProxy proxySettings;

				if (proxyPort != -1)
				{
					proxySettings = new WebProxy(proxyAddress, proxyPort);
				}
				else
				{
					proxySettings = new WebProxy(proxyAddress);
				}

				proxySettings.BypassProxyOnLocal = proxyBypassLocal;

				// Credentials are attached only when a user name is given; an empty password is
				// still passed along with it.
				if (proxyUserName != string.Empty)
				{
					proxySettings.Credentials = new NetworkCredential(proxyUserName, proxyPassword);
				}

				return proxySettings;
			}

			return null;
		}
		#endregion
	}

	internal class CLocal : ILocal
	{
		#region Class Variables
		private UpdateHelperService _service;
		#endregion

		#region Constructors
		public CLocal(string webServiceUrl, int timeout)
		{
			_service = new UpdateHelperService();
			_service.Url = webServiceUrl;
			_service.Timeout = timeout;
			CLog.WriteDebug("CLocal Called with Url: " +
				webServiceUrl +
				" and Timeout: " +
				timeout.ToString(CultureInfo.InvariantCulture));
		}
		#endregion

		#region ILocal

		public string Ping()
		{
			var response = string.Empty;
			var connectivity = false;
			var attempts = 0;
			var exceptionMessage = string.Empty;

			// Each failed ping is retried until the constant's limit; on success the loop ends
			// after a single call.
			while (attempts < CConstants.WEB_SERVICE_RETRY_COUNT
				&& connectivity == false)
			{
				try
				{
					response = _service.Ping();
					connectivity = true;
				}
				catch (Exception ex)
				{
					exceptionMessage = ex.Message;
				}
				finally
				{
					attempts++;
				}
			}

			if (!connectivity)
			{
				// When every attempt throws, callers get this fixed text in place of a service
				// reply.
				response = "No Connectivity";
			}

			return response;
		}

		public bool SetUpdateStatus(decimal version, bool succeeded, string reason)
		{
			CLog.WriteDebug("SetUpdateStatus Called: " +
				version.ToString(CultureInfo.InvariantCulture) +
				" : " +
				succeeded.ToString(CultureInfo.InvariantCulture) +
				" : " +
				reason);

			var stringXml = string.Empty;
			var serviceSuccessful = false;

			// Failures in the call or in reading its XML are both caught here and reported as
			// false.
			try
			{
				stringXml = _service.SetUpdateStatus(version, succeeded, reason);

				CLog.WriteDebug("SetUpdateStatus returned: " + stringXml);

				var xmlReader = new XmlTextReader(new StringReader(stringXml)) { DtdProcessing = DtdProcessing.Prohibit };

				while (xmlReader.Read())
				{
					// check each element to find one of interest
					if (xmlReader.NodeType == XmlNodeType.Element
						&& xmlReader.LocalName == "State")
					{
						// Success needs a State element whose text is "ok" in any case; the last
						// such element wins, and none at all yields false.
						serviceSuccessful = xmlReader.ReadString().ToLower(CultureInfo.InvariantCulture) == "ok";
					}
				}

				xmlReader.Close();
			}
			catch (Exception ex)
			{
				CLog.WriteDebug("SetUpdateStatus Exception: " + ex.Message);
				return false;
			}

			return serviceSuccessful;
		}
		#endregion
	}
}
