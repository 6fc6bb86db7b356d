namespace Surpass.ExternalAdaptive.ApiSdk.Controllers
{
	using System.Collections.Generic;
	using DataContracts.Response;
	using ApiSdk.Interfaces;
	using UrlFormatters.Interfaces;
	using Surpass.ExternalAdaptive.ApiSdk.Controllers.Interfaces;

	/// <summary>Simulate test resource controller.</summary>
	public class SimulateTestResourceController : ISimulateTestResourceController
	{
		/// <summary>The REST API client.</summary>
		private readonly IRestApiClient _restApiClient;

		/// <summary>The simulate test resource controller URL formatter.</summary>
		private readonly ISimulateTestResourceControllerUrlFormatter _simulateTestResourceControllerUrlFormatter;

		/// <summary>Initializes a new instance of the <see cref="SimulateTestResourceController"/> class.</summary>
		/// <param name="restApiClient">REST API client.</param>
		/// <param name="simulateTestResourceControllerUrlFormatter">Simulate test resource controller URL formatter.</param>
		internal SimulateTestResourceController(IRestApiClient restApiClient, ISimulateTestResourceControllerUrlFormatter simulateTestResourceControllerUrlFormatter)
		{
			// The constructor is internal, so only this assembly creates the controller. Both
			// dependencies are kept as given.
			_restApiClient = restApiClient;
			// Post expects the response to hold a sequence of TResult, one entry per simulation
			// result, rather than a single result.
			_simulateTestResourceControllerUrlFormatter = simulateTestResourceControllerUrlFormatter;
		}

		/// <summary>Posts an input and retrieves the simulation results.</summary>
		/// <typeparam name="TInput">Type of the input.</typeparam>
		/// <typeparam name="TResult">Type of the result.</typeparam>
		/// <param name="input">Input.</param>
		/// <returns>The Post result.</returns>
		public ResponseModel<IEnumerable<TResult>> Post<TInput, TResult>(TInput input) =>
			_restApiClient.CallPost<ResponseModel<IEnumerable<TResult>>, TInput>(_simulateTestResourceControllerUrlFormatter.Post(), input);
	}
}
