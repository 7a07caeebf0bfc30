/*
 * Sends one operation. The first delegate picks the contract call, and the second can adjust the
 * HttpRequestMessage before the response task is returned.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace Telerik.BlackDragon.Client.ServerClient
{
    public interface IOperationExecutor<TServiceContract>
    {
        Task<HttpResponseMessage> RequestAsync(Action<TServiceContract> serviceSetup, Action<HttpRequestMessage> requestSetup);
    }
}
