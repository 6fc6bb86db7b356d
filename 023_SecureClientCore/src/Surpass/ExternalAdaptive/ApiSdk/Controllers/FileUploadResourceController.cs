namespace Surpass.ExternalAdaptive.ApiSdk.Controllers
{
	using System.Net.Http;
	using DataContracts;
	using DataContracts.Response;
	using ApiSdk.Interfaces;
	using UrlFormatters.Interfaces;
	using Surpass.ExternalAdaptive.ApiSdk.Controllers.Interfaces;

	/// <summary>File upload resource controller.</summary>
	public class FileUploadResourceController : IFileUploadResourceController
	{
		/// <summary>The REST API client.</summary>
		private readonly IRestApiClient _restApiClient;

		/// <summary>The file upload resource controller URL formatter.</summary>
		private readonly IFileUploadResourceControllerUrlFormatter _fileUploadResourceControllerUrlFormatter;

		/// <summary>Initializes a new instance of the <see cref="FileUploadResourceController"/> class.</summary>
		/// <param name="restApiClient">REST API client.</param>
		/// <param name="fileUploadResourceControllerUrlFormatter">File upload resource controller URL formatter.</param>
		internal FileUploadResourceController(IRestApiClient restApiClient, IFileUploadResourceControllerUrlFormatter fileUploadResourceControllerUrlFormatter)
		{
			// The constructor is internal, so only code in this assembly can create the
			// controller. Both dependencies are stored as given, and a null only fails when a
			// method is called.
			_restApiClient = restApiClient;
			_fileUploadResourceControllerUrlFormatter = fileUploadResourceControllerUrlFormatter;
		}

		/// <summary>Determines whether an item pool exists.</summary>
		/// <param name="testFormId">Identifier for the test form.</param>
		/// <param name="testFormVersion">Version of the test form.</param>
		/// <param name="sectionId">Identifier for the section.</param>
		/// <typeparam name="TResult">Type of the result.</typeparam>
		/// <returns>An item pool exists.</returns>
		public ResponseModel<TResult> ItemPoolExists<TResult>(int testFormId, int testFormVersion, int sectionId) =>
			_restApiClient.CallGet<ResponseModel<TResult>>(_fileUploadResourceControllerUrlFormatter.ItemPoolExists(testFormId, testFormVersion, sectionId));

		/// <summary>Determines whether the algorithm criteria exist.</summary>
		/// <param name="testFormId">Identifier for the test form.</param>
		/// <param name="testFormVersion">Version of the test form.</param>
		/// <param name="sectionId">Identifier for the section.</param>
		/// <typeparam name="TResult">Type of the result.</typeparam>
		/// <returns>An algorithm criteria exists.</returns>
		public ResponseModel<TResult> AlgorithmCriteriaExists<TResult>(int testFormId, int testFormVersion, int sectionId) =>
			_restApiClient.CallGet<ResponseModel<TResult>>(_fileUploadResourceControllerUrlFormatter.AlgorithmCriteriaExists(testFormId, testFormVersion, sectionId));

		/// <summary>Uploads an item pool file.</summary>
		/// <param name="resource">Resource.</param>
		/// <returns>An upload result.</returns>
		public BaseResponseModel PostItemPoolAsync(FileUploadResource resource)
		{
			// Despite the Async name, this returns the response model directly, not a Task.
			var content = CreateMultipartFormDataContent(resource);
			return _restApiClient.CallPostWithMultipartFormDataContent<BaseResponseModel>(_fileUploadResourceControllerUrlFormatter.PostItemPoolAsync(), content);
		}

		/// <summary>Uploads an algorithm criteria file.</summary>
		/// <param name="resource">Resource.</param>
		/// <returns>An upload result.</returns>
		public BaseResponseModel PostAlgorithmCriteriaAsync(FileUploadResource resource)
		{
			// This method matches PostItemPoolAsync except for the URL, so both uploads send the
			// same form fields.
			var content = CreateMultipartFormDataContent(resource);
			return _restApiClient.CallPostWithMultipartFormDataContent<BaseResponseModel>(_fileUploadResourceControllerUrlFormatter.PostAlgorithmCriteriaAsync(), content);
		}

		/// <summary>Creates a multipart form data content.</summary>
		/// <param name="resource">Resource.</param>
		/// <returns>The new multipart form data content.</returns>
		private MultipartFormDataContent CreateMultipartFormDataContent(FileUploadResource resource)
		{
			// The part names "testFormId", "testFormVersion", "sectionId" and "file" are the form
			// fields the request sends. The ids are sent as decimal text, so a TestFormId of 12 is
			// sent as "12". The file bytes are sent without a file name. The returned content is
			// not disposed here.
			return new MultipartFormDataContent
			{
				{new StringContent(resource.TestFormId.ToString()), "testFormId"},
				{new StringContent(resource.TestFormVersion.ToString()), "testFormVersion"},
				{new StringContent(resource.SectionId.ToString()), "sectionId"},
				{new ByteArrayContent(resource.File), "file"}
			};
		}
	}
}
