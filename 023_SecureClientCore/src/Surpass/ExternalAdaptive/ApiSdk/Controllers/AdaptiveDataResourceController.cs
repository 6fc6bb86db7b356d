/*
 * Fetches adaptive data for a test form section over the REST client. The injected URL formatter
 * builds the request address, and the REST client performs the GET and decodes the body. The
 * constructor is internal, so instances are created inside this assembly.
 */
using Surpass.ExternalAdaptive.ApiSdk.Controllers.Interfaces;
using Surpass.ExternalAdaptive.ApiSdk.Interfaces;
using Surpass.ExternalAdaptive.ApiSdk.DataContracts.Response;
using Surpass.ExternalAdaptive.ApiSdk.UrlFormatters.Interfaces;

namespace Surpass.ExternalAdaptive.ApiSdk.Controllers {
  public class AdaptiveDataResourceController : IAdaptiveDataResourceController {
    private readonly IRestApiClient _restApiClient;
    private readonly IAdaptiveDataResourceControllerUrlFormatter _adaptiveDataResourceControllerUrlFormatter;

    internal AdaptiveDataResourceController(IRestApiClient restApiClient, IAdaptiveDataResourceControllerUrlFormatter adaptiveDataResourceControllerUrlFormatter) {
      _restApiClient = restApiClient;
      _adaptiveDataResourceControllerUrlFormatter = adaptiveDataResourceControllerUrlFormatter;
    }

    /// <summary>
    /// The caller picks TResult, and the body is decoded as ResponseModel&lt;TResult&gt;. A null
    /// testFormVersion is passed unchanged to the formatter, so any default version is decided
    /// there and not here.
    /// </summary>
    public ResponseModel<TResult> Get<TResult>(
      int testFormId, 
      int sectionId,
      int? testFormVersion = null) {
      return _restApiClient.CallGet<ResponseModel<TResult>>(
        _adaptiveDataResourceControllerUrlFormatter.Get(testFormId, sectionId, testFormVersion));
    }
  }
}
