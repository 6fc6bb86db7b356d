/*
 * Gives the URL for test simulation posts, taking no arguments.
 */
namespace Surpass.ExternalAdaptive.ApiSdk.UrlFormatters.Interfaces
{
    internal interface ISimulateTestResourceControllerUrlFormatter
    {
        string Post();
    }
}
