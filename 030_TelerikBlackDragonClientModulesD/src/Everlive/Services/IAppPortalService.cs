/*
 * Declares one call that opens a portal page given its page type and route data.
 */
namespace Telerik.BlackDragon.Client.Modules.DataNavigator.Everlive.Services
{
    public interface IAppPortalService
    {
        void NavigateTo(AppPortalPageType pageType, AppPortalPageRouteData routeData);
    }
}
