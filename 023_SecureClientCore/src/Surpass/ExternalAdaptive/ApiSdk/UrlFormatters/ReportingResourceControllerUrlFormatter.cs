/*
 * Supplies the fixed relative path for posting reporting requests.
 */
using Surpass.ExternalAdaptive.ApiSdk.UrlFormatters.Interfaces;

namespace Surpass.ExternalAdaptive.ApiSdk.UrlFormatters
{
    class ReportingResourceControllerUrlFormatter : IReportingResourceControllerUrlFormatter
    {
        public string Post()
        {
            return string.Format("api/v4/Reporting/Post");
        }
    }
}
