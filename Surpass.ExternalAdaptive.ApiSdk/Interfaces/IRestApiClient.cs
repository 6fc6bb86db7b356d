/*
 * Internal transport contract the controllers call, with blocking and Task-based GET and POST plus
 * a multipart POST. Its generic arguments put the result type before the input type.
 */
using System.Net.Http;
using System.Threading.Tasks;

namespace Surpass.ExternalAdaptive.ApiSdk.Interfaces {
    internal interface IRestApiClient {
        TResult CallGet<TResult>(string url);
        TResult CallPost<TResult, TInput>(string url, TInput value);
        TResult CallPostWithMultipartFormDataContent<TResult>(string url, MultipartFormDataContent value);
        Task<TResult> CallGetAsync<TResult>(string url);
        Task<TResult> CallPostAsync<TResult, TInput>(string url, TInput value);
    }
}
