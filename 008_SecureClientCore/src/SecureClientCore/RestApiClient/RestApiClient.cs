/*
 * Sends JSON POST requests with a bearer token and turns the JSON reply into a caller-chosen type.
 * Configure builds the HttpClient, with or without a proxy, and stores the token and base address.
 * It has to run before any post, because the request path reads both. PostAsJsonAsync gives a post
 * step and a read step to InvokeAsync, which sets up headers and sends the request. On a
 * non-success status it tries to read an error code from the reply before throwing ApiException;
 * on success the body is deserialized into T.
 */
using System;
using System.Net;
using System.Text;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;
using System.Globalization;

using SecureClient.Common;

using Newtonsoft.Json;

namespace SecureClientCore.RestApiClient
{
    public sealed class RestApiClient : Interfaces.IRestApiClient, IDisposable
    {
        private readonly ILogger _logger;
        private HttpClient _client;

        /// <summary>
        /// Holds the body of the latest post; each post replaces it and disposes it once the send
        /// finishes.
        /// </summary>
        private StringContent _httpContent;

        private Uri BaseAddress { get; set; }

        private string Token { get; set; }
        private WebProxy Proxy { get; set; }

        public RestApiClient(ILogger logger)
        {
            _logger = logger;
        }

        /// <summary>
        /// Each call builds a new HttpClient, and the proxy is used only when one is given.
        /// </summary>
        public void Configure(string token, Uri baseUrl, WebProxy proxy)
        {
            if (proxy != null)
            {
                HttpClientHandler httpClientHandler = new HttpClientHandler();
                httpClientHandler.Proxy = proxy;
                httpClientHandler.UseProxy = true;
                _client = new HttpClient(httpClientHandler);
            }
            else
            {
                _client = new HttpClient();
            }
            Token = token;
            Proxy = proxy;
            BaseAddress = baseUrl;
        }

        public void Dispose()
        {
            if (_client != null)
                _client.Dispose();

            if (_httpContent != null)
                _httpContent.Dispose();
        }

        public Task<T> PostAsJsonAsync<T>(object data, Uri uri)
        {
            return InvokeAsync(
                operation: httpClient => PostAsJsonHandlerAsync(httpClient, uri, data),
                actionOnResponse: OnResponseHandlerAsync<T>
                );
        }

