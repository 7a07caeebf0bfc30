/*
 * An operation context tied to a key, which can look up other keyed contexts.
 */
namespace Telerik.BlackDragon.Client.ServerClient
{
    public interface IAutoBatchContext : IHttpOperationContext
    {
        object Key { get; }

        IAutoBatchContext GetAutoBatchContext(object key);
    }
}
