/*
 * Builds the relative path for fetching an item pool in a given language, and inserts the form
 * version only when one is given.
 */
using Surpass.ExternalAdaptive.ApiSdk.UrlFormatters.Interfaces;

namespace Surpass.ExternalAdaptive.ApiSdk.UrlFormatters
{
    internal class ItemPoolResourceControllerUrlFormatter : IItemPoolResourceControllerUrlFormatter
    {
        public string Get(int testFormId, int sectionId, string languageCode, int? testFormVersion = null)
        {
            // A null language becomes empty, so the path then ends in a slash, for example
            // "ItemPool/5/2/".
            var language = languageCode ?? string.Empty;

            return testFormVersion == null 
                    ? $"ItemPool/{testFormId}/{sectionId}/{language}"
                    : $"ItemPool/{testFormId}/{testFormVersion}/{sectionId}/{language}";
        }
    }
}
