/*
 * Declares opening properties for a given node or with no argument, and closing them.
 */
using Telerik.BlackDragon.Client.Modules.DataNavigator.ItemNodes;

namespace Telerik.BlackDragon.Client.Modules.DataNavigator.Services
{
    public interface IPropertiesService
    {
        void OpenProperties(DataNavigatorNode dataNavigatorNode);

        void OpenProperties();

        void CloseProperties();
    }
}
