/*
 * Returns the fixed relative path that is posted to when requesting reporting.
 */
using Surpass.ExternalAdaptive.ApiSdk.UrlFormatters.Interfaces;

namespace Surpass.ExternalAdaptive.ApiSdk.UrlFormatters
{
    internal class ReportingResourceControllerUrlFormatter : IReportingResourceControllerUrlFormatter
    {
        public string Post()
        {
            return $"Reporting/Post";
        }
    }
}
