/*
 * Supplies the fixed relative path for posting test simulation requests.
 */
using Surpass.ExternalAdaptive.ApiSdk.UrlFormatters.Interfaces;

namespace Surpass.ExternalAdaptive.ApiSdk.UrlFormatters
{
    class SimulateTestResourceControllerUrlFormatter : ISimulateTestResourceControllerUrlFormatter
    {
        public string Post()
        {
            return string.Format("api/v4/SimulateTest/Post");
        }
    }
}
