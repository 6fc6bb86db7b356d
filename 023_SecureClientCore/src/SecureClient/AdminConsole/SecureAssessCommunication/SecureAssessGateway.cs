/*
 * Sends requests to the remote assessment service through a shared REST client. The public check
 * method picks its route and passes it to PostAsync, which sets up an optional proxy, configures
 * the client with the token and base address, and posts the data as JSON. CheckData then turns any
 * non-zero error code in the reply into an exception. The client is reconfigured on each call, so
 * its settings come from the latest request.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Threading.Tasks;
using SecureClient.AdminConsole.Interfaces;
using SecureClient.AdminConsole.SecureAssessCommunication.ApiRoutes;
using SecureClient.AdminConsole.SecureAssessCommunication.ResponseModels;
using SecureClientCore.Interfaces;
using SecureClientCore.RestApiClient;
using SecureClientCore.Utility;

namespace SecureClient.AdminConsole.SecureAssessCommunication
{
    public class SecureAssessGateway : ISecureAssessGateway
    {
        public SecureAssessGateway(IRestApiClient apiClient)
        {
            _apiClient = apiClient;
        }
        /// <summary>
        /// Posts the list of ints to the permission check route and returns the parsed reply, or
        /// throws through CheckData when the service reports an error code.
        /// </summary>
        public async Task<SecureAssessResponse<List<int>>> CheckPermissionsForDownloadExamsUrlAsync(string token, Uri baseUrl, List<int> data, Uri proxyUrl)
        {
            var url = InvigilateExamsApi.CheckPermissionsForDownloadExamsUrl;
            var secureAssessResponse = await PostAsync<SecureAssessResponse<List<int>>>(token, baseUrl, url, data, proxyUrl).ConfigureAwait(false);
            return secureAssessResponse;
        }
        /// <summary>
        /// The proxy is built only when a proxy address is given; otherwise null is passed to
        /// Configure.
        /// </summary>
        private async Task<T> PostAsync<T>(string token, Uri baseUrl, Uri request, object data, Uri proxyUrl = null) where T : IErrorResult
        {
            WebProxy proxy = null;
            if (proxyUrl != null)
            {
                proxy = CConnection.GetInstance().BuildProxy(proxyUrl.ToString());
            }

            // Must run before the post so the request uses this call's token, base address and
            // proxy.
            _apiClient.Configure(token, baseUrl, proxy);

            var result = await _apiClient.PostAsJsonAsync<T>(data, request).ConfigureAwait(false);
            var checkResponse = CheckData(result);

            return checkResponse;
        }

        /// <summary>
        /// A null reply is returned as is; a reply with error code 0 passes through. For ErrorCode
        /// 404 it throws an ApiException with status 404 and message "404".
        /// </summary>
        private T CheckData<T>(T response) where T : IErrorResult
        {
            if (response != null)
            {
                if (response.ErrorCode != 0)
                {
                    throw new ApiException((HttpStatusCode)response.ErrorCode, response.ErrorCode.ToString(CultureInfo.CurrentCulture));
                }
            }

            return response;
        }
        private readonly IRestApiClient _apiClient;
    }
}
