/*
 * Returns the fixed relative path that is posted to when requesting the next item calculation.
 */
using Surpass.ExternalAdaptive.ApiSdk.UrlFormatters.Interfaces;

namespace Surpass.ExternalAdaptive.ApiSdk.UrlFormatters
{
    internal class NextItemCalculationResourceControllerUrlFormatter : INextItemCalculationResourceControllerUrlFormatter
    {
        public string Post()
        {
            return $"NextItemCalculation/Post";
        }
    }
}
