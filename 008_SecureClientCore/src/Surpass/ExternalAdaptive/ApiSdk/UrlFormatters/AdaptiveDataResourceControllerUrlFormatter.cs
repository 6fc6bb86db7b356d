/*
 * Builds relative paths for the adaptive data Get endpoint from a test form id and version, with
 * an optional delivery method id.
 */
using Surpass.ExternalAdaptive.ApiSdk.UrlFormatters.Interfaces;

namespace Surpass.ExternalAdaptive.ApiSdk.UrlFormatters
{
    internal class AdaptiveDataResourceControllerUrlFormatter : IAdaptiveDataResourceControllerUrlFormatter
    {
        public string Get(int testFormId, int testFormVersion, int? deliveryMethodId = null)
        {
            // The delivery method id goes between form id and version, so Get(5, 2, 7) gives
            // "api/AdaptiveData/Get/5/7/2" and Get(5, 2) gives "api/AdaptiveData/Get/5/2".
            return deliveryMethodId == null
                ? string.Format("api/AdaptiveData/Get/{0}/{1}", testFormId, testFormVersion)
                : string.Format("api/AdaptiveData/Get/{0}/{1}/{2}", testFormId, deliveryMethodId, testFormVersion);
        }
    }
}
