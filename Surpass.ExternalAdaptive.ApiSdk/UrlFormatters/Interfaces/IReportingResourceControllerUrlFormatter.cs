/*
 * Gives the URL for reporting posts, taking no arguments.
 */
namespace Surpass.ExternalAdaptive.ApiSdk.UrlFormatters.Interfaces
{
    internal interface IReportingResourceControllerUrlFormatter
    {
        string Post();
    }
}
