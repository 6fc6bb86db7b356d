/*
 * Builds the relative path for fetching an item pool by form, version and examination, adding a
 * section segment when a section id is given.
 */
using Surpass.ExternalAdaptive.ApiSdk.UrlFormatters.Interfaces;

namespace Surpass.ExternalAdaptive.ApiSdk.UrlFormatters
{
    class ItemPoolResourceControllerUrlFormatter : IItemPoolResourceControllerUrlFormatter
    {
        public string Get(int testFormId, int testFormVersion, string examinationId, int? sectionId = null)
        {
            // A null examination id becomes an empty segment, so Get(5, 2, null) gives
            // "api/v4/ItemPool/Get/5/2/Examination/".
            examinationId = examinationId ?? string.Empty;

            // With a section, the reordered placeholders keep the version second, so Get(5, 2,
            // "E", 7) gives ".../Get/5/2/Examination/E/Section/7".
            if (sectionId == null)
                return string.Format("api/v4/ItemPool/Get/{0}/{1}/Examination/{2}", testFormId, testFormVersion, examinationId);
            else
                return string.Format("api/v4/ItemPool/Get/{0}/{3}/Examination/{1}/Section/{2}", testFormId, examinationId, sectionId, testFormVersion);
        }
    }
}
