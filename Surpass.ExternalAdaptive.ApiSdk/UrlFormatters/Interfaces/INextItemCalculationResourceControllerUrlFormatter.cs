/*
 * Gives the URL for next item calculation posts, taking no arguments.
 */
namespace Surpass.ExternalAdaptive.ApiSdk.UrlFormatters.Interfaces
{
    internal interface INextItemCalculationResourceControllerUrlFormatter
    {
        string Post();
    }
}
