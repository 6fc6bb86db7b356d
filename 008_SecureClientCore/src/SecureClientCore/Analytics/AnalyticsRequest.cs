/*
 * Sends one analytics page hit: it reads client information into a MachineInformation, then builds
 * a GoogleAnalyticsPageRequest from configured constants and those readings, with SSL on.
 */
using System;
using System.Reflection;
using SecureClientCore.Logging;
using SecureClientCore.Utility;
using SecureClientCore.Model.Html;
using ICSharpCode.SharpZipLib.Zip;

namespace SecureClientCore.Analytics
{
	public static class AnalyticsRequest
	{
		/// <summary>
		/// Public and static, so replacing it before SendRequest changes where the server root,
		/// URL, tracking id and key code suffix come from.
		/// </summary>
		public static IConstantsFactory ConstantsFactory = new CConstantsFactory();

		public static void SendRequest()
		{
			var clientInformation = new CCompatibilityInformation();

			var machineInformation = new MachineInformation();
			// ParseXml logs and rethrows on malformed XML, so a parse failure stops the send here.
			machineInformation.ParseXml(clientInformation.ClientInformation);
			// A new random id is made on every call, so separate calls never share a visitor id.
			var visitorId = Guid.NewGuid();
			// The two constants are joined as they are, so any slash between them must already be
			// in one of them.
			var pageUrl = ConstantsFactory.GetConstants().SERVER_ROOT + ConstantsFactory.GetConstants().SERVER_URL;
			var googleTrackingId = ConstantsFactory.GetConstants().GOOGLE_ANALYTICS_TRACKING_ID;
			var visitorIdString = visitorId.ToString();
			var keyCodeSufixRef = ConstantsFactory.GetConstants().KEY_CODE_SUFIX_REF;
			var googleAnalyticsPageRequest = new GoogleAnalyticsPageRequest(
			true, googleTrackingId, visitorIdString, new Uri(pageUrl),
			machineInformation.FlashVersion, machineInformation.ScreenResolution, Assembly.GetExecutingAssembly().GetName().Name, keyCodeSufixRef);
			googleAnalyticsPageRequest.Send();
		}
	}
}
