/*
 * Posts an input object to the serialization endpoint and returns the decoded reply. The
 * formatter's parameterless Serialize call supplies the URL. The REST client sends the input as
 * the POST body and reads the answer as ResponseModel<TResult>. Both collaborators are injected
 * through an internal constructor and are kept in readonly fields.
 */
using Surpass.ExternalAdaptive.ApiSdk.Controllers.Interfaces;
using Surpass.ExternalAdaptive.ApiSdk.Interfaces;
using Surpass.ExternalAdaptive.ApiSdk.UrlFormatters.Interfaces;
using Surpass.ExternalAdaptive.ApiSdk.DataContracts.Response;

namespace Surpass.ExternalAdaptive.ApiSdk.Controllers
{
    public class AdaptiveDataSerializationResourseController : IAdaptiveDataSerializationResourseController
    {
        private readonly IRestApiClient _restApiClient;
        private readonly IAdaptiveDataSerializationResourseControllerUrlFormatter _adaptiveDataSerializationResourseControllerUrlFormatter;

        internal AdaptiveDataSerializationResourseController(IRestApiClient restApiClient, IAdaptiveDataSerializationResourseControllerUrlFormatter adaptiveDataSerializationResourseControllerUrlFormatter)
        {
            _restApiClient = restApiClient;
            _adaptiveDataSerializationResourseControllerUrlFormatter = adaptiveDataSerializationResourseControllerUrlFormatter;
        }

        /// <summary>
        /// TInput and TResult are chosen separately, so the posted shape and the returned shape are
        /// independent. The URL is built before the call, and the same input object is handed
        /// straight to CallPost.
        /// </summary>
        public ResponseModel<TResult> Serialize<TInput, TResult>(TInput input)
        {
            var url = _adaptiveDataSerializationResourseControllerUrlFormatter.Serialize();

            return _restApiClient.CallPost<ResponseModel<TResult>, TInput>(url, input);
        }
    }
}
