/*
 * Declares an asynchronous load and a synchronous clear of navigator nodes.
 */
using System.Threading.Tasks;

namespace Telerik.BlackDragon.Client.Modules.DataNavigator.Services
{
    public interface IDataNavigatorService
    {
        Task LoadNavigatorNodesAsync();

        void ClearNavigatorNodes();
    }
}
