/*
 * Gives the serialization endpoint URL, which needs no arguments.
 */
namespace Surpass.ExternalAdaptive.ApiSdk.UrlFormatters.Interfaces
{
    public interface IAdaptiveDataSerializationResourseControllerUrlFormatter
    {
        string Serialize();
    }
}
