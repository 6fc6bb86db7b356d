/*
 * Posts JSON requests to the Secure Assess REST API and turns a nonzero errorCode in the reply
 * into an ApiException. Each public call picks a relative route and hands off to HandlePostAsync.
 * HandlePostAsync configures the injected client with the token, base URL and optional proxy,
 * posts the data, then passes the typed reply to HandleResponse.
 */
using System;
using System.Globalization;
using System.Net;
using System.Threading.Tasks;
using SecureClient.AdminConsole.Interfaces;
using SecureClient.AdminConsole.SecureAssessCommunication.ResponseModels;
using SecureClientCore.Interfaces;
using SecureClientCore.RestApiClient;
using SecureClientCore.Utility;

namespace SecureClient.AdminConsole.SecureAssessCommunication
{
    public class SecureAssessGateway : ISecureAssessGateway
    {
        private readonly IRestApiClient _apiClient;

        public SecureAssessGateway(IRestApiClient apiClient)
        {
            _apiClient = apiClient;
        }

        #region Exams
        /// <summary>
        /// Posts the list of invigilate ids to the permission route. The reply's Return list is
        /// read by callers as the ids that are allowed.
        /// </summary>
        public async Task<SecureAssessResponse<System.Collections.Generic.List<int>>> CheckPermissionsForDownloadExamsUrlAsync(string token, Uri baseUrl, System.Collections.Generic.List<int> data, Uri proxyUrl)
        {
            var url = ApiRoutes.InvigilateExamsApi.CheckPermissionsForDownloadExamsUrl;
            return await HandlePostAsync<SecureAssessResponse<System.Collections.Generic.List<int>>>(token, baseUrl, url, data, proxyUrl).ConfigureAwait(false);
        }
        #endregion

        #region Private Methods

        private async Task<T> HandlePostAsync<T>(string token, Uri baseUrl, Uri request, object data, Uri proxyUrl = null)
            where T : IErrorResult
        {
            WebProxy proxy = null;

            // A proxy is built only when a proxy URL is given; otherwise Configure receives null.
            if (proxyUrl != null)
            {
                proxy = CConnection.GetInstance().BuildProxy(proxyUrl.ToString());
            }

            // Configure runs before every post because the one injected client serves all calls,
            // and each call passes its own token, base URL and proxy.
            _apiClient.Configure(token, baseUrl, proxy);
            var response = await _apiClient.PostAsJsonAsync<T>(data, request).ConfigureAwait(false);
            return HandleResponse(response);
        }

        private T HandleResponse<T>(T response) where T : IErrorResult
        {
            // A null reply passes through unchanged; only a nonzero ErrorCode counts as a failure.
            if (response != null && response.ErrorCode != 0)
            {
                // The code is cast to HttpStatusCode and also sent as its text. For example, 404
                // becomes HttpStatusCode.NotFound with the message "404".
                throw new ApiException((HttpStatusCode)response.ErrorCode, response.ErrorCode.ToString(CultureInfo.CurrentCulture));
            }

            return response;
        }
        #endregion
    }
}
