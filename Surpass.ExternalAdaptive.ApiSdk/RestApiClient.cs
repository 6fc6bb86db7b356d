using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Surpass.ExternalAdaptive.ApiSdk.DataContracts.Response;
using Surpass.ExternalAdaptive.ApiSdk.Exceptions;
using Surpass.ExternalAdaptive.ApiSdk.Helpers.JsonHelper;
using Surpass.ExternalAdaptive.ApiSdk.Helpers.JsonHelper.JsonConverters;
using Surpass.ExternalAdaptive.ApiSdk.Interfaces;

namespace Surpass.ExternalAdaptive.ApiSdk
{
    /// <summary>
    /// Base class for all communication with the api.
    /// Knows how to handle the serialization/deserialization of requests and responses from the api.
    /// 
    /// </summary>
    public class RestApiClient : IRestApiClient
    {
        private RestApiClient(HttpClient httpClient)
        {
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 |
                                                   SecurityProtocolType.Tls12;

            _httpClient = httpClient;
        }

        private readonly HttpClient _httpClient;

        private const string JsonContentType = "application/json";

        /// <summary>
        /// Cache of RestApiClient instances keyed by their base url, so that
        /// each base url shares a single HttpClient.
        /// </summary>
        private static readonly ConcurrentDictionary<string, RestApiClient> Instances =
            new ConcurrentDictionary<string, RestApiClient>();

        /// <summary>
        /// Get an existing RestApiClient instance based on the given baseUrl,
        /// or create one if none exists yet.
        /// </summary>
        public static RestApiClient Instance(string baseUrl)
        {
            if (!Instances.TryGetValue(baseUrl, out RestApiClient restApiClient))
            {
                restApiClient = new RestApiClient(new HttpClient {BaseAddress = new Uri(baseUrl)});
                restApiClient = Instances.GetOrAdd(baseUrl, restApiClient);
            }

            return restApiClient;
        }

        /// <inheritdoc />
        /// <exception cref="HttpException">The request failed due to an underlying issue</exception>
        public TResult CallGet<TResult>(string url)
        {
            using (var apiResponse = _httpClient.GetAsync(url).Result)
            {
                return ParseApiResponse<TResult>(apiResponse);
            }
        }

        /// <inheritdoc />
        /// <exception cref="HttpException">The request failed due to an underlying issue</exception>
        public TResult CallPostWithMultipartFormDataContent<TResult>(string url, MultipartFormDataContent value)
        {
            using (var apiResponse = _httpClient.PostAsync(url, value).Result)
            {
                return ParseApiResponse<TResult>(apiResponse);
            }
        }

        /// <inheritdoc />
        /// <exception cref="HttpException">The request failed due to an underlying issue</exception>
        public async Task<TResult> CallGetAsync<TResult>(string url)
        {
            using (var response = await _httpClient.GetAsync(url))
            {
                return await ParseApiResponseAsync<TResult>(response);
            }
        }

        /// <inheritdoc />
        /// <exception cref="HttpException">The request failed due to an underlying issue</exception>
        public TResult CallPost<TResult, TInput>(string url, TInput value)
        {
            var jsonContent = value is string
                ? value.ToString()
                : JsonHelper.SerializeObjectToJson(value);

            using (var apiResponse = _httpClient.PostAsync(url,
                new StringContent(jsonContent, System.Text.Encoding.UTF8, JsonContentType)).Result)
            {
                return ParseApiResponse<TResult>(apiResponse);
            }
        }

        /// <inheritdoc />
        /// <exception cref="HttpException">The request failed due to an underlying issue</exception>
        public async Task<TResult> CallPostAsync<TResult, TInput>(string url, TInput value)
        {
            var jsonContent = value is string
                ? value.ToString()
                : JsonHelper.SerializeObjectToJson(value);

            using (var apiResponse = await _httpClient.PostAsync(url,
                new StringContent(jsonContent, System.Text.Encoding.UTF8, JsonContentType)))
            {
                return await ParseApiResponseAsync<TResult>(apiResponse);
            }
        }

        /// <summary>
        /// Creates a <see cref="HttpException"/> with Message properties based on
        /// the given parameters.
        /// </summary>
        /// <param name="apiResponse">A response from an api</param>
        /// <param name="jsonResult">The string content of the response</param>
        /// <param name="exception">The exception that triggered the exception</param>
        private static HttpException CreateHttpException(HttpResponseMessage apiResponse, string jsonResult,
            Exception exception)
        {
            var message = $"Request \"{apiResponse.RequestMessage.Method.Method}: {apiResponse.RequestMessage.RequestUri}\" failed!\nMessage: {exception.Message}\nAPI response:\n{jsonResult}";

            var httpException = new HttpException(apiResponse.StatusCode, message);

            return httpException;
        }

        /// <summary>
        /// Parses an api http response into a TResult
        /// If the response cannot be deserialized into a TResult an exception
        /// carrying the status code will be thrown.
        /// </summary>
        /// <typeparam name="TResult">Expeceted result from the api</typeparam>
        /// <param name="apiResponse">A http response from the api</param>
        /// <exception cref="HttpException"></exception>
        private TResult ParseApiResponse<TResult>(HttpResponseMessage apiResponse)
        {
            var jsonResult = apiResponse.Content.ReadAsStringAsync().Result;

            return DeserializeResponse<TResult>(apiResponse, jsonResult);
        }

        /// <summary>
        /// Parses an api http response into a TResult
        /// If the response cannot be deserialized into a TResult an exception
        /// carrying the status code will be thrown.
        /// </summary>
        private async Task<TResult> ParseApiResponseAsync<TResult>(HttpResponseMessage apiResponse)
        {
            string jsonResult = await apiResponse.Content.ReadAsStringAsync();

            return DeserializeResponse<TResult>(apiResponse, jsonResult);
        }

        private static TResult DeserializeResponse<TResult>(HttpResponseMessage apiResponse, string jsonResult)
        {
            try
            {
                return JsonHelper.DeserializeObjectFromJson<TResult>(jsonResult);
            }
                /*
                 * Anything that can throw an exception here means that we are not able to complete the request for some reason.
                 * It might be that parsing fails, or that the request fails to get sent in the first place.
                 * Since these are the only two Exceptions added on this level, it should be fine to treat any exception the same.
                 * */
            catch (ArgumentException e)
            {
                throw CreateHttpException(apiResponse, jsonResult, e);
            }
            catch (JsonException e)
            {
                throw CreateHttpException(apiResponse, jsonResult, e);
            }
        }
    }
}
