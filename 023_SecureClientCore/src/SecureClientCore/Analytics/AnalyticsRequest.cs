/*
 * Sends one page-view hit to Google Analytics for the application. It reads server and tracking
 * settings from the constants factory, parses client machine details, and passes them with a new
 * visitor id to a GoogleAnalyticsPageRequest, whose Send issues the web request.
 */
namespace SecureClientCore.Analytics
{
    using SecureClientCore.Utility;
    using System;

    public static class AnalyticsRequest
    {
        public static IConstantsFactory ConstantsFactory = new CConstantsFactory();
        
        /// <summary>
        /// Sends the request to the Google Analytics End point.
        /// </summary>
        public static void SendRequest()
        {
            var machineInformation = new MachineInformation();
            var compatibilityInformation = new CCompatibilityInformation();

            // A new GUID is made on each call, so each hit reports a different visitor.
            var guid = Guid.NewGuid();

            var flash = string.Concat(ConstantsFactory.GetConstants().SERVER_ROOT, ConstantsFactory.GetConstants().SERVER_URL);

            string visitor = guid.ToString();

            string googleTrackingId = ConstantsFactory.GetConstants().GOOGLE_ANALYTICS_TRACKING_ID;
            string keycodesuffix = ConstantsFactory.GetConstants().KEY_CODE_SUFIX_REF;
           
            // This must run before the request is built, since FlashVersion and ScreenResolution
            // are unset until parsed.
            machineInformation.ParseXml(compatibilityInformation.ClientInformation);

            var request = new GoogleAnalyticsPageRequest(ConstantsFactory.GetConstants().GOOGLE_ANALYTICS_USE_SSL, googleTrackingId, visitor, new Uri(flash), machineInformation.FlashVersion, 
                machineInformation.ScreenResolution, "SecureClient", keycodesuffix);

            request.Send();
        }

    }
}
