/*
 * Pairs an outgoing HttpRequestMessage with a completion source, whose Task the caller awaits
 * until a response or fault is set.
 */
namespace Telerik.BlackDragon.Client.ServerClient
{
    using System.Threading.Tasks;
    using System.Net.Http;

    internal class DeferredRequest : TaskCompletionSource<HttpResponseMessage>
    {
        public HttpRequestMessage Message { get; private set; }

        internal DeferredRequest(HttpRequestMessage request)
        {
            this.Message = request;
        }
    }
}
