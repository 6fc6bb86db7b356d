/*
 * Supplies the fixed relative path to which next-item calculation requests are posted.
 */
using Surpass.ExternalAdaptive.ApiSdk.UrlFormatters.Interfaces;

namespace Surpass.ExternalAdaptive.ApiSdk.UrlFormatters
{
    class NextItemCalculationResourceControllerUrlFormatter : INextItemCalculationResourceControllerUrlFormatter
    {
        public string Post()
        {
            return string.Format("api/v4/NextItemCalculation/Post");
        }
    }
}
