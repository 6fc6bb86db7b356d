/*
 * Builds and sends one tracking-pixel GET request. The constructor stores page and machine
 * details. Send turns them into fixed name/value pairs, appends them as a query string to the HTTP
 * or HTTPS endpoint, and fetches that URL through a client from the static WebClientFactory. The
 * downloaded bytes are not used.
 */
using System;
using System.Collections.Specialized;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using SecureClientCore.Logging;
using SecureClientCore.Utility;
using System.Linq;

namespace SecureClientCore.Analytics
{
	public class GoogleAnalyticsPageRequest : IGoogleAnalyticsPageRequest
	{
		/// <summary>
		/// Public and static, so setting another factory changes the client used by every later
		/// Send; each Send builds and disposes its own client.
		/// </summary>
		public static IWebClientFactory WebClientFactory = new WebClientFactory();

		public GoogleAnalyticsPageRequest(bool useSsl, string googleTrackingId,
			string visitorId, Uri pageUrl, string flashVersion, string screenResolution,
			string applicationName, string keyCodeSuffix)
		{
			UseSsl = useSsl;
			GoogleTrackingId = googleTrackingId;
			VisitorId = visitorId;
			PageUrl = pageUrl;
			FlashVersion = flashVersion;
			ScreenResolution = screenResolution;
			ApplicationName = applicationName;
			KeyCodeSuffix = keyCodeSuffix;
		}
		private bool UseSsl { get; set; }
		private string GoogleTrackingId { get; set; }
		private string VisitorId { get; set; }
		private Uri PageUrl { get; set; }
		private string FlashVersion { get; set; }
		private string ScreenResolution { get; set; }
		private string ApplicationName { get; set; }
		private string KeyCodeSuffix { get; set; }
		public void Send()
		{
			var requestParams = SetRequestParameters();
			string url = "http://www.google-analytics.com/__utm.gif";
			// UseSsl only switches scheme and host; the parameters sent are the same either way.
			if (UseSsl)
			{
				url = "https://ssl.google-analytics.com/__utm.gif";
			}
			// The using block disposes the client even if DownloadData throws, and the exception
			// still reaches the caller.
			using (IWebClient webClient = WebClientFactory.Build())
			{
				var uri = AttachParametersToRequest(new Uri(url), requestParams);
				webClient.DownloadData(uri);
			}
		}

		private NameValueCollection SetRequestParameters()
		{
			var pageUrlHost = PageUrl.Host;
			var pageUrlAbsolutePath = PageUrl.AbsolutePath;
			// Culture name of the calling thread, for example "en-GB".
			var Language = Thread.CurrentThread.CurrentCulture.Name;
			// Bits per pixel of the primary screen; 32 is sent under utmje as "32-bit".
			int screenResProfWidth = Screen.PrimaryScreen.BitsPerPixel;
			var reqParam = new NameValueCollection
			{
				{"utmwv", "1.3"},
				{"utms", "1"},
				{"utmn", "1"},
				{"utmhn", GoogleTrackingId},
				{"utmcr", VisitorId},
				{"utmp", pageUrlAbsolutePath},
				{"utmhid", pageUrlHost},
				{"AppName", ApplicationName},
				{"AppCodeName", "SURPASS"},
				{"utmscr", ScreenResolution},
				{"utmul", Language},
				{"utmfl", FlashVersion},
				{"utmje", screenResProfWidth.ToString() + "-bit"},
				{"KeyCodeSuffix", KeyCodeSuffix},
				{"utmr", pageUrlAbsolutePath},
				{"Query", PageUrl.Query.ToString()},
				{"utmdt", PageUrl.LocalPath}
			};
			return reqParam;
		}
		private Uri AttachParametersToRequest(Uri uri, NameValueCollection requestParams)
		{
			var paramsStringBuild = new StringBuilder();
			string paramConcat = "?";
			// The first pair gets "?" and the rest get "&", so pairs a=1 and b=2 give "?a=1&b=2";
			// values are appended without encoding.
			for (int i = 0; i < requestParams.Count; i++)
			{
				paramsStringBuild.Append(paramConcat + requestParams.AllKeys[i] + "=" +
										 requestParams[i]);
				paramConcat = "&";
			}
			// A null uri adds nothing, leaving only the query string.
			return new Uri((uri == null ? null : uri.ToString()) + paramsStringBuild);
		}
	}
}
