namespace Telerik.BlackDragon.Client.ServerClient.Duplex
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Reflection;
    using System.Threading.Tasks;
    using Microsoft.AspNet.SignalR.Client;
    using Telerik.BlackDragon.Common.ServiceModel.Http.Duplex;

    /// <summary>
    /// Opens a duplex session for one operation of the contract: a connection is made on the
    /// operation's duplex route, the operation and its arguments are sent as the first message,
    /// and once the server answers it the session is handed back, wired to the callback.
    /// </summary>
    internal class DuplexOperationExecutor<TServiceContract> : IDuplexOperationExecutor<TServiceContract>
    {
        [Import]
        public Func<MethodInfo, Task<Connection>> CreateConnection { get; set; }

        public async Task<TSession> Execute<TSession, TCallback>(Func<TServiceContract, Task<TSession>> setup, TCallback callback)
            where TSession : IOperationSession<TCallback>
        {
            var operation = RuntimeOperationInfoBuilder.GetRuntimeOperationInfo<TServiceContract>(service => setup(service));
            var connection = await this.CreateConnection(operation.MethodInfo).OnDefaultScheduler();

            var session = DynamicProxyFactory.CreateProxy<DuplexSessionProxy<TCallback>, TSession, TCallback>(connection, callback);

            var opened = new TaskCompletionSource<object>();
            var descriptor = new Dictionary<string, object>
            {
                { "MethodName", operation.MethodInfo.Name },
                { "Arguments", operation.Parameters }
            };
            ((DuplexSessionProxy<TCallback>)(object)session).SendAsync(descriptor, opened);
            await opened.Task.OnDefaultScheduler();

            return session;
        }
    }
}
