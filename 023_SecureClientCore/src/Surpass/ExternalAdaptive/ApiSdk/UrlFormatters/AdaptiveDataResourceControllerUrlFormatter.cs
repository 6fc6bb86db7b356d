/*
 * Builds the relative path for fetching adaptive data for a test form and version, adding a
 * section segment only when a section id is given.
 */
using Surpass.ExternalAdaptive.ApiSdk.UrlFormatters.Interfaces;

namespace Surpass.ExternalAdaptive.ApiSdk.UrlFormatters
{
    class AdaptiveDataResourceControllerUrlFormatter : IAdaptiveDataResourceControllerUrlFormatter
    {
        public string Get(int testFormId, int testFormVersion, int? sectionId = null)
        {
            // With a section, the placeholders are reordered so the version still comes before the
            // section. For example, Get(5, 2, 7) gives "api/v4/AdaptiveData/Get/5/2/Section/7".
            if (sectionId == null)
                return string.Format("api/v4/AdaptiveData/Get/{0}/{1}", testFormId, testFormVersion);
            else
                return string.Format("api/v4/AdaptiveData/Get/{0}/{2}/Section/{1}", testFormId, sectionId, testFormVersion);
        }
    }
}
