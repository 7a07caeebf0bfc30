/*
 * Contract for a duplex call: the setup delegate calls the service contract to produce a session
 * whose callback type matches the callback passed in.
 */
using System;
using System.Threading.Tasks;
using Telerik.BlackDragon.Common.ServiceModel.Http.Duplex;

namespace Telerik.BlackDragon.Client.ServerClient.Duplex
{
    public interface IDuplexOperationExecutor<TServiceContract>
    {
        Task<TSession> Execute<TSession, TCallback>(Func<TServiceContract, Task<TSession>> setup, TCallback callback)
            where TSession : IOperationSession<TCallback>;
    }
}
