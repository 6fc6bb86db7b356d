namespace Surpass.ExternalAdaptive.ApiSdk.Controllers
{
	using ApiSdk.DataContracts.Response;
	using ApiSdk.Interfaces;
	using UrlFormatters.Interfaces;
	using Surpass.ExternalAdaptive.ApiSdk.Controllers.Interfaces;

	/// <summary>Reporting resource controller.</summary>
	public class ReportingResourceController : IReportingResourceController
	{
		/// <summary>The REST API client.</summary>
		private readonly IRestApiClient _restApiClient;

		/// <summary>The reporting resource controller URL formatter.</summary>
		private readonly IReportingResourceControllerUrlFormatter _reportingResourceControllerUrlFormatter;

		/// <summary>Initializes a new instance of the <see cref="ReportingResourceController"/> class.</summary>
		/// <param name="restApiClient">REST API client.</param>
		/// <param name="reportingResourceControllerUrlFormatter">Reporting resource controller URL formatter.</param>
		internal ReportingResourceController(IRestApiClient restApiClient, IReportingResourceControllerUrlFormatter reportingResourceControllerUrlFormatter)
		{
			// The constructor is internal, so only this assembly creates the controller. Both
			// dependencies are kept as given.
			_restApiClient = restApiClient;
			// Post takes its URL from the formatter's Post() and returns the response as a
			// ResponseModel of TResult.
			_reportingResourceControllerUrlFormatter = reportingResourceControllerUrlFormatter;
		}

		/// <summary>Posts an input and retrieve a result.</summary>
		/// <typeparam name="TInput">Type of the input.</typeparam>
		/// <typeparam name="TResult">Type of the result.</typeparam>
		/// <param name="input">Input.</param>
		/// <returns>Posts the result.</returns>
		public ResponseModel<TResult> Post<TInput, TResult>(TInput input) => _restApiClient.CallPost<ResponseModel<TResult>, TInput>(_reportingResourceControllerUrlFormatter.Post(), input);
	}
}
