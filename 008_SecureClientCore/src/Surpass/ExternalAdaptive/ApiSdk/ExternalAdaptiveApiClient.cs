/*
 * Gives one entry point to the external adaptive REST API, with one property per resource
 * controller. Each controller is built on first access and then cached. They all share one
 * RestApiClient, itself built lazily from the base URL, so the constructor does no work or
 * checking. Each controller gets its own newly made URL formatter.
 */
using Surpass.ExternalAdaptive.ApiSdk.Controllers;
using Surpass.ExternalAdaptive.ApiSdk.Controllers.Interfaces;
using Surpass.ExternalAdaptive.ApiSdk.Interfaces;
using Surpass.ExternalAdaptive.ApiSdk.UrlFormatters;
using System;

namespace Surpass.ExternalAdaptive.ApiSdk
{
    public class ExternalAdaptiveApiClient : IExternalAdaptiveApiClient
    {
        /// <summary>
        /// Stored exactly as given; it is only normalized when the RestApiClient is first built.
        /// </summary>
        private readonly string _url;

        private RestApiClient _restApiClient;

        private IAdaptiveDataResourceController _adaptiveData;
        private IAdaptiveDataSerializationResourseController _adaptiveDataSerialization;
        private IItemPoolResourceController _itemPool;
        private INextItemCalculationResourceController _nextItemCalculation;
        private ISimulateTestResourceController _simulateTest;
        private IReportingResourceController _reporting;
        private IFileUploadResourceController _fileUpload;

        /// <summary>
        /// The ?? assignment builds the RestApiClient once, on the first controller access, and
        /// reuses it after that.
        /// </summary>
        private RestApiClient RestApiClient => _restApiClient ?? (_restApiClient = GetRestApiClient());

        /// <summary>
        /// The first read also triggers the RestApiClient build; later reads return the same
        /// controller instance.
        /// </summary>
        public IAdaptiveDataResourceController AdaptiveData => _adaptiveData ?? (_adaptiveData = new AdaptiveDataResourceController(RestApiClient, GetAdaptiveDataResourceControllerUrlFormatter()));
        public IAdaptiveDataSerializationResourseController AdaptiveDataSerialization => _adaptiveDataSerialization ?? (_adaptiveDataSerialization = new AdaptiveDataSerializationResourseController(RestApiClient, GetAdaptiveDataSerializationResourceControllerUrlFormatter()));
        public IFileUploadResourceController FileUpload => _fileUpload ?? (_fileUpload = new FileUploadResourceController(RestApiClient, GetFileUploadResourceControllerUrlFormatter()));
        public IItemPoolResourceController ItemPool => _itemPool ?? (_itemPool = new ItemPoolResourceController(RestApiClient, GetItemPoolResourceControllerUrlFormatter()));
        public INextItemCalculationResourceController NextItemCalculation => _nextItemCalculation ?? (_nextItemCalculation = new NextItemCalculationResourceController(RestApiClient, GetNextItemCalculationResourceControllerUrlFormatter()));
        public ISimulateTestResourceController SimulateTest => _simulateTest ?? (_simulateTest = new SimulateTestResourceController(RestApiClient, GetSimulateTestResourceControllerUrlFormatter()));
        public IReportingResourceController Reporting => _reporting ?? (_reporting = new ReportingResourceController(RestApiClient, GetReportingResourceControllerUrlFormatter()));

        public ExternalAdaptiveApiClient(string url)
        {
            // A null url is not caught here; the failure comes from TrimEnd when a controller is
            // first read.
            _url = url;
        }

        private RestApiClient GetRestApiClient()
        {
            return RestApiClient.Instance(string.Format("{0}/", _url.TrimEnd('/')));
        }

        /// <summary>
        /// Each getter makes a new formatter, but each runs only once per client because the
        /// controller that keeps it is cached.
        /// </summary>
        private FileUploadResourceControllerUrlFormatter GetFileUploadResourceControllerUrlFormatter() => new FileUploadResourceControllerUrlFormatter();
        private AdaptiveDataResourceControllerUrlFormatter GetAdaptiveDataResourceControllerUrlFormatter() => new AdaptiveDataResourceControllerUrlFormatter();
        private AdaptiveDataSerializationResourseControllerUrlFormatter GetAdaptiveDataSerializationResourceControllerUrlFormatter() => new AdaptiveDataSerializationResourseControllerUrlFormatter();
        private ItemPoolResourceControllerUrlFormatter GetItemPoolResourceControllerUrlFormatter() => new ItemPoolResourceControllerUrlFormatter();
        private NextItemCalculationResourceControllerUrlFormatter GetNextItemCalculationResourceControllerUrlFormatter() => new NextItemCalculationResourceControllerUrlFormatter();
        private SimulateTestResourceControllerUrlFormatter GetSimulateTestResourceControllerUrlFormatter() => new SimulateTestResourceControllerUrlFormatter();
        private ReportingResourceControllerUrlFormatter GetReportingResourceControllerUrlFormatter() => new ReportingResourceControllerUrlFormatter();
    }
}
