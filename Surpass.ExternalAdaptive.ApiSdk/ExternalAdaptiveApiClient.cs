/*
 * Hands out one controller per API resource, each built lazily from a shared RestApiClient and its
 * own URL formatter. No HTTP client exists until a controller is first requested. At that point
 * the base URL is normalised to end in "/api/", and RestApiClient.Instance returns the client
 * cached for that exact string, so several ExternalAdaptiveApiClient objects given the same URL
 * share one HttpClient. Each controller is then kept in its field and returned again on later
 * reads.
 */
using Surpass.ExternalAdaptive.ApiSdk.Controllers;
using Surpass.ExternalAdaptive.ApiSdk.Controllers.Interfaces;
using Surpass.ExternalAdaptive.ApiSdk.Interfaces;
using Surpass.ExternalAdaptive.ApiSdk.UrlFormatters;

namespace Surpass.ExternalAdaptive.ApiSdk
{
    /// <inheritdoc />
    public class ExternalAdaptiveApiClient : IExternalAdaptiveApiClient
    {
        /// <summary>
        /// The base url for the Adaptibe Api service
        /// e.g http://localhost/ExternalAdaptive.ApiService/
        /// </summary>
        private readonly string _url;
        /// <summary>
        /// Stays null until some controller is first requested through the RestApiClient property.
        /// </summary>
        private RestApiClient _restApiClient;
        private IAdaptiveDataResourceController _adaptiveData;
        private IAdaptiveDataSerializationResourseController _adaptiveDataSerialization;
        private IItemPoolResourceController _itemPool;
        private INextItemCalculationResourceController _nextItemCalculation;
        private ISimulateTestResourceController _simulateTest;
        private IReportingResourceController _reporting;
        private IFileUploadResourceController _fileUpload;

        /// <summary>
        /// The null-coalescing assignment runs GetRestApiClient once per instance; later reads
        /// reuse the stored client.
        /// </summary>
        private RestApiClient RestApiClient => _restApiClient ?? (_restApiClient = GetRestApiClient());

        /// <inheritdoc />
        public IAdaptiveDataResourceController AdaptiveData
        {
            get
            {
                // Created on the first read and cached in the field, so later reads on this client
                // return the same controller; every other controller property follows this
                // pattern.
                return _adaptiveData ?? (_adaptiveData = new AdaptiveDataResourceController(RestApiClient,
                           GetAdaptiveDataResourceControllerUrlFormatter()));
            }
        }

        /// <inheritdoc />
        public IAdaptiveDataSerializationResourseController AdaptiveDataSerialization
        {
            get
            {
                return _adaptiveDataSerialization ?? (_adaptiveDataSerialization =
                           new AdaptiveDataSerializationResourseController(RestApiClient,
                               GetAdaptiveDataSerializationResourceControllerUrlFormatter()));
            }
        }

        /// <inheritdoc />
        public IFileUploadResourceController FileUpload
        {
            get
            {
                return _fileUpload ?? (_fileUpload = new FileUploadResourceController(RestApiClient,
                           GetFileUploadResourceControllerUrlFormatter()));
            }
        }

        /// <inheritdoc />
        public IItemPoolResourceController ItemPool
        {
            get
            {
                return _itemPool ?? (_itemPool = new ItemPoolResourceController(RestApiClient,
                           GetItemPoolResourceControllerUrlFormatter()));
            }
        }

        /// <inheritdoc />
        public INextItemCalculationResourceController NextItemCalculation
        {
            get
            {
                return _nextItemCalculation ?? (_nextItemCalculation = new NextItemCalculationResourceController(
                           RestApiClient,
                           GetNextItemCalculationResourceControllerUrlFormatter()));
            }
        }

        /// <inheritdoc />

        public ISimulateTestResourceController SimulateTest
        {
            get
            {
                return _simulateTest ?? (_simulateTest =
                           new SimulateTestResourceController(RestApiClient,
                               GetSimulateTestResourceControllerUrlFormatter()));
            }
        }

        /// <inheritdoc />
        public IReportingResourceController Reporting
        {
            get
            {
                return _reporting ?? (_reporting = new ReportingResourceController(RestApiClient,
                           GetReportingResourceControllerUrlFormatter()));
            }
        }

        /// <param name="url">
        /// The url to the external adaptive api service
        /// e.g http://localhost/ExternalAdaptive.ApiService/
        /// </param>
        public ExternalAdaptiveApiClient(string url)
        {
            // The URL is only stored here; a null URL fails later, when GetRestApiClient calls
            // TrimEnd on it during the first controller request.
            _url = url;
        }

        /// <summary>
        /// Return a RestApiClient based on the provided url
        /// </summary>
        private RestApiClient GetRestApiClient()
        {
            // Trailing slashes are trimmed before "/api/" is appended, so ".../Service/" and
            // ".../Service" both become ".../Service/api/". The closing slash matters: the
            // formatters return relative paths such as "NextItemCalculation/Post", which
            // HttpClient resolves against the base address. Without that slash, the "api" segment
            // would be replaced by the path rather than extended.
            return RestApiClient.Instance($"{_url.TrimEnd('/')}/api/");
        }

        /// <summary>
        /// The formatters have no fields, so a fresh instance per controller is enough; they only
        /// build relative request paths.
        /// </summary>
        private FileUploadResourceControllerUrlFormatter GetFileUploadResourceControllerUrlFormatter()
        {
            return new FileUploadResourceControllerUrlFormatter();
        }

        private AdaptiveDataResourceControllerUrlFormatter GetAdaptiveDataResourceControllerUrlFormatter()
        {
            return new AdaptiveDataResourceControllerUrlFormatter();
        }

        private AdaptiveDataSerializationResourseControllerUrlFormatter
            GetAdaptiveDataSerializationResourceControllerUrlFormatter()
        {
            return new AdaptiveDataSerializationResourseControllerUrlFormatter();
        }

        private ItemPoolResourceControllerUrlFormatter GetItemPoolResourceControllerUrlFormatter()
        {
            return new ItemPoolResourceControllerUrlFormatter();
        }

        private NextItemCalculationResourceControllerUrlFormatter GetNextItemCalculationResourceControllerUrlFormatter()
        {
            return new NextItemCalculationResourceControllerUrlFormatter();
        }

        private SimulateTestResourceControllerUrlFormatter GetSimulateTestResourceControllerUrlFormatter()
        {
            return new SimulateTestResourceControllerUrlFormatter();
        }

        private ReportingResourceControllerUrlFormatter GetReportingResourceControllerUrlFormatter()
        {
            return new ReportingResourceControllerUrlFormatter();
        }
    }
}
