/*
 * The main service context raises events when a request completes or fails. Besides the inherited
 * plain executors, it creates batch contexts, keyed auto-batch contexts and duplex executors.
 */
using System;
using Telerik.BlackDragon.Client.ServerClient.Duplex;

namespace Telerik.BlackDragon.Client.ServerClient
{
    public interface IHttpServiceContext : IHttpOperationContext
    {
        event EventHandler<HttpRequestEventArgs> RequestCompleted;

        event EventHandler<HttpRequestErrorEventArgs> RequestError;

        IHttpBatchOperationContext CreateBatchContext();

        IAutoBatchContext GetAutoBatchContext(object key);

        IDuplexOperationExecutor<TServiceContract> GetDuplexExecutor<TServiceContract>();
    }
}
