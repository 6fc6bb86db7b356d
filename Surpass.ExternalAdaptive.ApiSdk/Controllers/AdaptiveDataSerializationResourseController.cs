/*
 * Sends an object to the adaptive data serialization endpoint. Serialize takes its URL from the
 * formatter, which needs no arguments, and posts the input through the REST client, asking for a
 * ResponseModel<TResult> in return.
 */
using Surpass.ExternalAdaptive.ApiSdk.Controllers.Interfaces;
using Surpass.ExternalAdaptive.ApiSdk.DataContracts.Response;
using Surpass.ExternalAdaptive.ApiSdk.Interfaces;
using Surpass.ExternalAdaptive.ApiSdk.UrlFormatters.Interfaces;


namespace Surpass.ExternalAdaptive.ApiSdk.Controllers 
{
    public class AdaptiveDataSerializationResourseController : IAdaptiveDataSerializationResourseController
    {
        private readonly IRestApiClient _restApiClient;
        private readonly IAdaptiveDataSerializationResourseControllerUrlFormatter _adaptiveDataSerializationResourseControllerUrlFormatter;

        /// <summary>
        /// Internal since IRestApiClient is internal and cannot appear in a public constructor's
        /// parameters.
        /// </summary>
        internal AdaptiveDataSerializationResourseController(IRestApiClient restApiClient,
            IAdaptiveDataSerializationResourseControllerUrlFormatter adaptiveDataSerializationResourseControllerUrlFormatter)
        {
            _restApiClient = restApiClient;
            _adaptiveDataSerializationResourseControllerUrlFormatter = adaptiveDataSerializationResourseControllerUrlFormatter;
        }

        /// <summary>
        /// TInput comes first here but second in CallPost, whose type arguments run result first,
        /// then input.
        /// </summary>
        public ResponseModel<TResult> Serialize<TInput, TResult>(TInput input)
        {
            var url = _adaptiveDataSerializationResourseControllerUrlFormatter.Serialize();
            return _restApiClient.CallPost<ResponseModel<TResult>, TInput>(url, input);
        }
    }
}
