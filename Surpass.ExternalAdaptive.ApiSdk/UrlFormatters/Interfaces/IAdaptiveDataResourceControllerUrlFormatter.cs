/*
 * Builds the adaptive data GET URL, where the form version may be left out.
 */
namespace Surpass.ExternalAdaptive.ApiSdk.UrlFormatters.Interfaces
{
    internal interface IAdaptiveDataResourceControllerUrlFormatter
    {
        string Get(int testFormId, int sectionId, int? testFormVersion = null);
    }
}
