/*
 * Posts an object as JSON to a URI, returning a Task of T; Configure takes token, base URL and
 * optional proxy.
 */
using System;
using System.Net;
using System.Threading.Tasks;

namespace SecureClientCore.Interfaces
{
    public interface IRestApiClient
    {
        Task<T> PostAsJsonAsync<T>(object data, Uri uri);
        void Configure(string token, Uri baseUrl, WebProxy proxy = null);
    }
}
