/*
 * Builds the item pool GET URL, where languageCode must be passed even though it may be null.
 */
namespace Surpass.ExternalAdaptive.ApiSdk.UrlFormatters.Interfaces
{
    internal interface IItemPoolResourceControllerUrlFormatter
    {
        string Get(int testFormId, int sectionId, string languageCode, int? testFormVersion = null);
    }
}
