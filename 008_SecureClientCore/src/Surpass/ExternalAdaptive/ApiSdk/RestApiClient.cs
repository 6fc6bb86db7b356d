/*
 * Sends JSON-based HTTP GET and POST calls to a web API and turns each response body into a typed
 * result. Callers get one shared client per base URL from a static cache, and each client wraps
 * one HttpClient whose BaseAddress makes the request paths relative. Both the blocking and the
 * async methods read the body as a string and pass it to one shared deserialization step. A JSON
 * serialization or argument error from that step becomes an HttpException that carries the
 * response status code and request details.
 */
using Newtonsoft.Json;
using Surpass.ExternalAdaptive.ApiSdk.Exceptions;
using Surpass.ExternalAdaptive.ApiSdk.Helpers.JsonHelper;
using Surpass.ExternalAdaptive.ApiSdk.Interfaces;
using Surpass.ExternalAdaptive.ApiSdk.Models;
using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace Surpass.ExternalAdaptive.ApiSdk
{
    public class RestApiClient : IRestApiClient
    {
        private const string JsonContentType = "application/json";
        private readonly HttpClient _httpClient;
        /// <summary>
        /// Keyed by the exact base URL string, so URLs that differ only in case or a trailing slash
        /// get separate clients.
        /// </summary>
        private static readonly ConcurrentDictionary<string, RestApiClient> Instances = new ConcurrentDictionary<string, RestApiClient>();

        private RestApiClient(HttpClient httpClient)
        {
            // This sets a process-wide static setting each time an instance is built, not just for
            // this client's HttpClient.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

            _httpClient = httpClient;
        }

        public static RestApiClient Instance(string baseUrl)
        {
            // TryGetValue is a fast path; if two callers miss at once, GetOrAdd returns whichever
            // instance was stored first, so both get the same client.
            if (!Instances.TryGetValue(baseUrl, out var restApiClient))
            {
                var httpClient = new HttpClient { BaseAddress = new Uri(baseUrl) };
                var newInstance = new RestApiClient(httpClient);
                restApiClient = Instances.GetOrAdd(baseUrl, newInstance);
            }

            return restApiClient;
        }

        public TResult CallGet<TResult>(string url)
        {
            // Blocks on the task with .Result; the using declaration disposes the response only
            // after the body has been parsed.
            using var apiResponse = _httpClient.GetAsync(url).Result;
            {
                return ParseApiResponse<TResult>(apiResponse);
            }
        }

        public TResult CallPostWithMultipartFormDataContent<TResult>(string url, MultipartFormDataContent value)
        {
            using var apiResponse = _httpClient.PostAsync(url, value).Result;
            {
                return ParseApiResponse<TResult>(apiResponse);
            }
        }

        public async Task<TResult> CallGetAsync<TResult>(string url)
        {
            using var apiResponse = await _httpClient.GetAsync(url);
            {
                return await ParseApiResponseAsync<TResult>(apiResponse);
            }
        }

        public TResult CallPost<TResult, TInput>(string url, TInput value)
        {
            // A string is sent unchanged, so a caller can post raw JSON; for example "{\"a\":1}"
            // is not turned into a quoted JSON string literal.
            var content = value is string ? value.ToString() : JsonHelper.SerializeObjectToJson(value);

            using var apiResponse = _httpClient.PostAsync(url, new StringContent(content, Encoding.UTF8, JsonContentType)).Result;
            {
                return ParseApiResponse<TResult>(apiResponse);
            }
        }

        public async Task<TResult> CallPostAsync<TResult, TInput>(string url, TInput value)
        {
            var content = value is string ? value.ToString() : JsonHelper.SerializeObjectToJson(value);

            using var apiResponse = await _httpClient.PostAsync(url, new StringContent(content, Encoding.UTF8, JsonContentType));
            {
                return await ParseApiResponseAsync<TResult>(apiResponse);
            }
        }

        private static HttpException CreateHttpException(HttpResponseMessage apiResponse, string responseContentString, Exception exception)
        {
            var message = String.Format("Uri: {0} Http Method: {1} \nMessage: {2} Response Content: {3}",
                                        apiResponse.RequestMessage.RequestUri,
                                        apiResponse.RequestMessage.Method.Method,
                                        exception.Message,
                                        responseContentString);
            return new HttpException(apiResponse.StatusCode, message);
        }

        /// <summary>
        /// The status code is not checked here, so a non-success response only raises an error if
        /// its body fails to deserialize into TResult.
        /// </summary>
        private TResult ParseApiResponse<TResult>(HttpResponseMessage apiResponse)
        {
            var responseContentString = apiResponse.Content.ReadAsStringAsync().Result;
            return DeserializeResponse<TResult>(apiResponse, responseContentString);
        }

        private async Task<TResult> ParseApiResponseAsync<TResult>(HttpResponseMessage apiResponse)
        {
            var responseContentString = await apiResponse.Content.ReadAsStringAsync();
            return DeserializeResponse<TResult>(apiResponse, responseContentString);
        }

        /// <summary>
        /// Only JsonSerializationException and ArgumentException are wrapped; any other exception
        /// from the JSON helper reaches the caller unchanged.
        /// </summary>
        private static TResult DeserializeResponse<TResult>(HttpResponseMessage apiResponse, string responseContentString)
        {
            try
            {
                return JsonHelper.DeserializeObjectFromJson<TResult>(responseContentString);
            }
            catch (JsonSerializationException ex)
            {
                throw CreateHttpException(apiResponse, responseContentString, ex);
            }
            catch (ArgumentException ex)
            {
                throw CreateHttpException(apiResponse, responseContentString, ex);
            }
        }
    }
}
