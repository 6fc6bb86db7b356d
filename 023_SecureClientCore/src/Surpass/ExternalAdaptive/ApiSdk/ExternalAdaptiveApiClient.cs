using System;
using Surpass.ExternalAdaptive.ApiSdk.Controllers;
using Surpass.ExternalAdaptive.ApiSdk.Controllers.Interfaces;
using Surpass.ExternalAdaptive.ApiSdk.Interfaces;
using Surpass.ExternalAdaptive.ApiSdk.UrlFormatters;

namespace Surpass.ExternalAdaptive.ApiSdk
{
    /// <summary>
    /// External Adaptive Client
    /// </summary>
    public class ExternalAdaptiveApiClient : IExternalAdaptiveApiClient
    {
        /// <summary>
        /// Api root url, i.e: "http://localhost:5000/api/v1"
        /// </summary>
        private readonly string _url;

        /// <summary>
        /// Restful api client which contains all API calls to the remote REST API
        /// </summary>
        private RestApiClient _restApiClient;

        /// <summary>
        /// Adaptive Data Api Client
        /// </summary>
        private IAdaptiveDataResourceController _adaptiveData;

        /// <summary>
        /// Adaptive Data Serialization Api Client
        /// </summary>
        private IAdaptiveDataSerializationResourseController _adaptiveDataSerialization;


        /// <summary>
        /// Item Pool Api Client
        /// </summary>
        private IItemPoolResourceController _itemPool;

        /// <summary>
        /// Next Item Calculation Api Client
        /// </summary>
        private INextItemCalculationResourceController _nextItemCalculation;

        /// <summary>
        /// Simulate Adaptive Test Controller
        /// </summary>
        private ISimulateTestResourceController _simulateTest;

        /// <summary>
        /// Reporting Adaptive Test Controller
        /// </summary>
        private IReportingResourceController _reporting;

        /// <summary>
        /// File Upload Api client
        /// </summary>
        private IFileUploadResourceController _fileUpload;

        /// <summary>
        /// Creates a RestApiClient instance
        /// </summary>
        /// <returns>RestApiClient after setting url to the api endpoint</returns>
        private RestApiClient BuildRestApiClient()
        {
            return RestApiClient.Instance($"{_url.TrimEnd('/')}");
        }

        /// <summary>
        /// Singleton RestApiClient
        /// </summary>
        private RestApiClient RestApiClient => _restApiClient ?? (_restApiClient = BuildRestApiClient());

        /// <summary>
        /// Gets the AdaptiveDataController object.
        /// </summary>
        /// <returns> The AdaptiveDataController object.</returns>
        public IAdaptiveDataResourceController AdaptiveData => _adaptiveData ?? (_adaptiveData = new AdaptiveDataResourceController(RestApiClient, BuildAdaptiveDataResourceControllerUrlFormatter()));

        /// <summary>
        /// Gets the AdaptiveDataSerializationResourceController object.
        /// </summary>
        /// <returns> The AdaptiveDataSerializationResourceController object.</returns>
        public IAdaptiveDataSerializationResourseController AdaptiveDataSerialization => _adaptiveDataSerialization ?? (_adaptiveDataSerialization = new AdaptiveDataSerializationResourseController(RestApiClient, BuildAdaptiveDataSerializationResourseControllerUrlFormatter()));
        
        /// <summary>
        /// Gets the FileUploadResourceController object.
        /// </summary>
        /// <returns> The FileUploadResourceController object.</returns>
        public IFileUploadResourceController FileUpload => _fileUpload ?? (_fileUpload = new FileUploadResourceController(RestApiClient, BuildFileUploadResourceControllerUrlFormatter()));

        /// <summary>
        /// Gets the ItemPoolResourceController object.
        /// </summary>
        /// <returns> The ItemPoolResourceController object.</returns>
        public IItemPoolResourceController ItemPool => _itemPool ?? (_itemPool = new ItemPoolResourceController(RestApiClient, BuildItemPoolResourceControllerUrlFormatter()));

        /// <summary>
        /// Gets the NextItemCalculationResourceController object.
        /// </summary>
        /// <returns> The NextItemCalculationResourceController object.</returns>
        public INextItemCalculationResourceController NextItemCalculation => _nextItemCalculation ?? (_nextItemCalculation = new NextItemCalculationResourceController(RestApiClient, BuildNextItemCalculationResourceControllerUrlFormatter()));

