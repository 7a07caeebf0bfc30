/*
 * Declares a source of navigator nodes, fetched asynchronously; the navigator service merges the
 * results from every provider.
 */
namespace Telerik.BlackDragon.Client.Modules.DataNavigator.Providers
{
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using ItemNodes;

    public interface IDataNavigatorProvider
    {
        Task<IEnumerable<DataNavigatorNode>> GetNavigatorNodesAsync();
    }
}
