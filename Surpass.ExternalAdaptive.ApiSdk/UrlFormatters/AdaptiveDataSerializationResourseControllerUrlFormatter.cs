/*
 * Returns the fixed relative path used to request adaptive data serialization.
 */
using Surpass.ExternalAdaptive.ApiSdk.UrlFormatters.Interfaces;

namespace Surpass.ExternalAdaptive.ApiSdk.UrlFormatters
{
    public class AdaptiveDataSerializationResourseControllerUrlFormatter : IAdaptiveDataSerializationResourseControllerUrlFormatter
    {
        public string Serialize()
        {
            return $"AdaptiveDataSerialization/Serialize";
        }
    }
}