        /// <summary>
        /// Gets the SimulateTestResourceController object.
        /// </summary>
        /// <returns> The SimulateTestResourceController object.</returns>
        public ISimulateTestResourceController SimulateTest => _simulateTest ?? (_simulateTest = new SimulateTestResourceController(RestApiClient, BuildSimulateTestResourceControllerUrlFormatter()));
        
         /// <summary>
        /// Gets the ReportingResourceController object.
        /// </summary>
        /// <returns> The ReportingResourceController object.</returns>
        public IReportingResourceController Reporting => _reporting ?? (_reporting = new ReportingResourceController(RestApiClient, BuildReportingResourceControllerUrlFormatter()));


        /// <summary>
        /// Creates a Client to access External Adaptive Client App
        /// </summary>
        /// <param name="url">Api root url, i.e: "http://localhost:5000/api/v1"</param>
        public ExternalAdaptiveApiClient(string url)
        {
            // The url is stored as given and not checked. Nothing contacts the server until a
            // controller property is first read, so a bad or null url only shows up then.
            _url = url;
        }

        /// <summary>
        /// Creates a FileUploadResourceControllerUrlFormatter instance.
        /// </summary>
        /// <returns>The FileUploadResourceControllerUrlFormatter object.</returns>
        private FileUploadResourceControllerUrlFormatter BuildFileUploadResourceControllerUrlFormatter()
        {
            // A new formatter per call, but FileUpload caches its controller, so this runs once
            // per client.
            return new FileUploadResourceControllerUrlFormatter();
        }

        /// <summary>
        /// Creates a AdaptiveDataResourceControllerUrlFormatter instance.
        /// </summary>
        /// <returns>The AdaptiveDataResourceControllerUrlFormatter object.</returns>
        private AdaptiveDataResourceControllerUrlFormatter BuildAdaptiveDataResourceControllerUrlFormatter()
        {
            // Called only when AdaptiveData is first read; the controller is then cached, so one
            // formatter serves that client.
            return new AdaptiveDataResourceControllerUrlFormatter();
        }

        /// <summary>
        /// Creates a AdaptiveDataSerializationResourseControllerUrlFormatter instance.
        /// </summary>
        /// <returns>The AdaptiveDataSerializationResourseControllerUrlFormatter object.</returns>
        private AdaptiveDataSerializationResourseControllerUrlFormatter BuildAdaptiveDataSerializationResourseControllerUrlFormatter()
        {
            // Called only when AdaptiveDataSerialization is first read; the controller keeps this
            // instance for the life of the client.
            return new AdaptiveDataSerializationResourseControllerUrlFormatter();
        }

        /// <summary>
        /// Creates a ItemPoolResourceControllerUrlFormatter instance.
        /// </summary>
        /// <returns>The ItemPoolResourceControllerUrlFormatter object.</returns>
        private ItemPoolResourceControllerUrlFormatter  BuildItemPoolResourceControllerUrlFormatter()
        {
            // Called only when ItemPool is first read; each controller gets its own formatter,
            // none is shared.
            return new ItemPoolResourceControllerUrlFormatter();
        }

        /// <summary>
        /// Creates a NextItemCalculationResourceControllerUrlFormatter instance.
        /// </summary>
        /// <returns>The NextItemCalculationResourceControllerUrlFormatter object.</returns>
        private NextItemCalculationResourceControllerUrlFormatter  BuildNextItemCalculationResourceControllerUrlFormatter()
        {
            // Called only when NextItemCalculation is first read; the cached controller keeps this
            // instance afterwards.
            return new NextItemCalculationResourceControllerUrlFormatter();
        }

        /// <summary>
        /// Creates a SimulateTestResourceControllerUrlFormatter instance.
        /// </summary>
        /// <returns>The SimulateTestResourceControllerUrlFormatter object.</returns>
        private SimulateTestResourceControllerUrlFormatter BuildSimulateTestResourceControllerUrlFormatter()
        {
            // Called only when SimulateTest is first read; later reads reuse the cached controller
            // and this formatter.
            return new SimulateTestResourceControllerUrlFormatter();
        }

        /// <summary>
        /// Creates a ReportingResourceControllerUrlFormatter instance.
        /// </summary>
        /// <returns>The ReportingResourceControllerUrlFormatter  object.</returns>
        private ReportingResourceControllerUrlFormatter  BuildReportingResourceControllerUrlFormatter()
        {
            // Called only when Reporting is first read; the cached controller keeps this instance
            // for the life of the client.
            return new ReportingResourceControllerUrlFormatter();
        }

    }
}
