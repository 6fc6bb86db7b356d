/*
 * Builds and sends a single Google Analytics tracking request as an HTTP GET for the __utm.gif
 * image. The constructor stores page and client details. Send gathers them, with the current
 * culture and the primary screen's colour depth, into query parameters and joins them onto the
 * base address. It then downloads the response through a client from the shared factory and
 * disposes that client afterwards.
 */
namespace SecureClientCore.Analytics
{
    using System;
    using System.Collections.Specialized;
    using System.Text;
    using global::SecureClientCore.Utility;

    public class GoogleAnalyticsPageRequest : IGoogleAnalyticsPageRequest
    {
        /// <summary>
        /// This field is public and static, so assigning a different factory changes the client
        /// used by every later Send.
        /// </summary>
        public static IWebClientFactory WebClientFactory = new WebClientFactory();

        public GoogleAnalyticsPageRequest(bool useSsl, string googleTrackingId, string visitorId, Uri pageUrl, string flashVersion, string screenResolution, string applicationName, string keyCodeSuffix)
        {
            this.UseSsl = useSsl;
            this.GoogleTrackingId = googleTrackingId;
            this.VisitorId = visitorId;
            this.PageUrl = pageUrl;
            this.FlashVersion = flashVersion;
            this.ScreenResolution = screenResolution;
            this.ApplicationName = applicationName;
            this.KeyCodeSuffix = keyCodeSuffix;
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
            var parameters = this.BuildParameters();
            var baseUrl = "http";

            if (UseSsl)
            {
                baseUrl += "s";
            }

            baseUrl += "://www.google-analytics.com/__utm.gif";

            using (var webClient = WebClientFactory.Build())
            {
                var uri = this.BuildUri(new Uri(baseUrl), parameters);
                // The downloaded bytes are discarded, since only issuing the request matters, and
                // any network failure propagates from here.
                webClient.DownloadData(uri);
            }
        }

        private NameValueCollection BuildParameters()
        {
            var hostName = this.PageUrl.Host;
            string browserUrl = this.PageUrl.AbsolutePath;

            var langCode = System.Threading.Thread.CurrentThread.CurrentCulture.Name;
            var colorDepth = System.Windows.Forms.Screen.PrimaryScreen.BitsPerPixel;

            // NameValueCollection.Add appends to an existing key, so the repeated utmhid and utmhn
            // keys each become one entry whose values are joined by a comma, for example
            // utmhid=en-GB,?a=1.
            return new NameValueCollection
            {
                {"utmwv", "5.1.6"},

                {"utmac", this.GoogleTrackingId},

                {"utmdt", this.GoogleTrackingId},
                {"utmvid", this.VisitorId},
                {"utmp", browserUrl},
                {"utmhn", hostName},
                {"utmn", this.ApplicationName},
                {"utmcs", "UTF-8"},
                {"utmsr", this.ScreenResolution},
                {"utmhid", langCode},
                {"utmul", this.FlashVersion},
                {"utmje", colorDepth + @"-bits"},
                {"utmk", this.KeyCodeSuffix},
                {"utmt", browserUrl},
                {"utmhid", this.PageUrl.Query},
                {"utmhn", this.PageUrl.LocalPath}

            };
        }

        private Uri BuildUri(Uri uri, NameValueCollection parameters)
        {
            var sb = new StringBuilder();
            var seperator = string.Empty;

            // The loop indexes over distinct keys, so keys a and b with values 1 and 2 build
            // a=1&b=2, with the separator empty only before the first pair.
            for (var i = 0; i < parameters.Count; i++)
            {
                sb.Append(seperator + parameters.AllKeys[i] + "=" + parameters[i]);
                seperator = "&";
            }

            return new Uri((uri == null ? null : uri.ToString()) + "?" + sb);
        }
    }
}
