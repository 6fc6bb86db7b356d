/*
 * Requests the next item calculation by posting the caller's input to the URL from the formatter's
 * argument-free Post. It can do this as a blocking call through CallPost, or by returning the
 * client's Task from CallPostAsync. Both ask for a ResponseModel<TResult>.
 */
using Surpass.ExternalAdaptive.ApiSdk.Controllers.Interfaces;
using Surpass.ExternalAdaptive.ApiSdk.DataContracts.Response;
using Surpass.ExternalAdaptive.ApiSdk.Interfaces;
using Surpass.ExternalAdaptive.ApiSdk.UrlFormatters.Interfaces;
using System.Threading.Tasks;

namespace Surpass.ExternalAdaptive.ApiSdk.Controllers 
{
    public class NextItemCalculationResourceController : INextItemCalculationResourceController
    {
        private readonly IRestApiClient _restApiClient;
        private readonly INextItemCalculationResourceControllerUrlFormatter _nextItemCalculationResourceControllerUrlFormatter;

        internal NextItemCalculationResourceController(IRestApiClient restApiClient,
            INextItemCalculationResourceControllerUrlFormatter nextItemCalculationResourceControllerUrlFormatter)
        {
            _restApiClient = restApiClient;
            _nextItemCalculationResourceControllerUrlFormatter = nextItemCalculationResourceControllerUrlFormatter;
        }

        public ResponseModel<TResult> Post<TInput, TResult>(TInput input)
        {
            return _restApiClient.CallPost<ResponseModel<TResult>, TInput>(_nextItemCalculationResourceControllerUrlFormatter.Post(), input);
        }

        /// <summary>
        /// Not an async method. The formatter's Post runs on the calling thread before the task
        /// exists, so an exception from it is thrown straight to the caller instead of being stored
        /// in the returned Task.
        /// </summary>
        public Task<ResponseModel<TResult>> PostAsync<TInput, TResult>(TInput input)
        {
            return _restApiClient.CallPostAsync<ResponseModel<TResult>, TInput>(_nextItemCalculationResourceControllerUrlFormatter.Post(), input);
        }
    }
}
