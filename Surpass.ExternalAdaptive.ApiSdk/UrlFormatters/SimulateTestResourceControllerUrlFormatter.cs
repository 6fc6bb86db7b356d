/*
 * Returns the fixed relative path that is posted to when requesting a test simulation.
 */
using Surpass.ExternalAdaptive.ApiSdk.UrlFormatters.Interfaces;

namespace Surpass.ExternalAdaptive.ApiSdk.UrlFormatters
{
    internal class SimulateTestResourceControllerUrlFormatter : ISimulateTestResourceControllerUrlFormatter
    {
        public string Post()
        {
            return $"SimulateTest/Post";
        }
    }
}
