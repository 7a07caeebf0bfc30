/*
 * The base context interface, which hands out an operation executor for each service contract
 * type.
 */
using System.Net.Http;

namespace Telerik.BlackDragon.Client.ServerClient
{
    public interface IHttpOperationContext
    {
        IOperationExecutor<TServiceContract> GetExecutor<TServiceContract>();
    }
}
