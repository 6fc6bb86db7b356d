/*
 * Switches the process-wide TLS setting, through ServicePointManager, to TLS 1.2 when asked by
 * name. Failures are logged, not thrown.
 */
using System;
using System.Globalization;
using System.Net;

namespace ZALNOLIA.Updater
{
	public static class TlsManager
	{
		//
		// Summary:
		//     Transport Layer Security (TLS) 1.2 sheme.
		public const SecurityProtocolType Tls12 = SecurityProtocolType.Tls12;
		/// <summary>
		/// Returns true only for the exact, case-sensitive string "TLSv1.2". Null or empty input
		/// returns false without logging.
		/// </summary>
		public static bool SetTlsVersion(string tlsVersion)
		{
			bool result = false;
			try
			{
				if (!string.IsNullOrEmpty(tlsVersion))
				{
					if (tlsVersion == "TLSv1.2")
					{
						// Replaces the whole protocol set rather than adding TLS 1.2 to it.
						ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
						result = true;
					}
					else
					{
						global::ZALNOLIA.Utilities.Logging.CLog.WriteError(string.Format(CultureInfo.InvariantCulture, "non supported TlsVersion : {0}", tlsVersion));
					}
				}
			}
			catch (Exception ex)
			{
				global::ZALNOLIA.Utilities.Logging.CLog.WriteError("error while setting TLS protocol, still using default version 1.0 - Error: ", ex);
			}
			return result;
		}
	}
}
