/*
 * Sends JSON POST requests carrying a bearer token and turns the JSON reply into an object of the
 * caller's type. Configure must run first: it builds the HttpClient, with a proxy if one is given,
 * and stores the token and base address. PostAsJsonAsync hands the post step and the reply parser
 * to PerformApiOperationAsync. That method reapplies the headers before each request and turns a
 * failing status code into an ApiException. The client and the last request content are held in
 * fields and released by Dispose.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using SecureClient.Common;
using SecureClientCore.Interfaces;

namespace SecureClientCore.RestApiClient
{
    public sealed class RestApiClient : IRestApiClient, IDisposable
    {
        private readonly ILogger _logger;

        public RestApiClient(ILogger logger)
        {
            _logger = logger;
        }

        private HttpClient _client;
        private Uri BaseAddress { get; set; }
        private StringContent _httpContent;
        private string Token { get; set; }
        private WebProxy Proxy { get; set; }

        /// <summary>
        /// Each call builds a new HttpClient. With a proxy, requests go through a handler that has
        /// UseProxy set.
        /// </summary>
        public void Configure(string token, Uri baseUrl, WebProxy proxy = null)
        {
            if (proxy !=null)
            {
                var handler = new HttpClientHandler()
                {
                    Proxy = proxy, 
                    UseProxy = true
                };

                _client = new HttpClient(handler);
            }
            else
            {
                _client = new HttpClient();
            }

            Token = token;
            BaseAddress = baseUrl;
            Proxy = proxy;
        }

        /// <summary>
        /// Runs before every request, so the Authorization header always carries the current Token.
        /// </summary>
        private void ConfigHttpClient()
        {
            if (string.IsNullOrEmpty(BaseAddress.OriginalString))
                throw new ApiException("You should configure the client first");

            // The base address is only assigned while the client has none, so it is set once per
            // HttpClient.
            if (_client.BaseAddress == null)
            {
                _client.BaseAddress = BaseAddress;
            }

            // Clearing first keeps exactly one JSON Accept entry when this runs on every request.
            _client.DefaultRequestHeaders.Accept.Clear();
            _client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            _client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Token);
        }

        /// <summary>
        /// Serializes data with Json.NET into UTF-8 JSON content, kept in a field so the finally
        /// block and Dispose can release it.
        /// </summary>
        private async Task<HttpResponseMessage> InternalPostAsync(HttpClient client, Uri uri, object data)
        {
            try
            {
                _httpContent = new StringContent(JsonConvert.SerializeObject(data), Encoding.UTF8, "application/json");
                
                return await client.PostAsync(uri, _httpContent).ConfigureAwait(false);
            }
            catch (ApiException e)
            {
                // Logs the failure, then throws a new ApiException naming the uri and data.
                _logger.LogError($"Cannot post to {uri} with {data}, Message: {e.Message}", "Exception", nameof(RestApiClient));

                // This is needed, otherwise the underlying apiError can be lost in future.
                throw new ApiException($"Cannot post to {uri} with {data}, Message: {e.Message}");
            }
            finally
            {
                _httpContent.Dispose();
            }
        }

        /// <summary>
        /// Reads the whole body as a string and lets Json.NET map it onto T.
        /// </summary>
        private async Task<T> DeserializeResultData<T>(HttpResponseMessage response)
        {
            var jsonData = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

            var result = JsonConvert.DeserializeObject<T>(jsonData);
            return result;
        }

        /// <summary>
        /// actionOnResponse runs only for a success status code. Any other status code ends in an
        /// ApiException.
        /// </summary>
        private async Task<T> PerformApiOperationAsync<T>(Func<HttpClient, Task<HttpResponseMessage>> operation, Func<HttpResponseMessage, Task<T>> actionOnResponse)
        {
            if (operation == null)
                throw new ArgumentNullException(nameof(operation));

            ConfigHttpClient();

            var response = await operation(_client).ConfigureAwait(false);


            if (!response.IsSuccessStatusCode)
            {
                try
                {
                    // On failure the body is still parsed as T, to see whether it reports its own
                    // error.
                    var apiResult = DeserializeResultData<T>(response);
                    await apiResult.ConfigureAwait(false);

                    if (apiResult.Result != null)
                    {
                        var type = apiResult.Result.GetType();
                        if (type != null)
                        {
                            // When T has a property named Result holding true, the status code and
                            // "True" go into the ApiException. For example, a 500 with the body
                            // {"Result":true} throws ApiException(InternalServerError, "True").
                            var property = type.GetProperty("Result");

                            if (property != null)
                            {
                                var data = property.GetValue(apiResult.Result, null);
                                if (data != null)
                                {
                                    if ((bool)data)
                                    {
                                        _logger.LogError($"Http error: {response}");
                                        throw new ApiException(response.StatusCode, data.ToString());
                                    }
                                }
                            }
                        }
                    }
                }
                catch (JsonReaderException ex)
                {
                    _logger.LogError($"Could not parse the response code {response.StatusCode}, Message: {ex.Message}");
                }
                catch (ApiException)
                {
                    throw;
                }

                _logger.LogError($"Http error: {response}");
                throw new ApiException($"Http error: {response.StatusCode}");
            }

            var result = await actionOnResponse(response).ConfigureAwait(false);
            return result;
        }

        /// <summary>
        /// Releases the client and the most recent request content, if either exists.
        /// </summary>
        public void Dispose()
        {
            if (_client != null)
                _client.Dispose();

            if (_httpContent != null)
                _httpContent.Dispose();
        }

        /// <summary>
        /// The uri is passed to PostAsync unchanged, so a relative uri resolves against the
        /// configured base address.
        /// </summary>
        public Task<T> PostAsJsonAsync<T>(object data, Uri uri)
        {
            return PerformApiOperationAsync(httpClient => InternalPostAsync(httpClient, uri, data), DeserializeResultData<T>);
        }
    }
}
