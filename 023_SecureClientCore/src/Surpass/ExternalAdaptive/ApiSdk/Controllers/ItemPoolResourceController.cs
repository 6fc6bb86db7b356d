namespace Surpass.ExternalAdaptive.ApiSdk.Controllers
{
	using DataContracts.Response;
	using ApiSdk.Interfaces;
	using UrlFormatters.Interfaces;
	using Surpass.ExternalAdaptive.ApiSdk.Controllers.Interfaces;

	/// <summary>Item pool resource controller.</summary>
	public class ItemPoolResourceController : IItemPoolResourceController
	{
		/// <summary>The REST API client.</summary>
		private readonly IRestApiClient _restApiClient;

		/// <summary>The item pool resource controller URL formatter.</summary>
		private readonly IItemPoolResourceControllerUrlFormatter _itemPoolResourceControllerUrlFormatter;

		/// <summary>Initializes a new instance of the <see cref="ItemPoolResourceController"/> class.</summary>
		/// <param name="restApiClient">REST API client.</param>
		/// <param name="itemPoolResourceControllerUrlFormatter">Item pool resource controller URL formatter.</param>
		internal ItemPoolResourceController(IRestApiClient restApiClient, IItemPoolResourceControllerUrlFormatter itemPoolResourceControllerUrlFormatter)
		{
			// The constructor is internal, so only this assembly creates the controller. Get sends
			// null languageCode and testFormVersion through to the URL formatter, which decides
			// how to leave them out.
			_restApiClient = restApiClient;
			// The formatter alone builds the request URL; this class adds no query values of its
			// own.
			_itemPoolResourceControllerUrlFormatter = itemPoolResourceControllerUrlFormatter;
		}

		/// <summary>Retrieves item pool information.</summary>
		/// <param name="testFormId">Test form identifier.</param>
		/// <param name="sectionId">Section identifier.</param>
		/// <param name="languageCode">International Language Identifier Standard, RFC 1766.</param>
		/// <param name="testFormVersion">Version of the test form.</param>
		/// <returns>A <see cref="ResponseModel{TResult}">response model</see> of item pool information.</returns>
		public ResponseModel<TResult> Get<TResult>(int testFormId, int sectionId, string languageCode = null, int? testFormVersion = null) =>
			_restApiClient.CallGet<ResponseModel<TResult>>(_itemPoolResourceControllerUrlFormatter.Get(testFormId, sectionId, languageCode, testFormVersion));
	}
}
