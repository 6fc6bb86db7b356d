/*
 * Builds the relative path for the item pool Get endpoint from the test form, section and session,
 * optionally with the previous item.
 */
using Surpass.ExternalAdaptive.ApiSdk.UrlFormatters.Interfaces;

namespace Surpass.ExternalAdaptive.ApiSdk.UrlFormatters
{
    internal class ItemPoolResourceControllerUrlFormatter : IItemPoolResourceControllerUrlFormatter
    {
        public string Get(int testFormId, int sectionId, string sessionId, int? previousItemId = null)
        {
            // A null session id leaves a trailing slash, so Get(3, 4, null) gives
            // "api/ItemPool/Get/3/4/".
            var sessionIdParameter = sessionId ?? string.Empty; 
            // The previous item id goes right after the form id, so Get(3, 4, "s", 9) gives
            // "api/ItemPool/Get/3/9/4/s".
            return !previousItemId.HasValue
                ? string.Format("api/ItemPool/Get/{0}/{1}/{2}", testFormId, sectionId, sessionIdParameter)
                : $"api/ItemPool/Get/{testFormId}/{previousItemId}/{sectionId}/{sessionIdParameter}";
        }
    }
}
