/*
 * An internal queue contract: a request goes in and a task yields its response.
 */
using System.Net.Http;
using System.Threading.Tasks;

namespace Telerik.BlackDragon.Client.ServerClient
{
    internal interface IHttpRequestQueue
    {
        Task<HttpResponseMessage> Enqueue(HttpRequestMessage request);
    }
}