        /// <summary>
        /// Runs before every request. The base address is set only on the first call because
        /// HttpClient rejects changes to it after a request has been sent.
        /// </summary>
        private void ConfigureHttpClient()
        {
            if (string.IsNullOrEmpty(BaseAddress.OriginalString))
                throw new ApiException("Base Address is null");

            if (_client.BaseAddress == null)
                _client.BaseAddress = BaseAddress;

            // Accept is cleared before JSON is added, so repeated calls do not stack duplicate
            // entries. The Authorization header is overwritten with the current token.
            _client.DefaultRequestHeaders.Accept.Clear();

            _client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", Token);

            _client.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));
        }

        private async Task<HttpResponseMessage> PostAsJsonHandlerAsync(HttpClient client, Uri uri, object data)
        {
            try
            {
                // Serializes data with Json.NET as UTF-8 JSON; the finally block disposes the
                // content whether the send succeeds or fails.
                _httpContent = new StringContent(JsonConvert.SerializeObject(data), Encoding.UTF8, "application/json");

                return await
                        client
                        .PostAsync(uri, _httpContent)
                        .ConfigureAwait(continueOnCapturedContext: false);
            }
            catch (ApiException ex)
            {
                // Logs the target uri, the data and the original message, then throws a new
                // ApiException with the same formatted text.
                _logger.LogError(string.Format(CultureInfo.CurrentCulture, Constants.Strings.DataNonSerializableErrorFormat, uri, data, ex.Message), Constants.Messages.HttpCallPostAsJsonException, Constants.ExceptionCategory.HttpCallFailure, Constants.ErrorCode.HttpCallFailure);
                throw new ApiException(string.Format(CultureInfo.CurrentCulture, Constants.Strings.DataNonSerializableErrorFormat, uri, data, ex.Message));
            }
            finally
            {
                _httpContent.Dispose();
            }
        }

        /// <summary>
        /// Reads the body as a string and lets Json.NET map it to T. Malformed text throws
        /// JsonReaderException, which InvokeAsync catches for failed responses.
        /// </summary>
        private async Task<T> OnResponseHandlerAsync<T>(HttpResponseMessage response)
        {
            var content =
                await
                response.Content.ReadAsStringAsync()
                .ConfigureAwait(continueOnCapturedContext: false);

            return JsonConvert.DeserializeObject<T>(content);
        }

        /// <summary>
        /// A null operation throws ArgumentNullException, and actionOnResponse is called only for
        /// success statuses.
        /// </summary>
        private async Task<T> InvokeAsync<T>(Func<HttpClient, Task<HttpResponseMessage>> operation, Func<HttpResponseMessage, Task<T>> actionOnResponse)
        {
            if (operation == null)
                throw new ArgumentNullException(Constants.Strings.NullOperation);

            ConfigureHttpClient();

            var response =
                await
                operation(_client)
                .ConfigureAwait(continueOnCapturedContext: false);

            // For a non-success status, the body is first read as T, blocking on the read, to look
            // for a reported error code.
            if (!response.IsSuccessStatusCode)
            {
                try
                {
                    Task<T> responseTask = OnResponseHandlerAsync<T>(response);
                    T res = responseTask.GetAwaiter().GetResult();

                    if (res != null)
                    {
                        Type type = res.GetType();
                        if (res.GetType() != null)
                        {
                            // Found by name through reflection, so only a T that declares this
                            // property can raise the code-specific exception. For example, a 500
                            // reply whose value is 3 throws ApiException(500, "3"), while a value
                            // of 0 falls through to the generic error below.
                            PropertyInfo _secureClientCommunicationPayloadeError = type.GetProperty("SecureClientCommunicationPayloadeError");
                            if (_secureClientCommunicationPayloadeError != null)
                            {
                                var errorInfo = _secureClientCommunicationPayloadeError.GetValue(responseTask.Result, null);

                                if (errorInfo != null)
                                {
                                    if ((int)errorInfo != 0)
                                    {
                                        _logger.LogError(string.Format(CultureInfo.CurrentCulture, Constants.Strings.FiddlerReturnsErrorResponse, response), Constants.Messages.ResponseWithHttpStatusError, Constants.ExceptionCategory.HttpError, Constants.ErrorCode.HttpResponseError);
                                        throw new ApiException(response.StatusCode, errorInfo.ToString());
                                    }
                                }
                            }
                        }
                    }
                }
                catch (JsonReaderException ex)
                {
                    // An unparseable error body is logged, and control then falls through to the
                    // generic exception below.
                    _logger.LogError(string.Format(CultureInfo.CurrentCulture, Constants.Strings.FiddlerReturnsEmptyResponse, response.StatusCode, ex.Message), Constants.Messages.ResponseWithHttpStatusError, Constants.ExceptionCategory.HttpError, Constants.ErrorCode.HttpResponseError);
                }
                catch (ApiException)
                {
                    throw;
                }
                // Reached when no non-zero error code was found: logs the response and throws with
                // only the status code.
                _logger.LogError(string.Format(CultureInfo.CurrentCulture, Constants.Strings.FiddlerReturnsErrorResponse, response), Constants.Messages.ResponseWithHttpStatusError, Constants.ExceptionCategory.HttpError, Constants.ErrorCode.HttpResponseError);
                throw new ApiException(string.Format(CultureInfo.CurrentCulture, Constants.Strings.FiddlerReturnsErrorResponseFormat, response.StatusCode));
            }

            // Only success statuses reach this point.
            var result = await actionOnResponse(response).ConfigureAwait(continueOnCapturedContext: false);

            return result;
        }
    }
}
