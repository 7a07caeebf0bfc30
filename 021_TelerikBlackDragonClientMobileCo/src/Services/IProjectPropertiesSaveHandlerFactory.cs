/*
 * Interface for getting the save handler for a given project context.
 */
using Telerik.BlackDragon.Client.Services;

namespace Telerik.BlackDragon.Client.Mobile.Core.UI.Services
{
    public interface IProjectPropertiesSaveHandlerFactory
    {
        ISaveHandler GetSaveHandler(IProjectContext projectContext);
    }
}
