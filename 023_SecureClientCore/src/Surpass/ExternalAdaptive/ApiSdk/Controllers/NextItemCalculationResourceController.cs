namespace Surpass.ExternalAdaptive.ApiSdk.Controllers
{
	using System.Threading.Tasks;
	using ApiSdk.DataContracts.Response;
	using ApiSdk.Interfaces;
	using UrlFormatters.Interfaces;
	using Surpass.ExternalAdaptive.ApiSdk.Controllers.Interfaces;

	/// <summary>Next item calculation resource controller.</summary>
	public class NextItemCalculationResourceController : INextItemCalculationResourceController
	{
		/// <summary>The REST API client.</summary>
		private readonly IRestApiClient _restApiClient;

		/// <summary>The next item calculation resource controller URL formatter.</summary>
		private readonly INextItemCalculationResourceControllerUrlFormatter _nextItemCalculationResourceControllerUrlFormatter;

		/// <summary>Initializes a new instance of the <see cref="NextItemCalculationResourceController"/> class.</summary>
		/// <param name="restApiClient">REST API client.</param>
		/// <param name="nextItemCalculationResourceControllerUrlFormatter">Next item calculation resource controller URL formatter.</param>
		internal NextItemCalculationResourceController(IRestApiClient restApiClient, INextItemCalculationResourceControllerUrlFormatter nextItemCalculationResourceControllerUrlFormatter)
		{
			// The constructor is internal, so only this assembly creates the controller.
			_restApiClient = restApiClient;
			// Post and PostAsync both use the same formatter Post() URL and send the same input;
			// they differ only in returning the result directly or as a Task.
			_nextItemCalculationResourceControllerUrlFormatter = nextItemCalculationResourceControllerUrlFormatter;
		}

		/// <summary>Posts an input and retrieve a result.</summary>
		/// <typeparam name="TInput">Type of the input.</typeparam>
		/// <typeparam name="TResult">Type of the result.</typeparam>
		/// <param name="input">Input.</param>
		/// <returns>The Post result.</returns>
		public ResponseModel<TResult> Post<TInput, TResult>(TInput input) =>
			_restApiClient.CallPost<ResponseModel<TResult>, TInput>(_nextItemCalculationResourceControllerUrlFormatter.Post(), input);

		/// <summary>Posts an input and retrieve a result asynchronously.</summary>
		/// <typeparam name="TInput">Type of the input.</typeparam>
		/// <typeparam name="TResult">Type of the result.</typeparam>
		/// <param name="input">Input.</param>
		/// <returns>The asynchronous result.</returns>
		public Task<ResponseModel<TResult>> PostAsync<TInput, TResult>(TInput input) =>
			_restApiClient.CallPostAsync<ResponseModel<TResult>, TInput>(_nextItemCalculationResourceControllerUrlFormatter.Post(), input);
	}
}
