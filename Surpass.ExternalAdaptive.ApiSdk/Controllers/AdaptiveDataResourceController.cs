/*
 * Fetches adaptive data for one test form section. Get asks the URL formatter for an address built
 * from the form id, the section id and an optional version. It then hands that address to the REST
 * client for a GET, asking for a ResponseModel<TResult> back.
 */
using Surpass.ExternalAdaptive.ApiSdk.Controllers.Interfaces;
using Surpass.ExternalAdaptive.ApiSdk.DataContracts.Response;
using Surpass.ExternalAdaptive.ApiSdk.Interfaces;
using Surpass.ExternalAdaptive.ApiSdk.UrlFormatters.Interfaces;


namespace Surpass.ExternalAdaptive.ApiSdk.Controllers 
{
    public class AdaptiveDataResourceController : IAdaptiveDataResourceController
    {
        private readonly IRestApiClient _restApiClient;
        private readonly IAdaptiveDataResourceControllerUrlFormatter _adaptiveDataResourceControllerUrlFormatter;

        /// <summary>
        /// Internal because IRestApiClient and this formatter interface are internal, and a public
        /// constructor taking them would not compile.
        /// </summary>
        internal AdaptiveDataResourceController(IRestApiClient restApiClient,
            IAdaptiveDataResourceControllerUrlFormatter adaptiveDataResourceControllerUrlFormatter)
        {
            _restApiClient = restApiClient;
            _adaptiveDataResourceControllerUrlFormatter = adaptiveDataResourceControllerUrlFormatter;
        }

        public ResponseModel<TResult> Get<TResult>(int testFormId, int sectionId, int? testFormVersion = null)
        {
            var url = _adaptiveDataResourceControllerUrlFormatter.Get(testFormId, sectionId, testFormVersion);
            return _restApiClient.CallGet<ResponseModel<TResult>>(url);
        }
    }
}
