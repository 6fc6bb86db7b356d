/*
 * Fetches a test form section's item pool. Get passes form id, section id, an optional language
 * code and an optional form version to the URL formatter. It then sends a GET to that URL through
 * the REST client, asking for a ResponseModel<TResult>.
 */
using Surpass.ExternalAdaptive.ApiSdk.Controllers.Interfaces;
using Surpass.ExternalAdaptive.ApiSdk.DataContracts.Response;
using Surpass.ExternalAdaptive.ApiSdk.Interfaces;
using Surpass.ExternalAdaptive.ApiSdk.UrlFormatters.Interfaces;

namespace Surpass.ExternalAdaptive.ApiSdk.Controllers 
{
    public class ItemPoolResourceController : IItemPoolResourceController
    {
        private readonly IRestApiClient _restApiClient;
        private readonly IItemPoolResourceControllerUrlFormatter _itemPoolResourceControllerUrlFormatter;

        internal ItemPoolResourceController(IRestApiClient restApiClient,
            IItemPoolResourceControllerUrlFormatter itemPoolResourceControllerUrlFormatter)
        {
            _restApiClient = restApiClient;
            _itemPoolResourceControllerUrlFormatter = itemPoolResourceControllerUrlFormatter;
        }

        /// <summary>
        /// A null languageCode is passed on as it is. The formatter's own languageCode parameter
        /// has no default, so this method always supplies one.
        /// </summary>
        public ResponseModel<TResult> Get<TResult>(int testFormId, int sectionId, string languageCode = null, int? testFormVersion = null)
        {
            var url = _itemPoolResourceControllerUrlFormatter.Get(testFormId, sectionId, languageCode, testFormVersion);
            return _restApiClient.CallGet<ResponseModel<TResult>>(url);
        }
    }
}
