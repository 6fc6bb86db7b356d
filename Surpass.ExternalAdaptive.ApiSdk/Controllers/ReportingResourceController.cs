/*
 * Posts a reporting request. The URL comes from the formatter's argument-free Post, and the input
 * goes through the REST client's CallPost, which is asked for a ResponseModel<TResult>.
 */
using Surpass.ExternalAdaptive.ApiSdk.Controllers.Interfaces;
using Surpass.ExternalAdaptive.ApiSdk.DataContracts.Response;
using Surpass.ExternalAdaptive.ApiSdk.Interfaces;
using Surpass.ExternalAdaptive.ApiSdk.UrlFormatters.Interfaces;


namespace Surpass.ExternalAdaptive.ApiSdk.Controllers 
{
    public class ReportingResourceController : IReportingResourceController
    {
        private readonly IRestApiClient _restApiClient;
        private readonly IReportingResourceControllerUrlFormatter _reportingResourceControllerUrlFormatter;

        /// <summary>
        /// Internal because IRestApiClient and the formatter interface are internal, so a public
        /// constructor using them would fail to compile.
        /// </summary>
        internal ReportingResourceController(IRestApiClient restApiClient,
            IReportingResourceControllerUrlFormatter reportingResourceControllerUrlFormatter)
        {
            _restApiClient = restApiClient;
            _reportingResourceControllerUrlFormatter = reportingResourceControllerUrlFormatter;
        }

        public ResponseModel<TResult> Post<TInput, TResult>(TInput input)
        {
            return _restApiClient.CallPost<ResponseModel<TResult>, TInput>(_reportingResourceControllerUrlFormatter.Post(), input);
        }
    }
}
