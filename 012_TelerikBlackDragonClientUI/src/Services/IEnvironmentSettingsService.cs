/*
 * Exposes one action: locating the active item in the project navigator.
 */
namespace Telerik.BlackDragon.Client.UI.Services
{
    public interface IEnvironmentSettingsService
    {
        void LocateActiveItemInProjectNavigator();        
    }
}
