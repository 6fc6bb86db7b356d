/*
 * Builds the relative path for fetching adaptive data; the form version is added to the path only
 * when one is given.
 */
using Surpass.ExternalAdaptive.ApiSdk.UrlFormatters.Interfaces;

namespace Surpass.ExternalAdaptive.ApiSdk.UrlFormatters
{
    internal class AdaptiveDataResourceControllerUrlFormatter : IAdaptiveDataResourceControllerUrlFormatter
    {
        public string Get(int testFormId, int sectionId, int? testFormVersion = null)
        {
            // Get(5, 2) gives "AdaptiveData/5/2", while Get(5, 2, 3) gives "AdaptiveData/5/3/2",
            // with the version placed between form and section.
            return testFormVersion == null 
                    ? $"AdaptiveData/{testFormId}/{sectionId}"
                    : $"AdaptiveData/{testFormId}/{testFormVersion}/{sectionId}";
        }
    }
}
