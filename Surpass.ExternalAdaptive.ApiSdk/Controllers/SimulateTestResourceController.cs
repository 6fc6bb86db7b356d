/*
 * Posts a test simulation request to the URL from the formatter's argument-free Post through the
 * REST client. It reads the reply as a ResponseModel that wraps an IEnumerable<TResult>.
 */
using Surpass.ExternalAdaptive.ApiSdk.Controllers.Interfaces;
using Surpass.ExternalAdaptive.ApiSdk.DataContracts.Response;
using Surpass.ExternalAdaptive.ApiSdk.Interfaces;
using Surpass.ExternalAdaptive.ApiSdk.UrlFormatters.Interfaces;
using System.Collections.Generic;


namespace Surpass.ExternalAdaptive.ApiSdk.Controllers 
{
    public class SimulateTestResourceController : ISimulateTestResourceController
    {
        private readonly IRestApiClient _restApiClient;
        private readonly ISimulateTestResourceControllerUrlFormatter _simulateTestResourceControllerUrlFormatter;

        internal SimulateTestResourceController(IRestApiClient restApiClient,
            ISimulateTestResourceControllerUrlFormatter simulateTestResourceControllerUrlFormatter)
        {
            _restApiClient = restApiClient;
            _simulateTestResourceControllerUrlFormatter = simulateTestResourceControllerUrlFormatter;
        }

        /// <summary>
        /// The caller names only the element type, and the collection wrapping is added here, so
        /// TResult must describe one element of the returned sequence.
        /// </summary>
        public ResponseModel<IEnumerable<TResult>> Post<TInput, TResult>(TInput input)
        {
            return _restApiClient.CallPost<ResponseModel<IEnumerable<TResult>>, TInput>(_simulateTestResourceControllerUrlFormatter.Post(), input);
        }
    }
}
