/*
 * Sends GET and POST requests through one shared HttpClient per base URL and turns each response
 * body into the caller's type with JsonHelper. Instances are cached in a static dictionary keyed
 * by the exact base URL string, so callers asking for the same string share one client. The
 * synchronous methods block on tasks with .Result, and the async methods await them. Every
 * response, whatever its status code, goes through HandleApiContent. The status code is used only
 * when a deserialization failure is turned into an HttpException.
 */
using Surpass.ExternalAdaptive.ApiSdk.Exceptions;
using Surpass.ExternalAdaptive.ApiSdk.Helpers.JsonHelper;
using Surpass.ExternalAdaptive.ApiSdk.Interfaces;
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

        // Singleton
        private static readonly ConcurrentDictionary<string, RestApiClient> Instances = new ConcurrentDictionary<string, RestApiClient>();

        private RestApiClient(HttpClient locHttpClient)
        {
            // ServicePointManager.SecurityProtocol is a static setting, so this forces TLS 1.2 for
            // the whole app domain each time a client is created, not just for this one.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            _httpClient = locHttpClient;
        }

        public static RestApiClient Instance(string baseUrl)
        {
            // Fast path: a base URL seen before returns the cached client without building a new
            // HttpClient.
            var foundInstance = Instances.TryGetValue(baseUrl, out RestApiClient restApiClientValue);

            if (foundInstance)
            {
                return restApiClientValue;
            }

            // new Uri throws on a string that is not an absolute URI, and this happens before
            // anything is cached.
            var httpClient = new HttpClient
            {
                BaseAddress = new Uri(baseUrl)
            };
            var newInstanceValue = new RestApiClient(httpClient);
            // If two threads miss the cache at once, GetOrAdd keeps whichever instance was stored
            // first and returns it to both, so every caller for one URL gets the same client.
            newInstanceValue = Instances.GetOrAdd(key: baseUrl, value: newInstanceValue);
            return newInstanceValue;
        }

        // https://msdn.microsoft.com/en-us/magazine/mt238404.aspx
        #region GET
        //This method deals with exception handling.
        public TResult CallGet<TResult>(string url)
        {
            // The url is resolved against BaseAddress. .Result blocks the calling thread until the
            // response arrives, and the response is disposed only after its body has been
            // deserialized.
            using (HttpResponseMessage apiResponse = _httpClient.GetAsync(url).Result)
            {
                return HandleApiResponse<TResult>(apiResponse); //This method deals with exception handling.
            }
        }

        public async Task<TResult> CallGetAsync<TResult>(string url)
        {
            using (HttpResponseMessage apiResponse = await _httpClient.GetAsync(url))
            {
                return await HandleApiResponseAsync<TResult>(apiResponse);
            }
        }
        #endregion


        #region POST
        //This method deals with exception handling.
        public TResult CallPost<TResult, TInput>(string url, TInput value)
        {
            // The cast to object lets a generic TInput be tested for string. A string is taken as
            // ready-made JSON and sent unchanged, so "{\"a\":1}" is not re-quoted into a JSON
            // string literal. Any other value is serialized.
            string json = ((object)value is string ? value.ToString() : JsonHelper.SerializeObjectToJson(value));
            // The body is sent as UTF-8 with the application/json content type.
            using (HttpResponseMessage apiResponse = _httpClient.PostAsync(url, new StringContent(json, Encoding.UTF8, JsonContentType)).Result)
            {
                return HandleApiResponse<TResult>(apiResponse);
            }
        }

        public async Task<TResult> CallPostAsync<TResult, TInput>(string url, TInput value)
        {
            string json = ((object)value is string ? value.ToString() : JsonHelper.SerializeObjectToJson(value));
            using (HttpResponseMessage apiResponse = await _httpClient.PostAsync(url, new StringContent(json, Encoding.UTF8, JsonContentType)))
            {
                return await HandleApiResponseAsync<TResult>(apiResponse);
            }
        }

        /// <summary>
        /// The caller builds the multipart content, and it is posted as it is, with no JSON
        /// conversion.
        /// </summary>
        public TResult CallPostWithMultipartFormDataContent<TResult>(string url, MultipartFormDataContent value)
        {
            using (HttpResponseMessage apiResponse = _httpClient.PostAsync(url, value).Result)
            {
                return HandleApiResponse<TResult>(apiResponse);
            }
        }
        #endregion


        #region Utility
        private static T HandleApiResponse<T>(HttpResponseMessage apiResponse)
        {
            // Reads the whole body as a string by blocking on the read task, which matches the
            // blocking style of the synchronous callers.
            var responseContent = apiResponse.Content.ReadAsStringAsync().Result;
            return HandleApiContent<T>(apiResponse, responseContent);
        }

        private async Task<T> HandleApiResponseAsync<T>(HttpResponseMessage apiResponse)
        {
            var responseContent = await apiResponse.Content.ReadAsStringAsync();
            return HandleApiContent<T>(apiResponse, responseContent);
        }

        /// <summary>
        /// The message holds the request URI, the HTTP method, the parser's error text and the raw
        /// body, and the response's status code is kept on the exception.
        /// </summary>
        private static Exceptions.HttpException BuildHttpException(HttpResponseMessage apiResponse, string responseContent, Exception ex)
        {
            var messageText = string.Format("Invalid api contract/schema for request: {0}\r\nMethod: {1}\r\nDetails: {2}\r\nResponse content: {3}",
                apiResponse.RequestMessage.RequestUri, apiResponse.RequestMessage.Method.Method, ex.Message, responseContent);
            return new Exceptions.HttpException(apiResponse.StatusCode, messageText);
        }

        /// <summary>
        /// Only ArgumentException and Newtonsoft JsonException are wrapped into HttpException. Any
        /// other exception from deserialization passes through unchanged.
        /// </summary>
        private static T HandleApiContent<T> (HttpResponseMessage apiResponse, string responseContent)
        {
            try
            {
                return JsonHelper.DeserializeObjectFromJson<T>(responseContent);
            }
            catch (System.ArgumentException ex)
            {
                throw BuildHttpException(apiResponse, responseContent, ex);
            }
            catch (Newtonsoft.Json.JsonException ex)
            {
                throw BuildHttpException(apiResponse, responseContent, ex);
            }
        }
        #endregion
    }
}
